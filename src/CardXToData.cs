/*
 * Builds the card lookup: the constructor creates a dictionary and a list, then asks the
 * DataBasicXml base to load "card", and each node passed to DataToMyClass becomes a CardData kept
 * in both.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityFramework;

public class CardXToData :DataBasicXml
{
    public List<CardData> CardDataList { get => _cardDataList;}

    private Dictionary<string, CardData> _cardDataDic;
	private List<CardData> _cardDataList;

    public CardXToData() : base()
    {
        _cardDataDic = new Dictionary<string, CardData>();
		_cardDataList = new List<CardData>();
        GetXmlFromPath("card");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);

        CardData p_data = new CardData(childxml);
        // A repeated englishName overwrites the dictionary entry and logs a warning, yet both
        // copies stay in the list.
        if (_cardDataDic.ContainsKey(p_data.EnglishName))
        {
            _cardDataDic[p_data.EnglishName] = p_data;
            Debug.LogWarning("配置表中出现相同商品名称主键");
        }
        else
        {
            _cardDataDic.Add(p_data.EnglishName, p_data);
        }
        CardDataList.Add(p_data);
    }

    /// <summary>
    /// Unknown names give null.
    /// </summary>
    public CardData GetCardData(string name)
    {
        if (_cardDataDic.ContainsKey(name))
        {
            if (null != _cardDataDic[name])
            {
                return _cardDataDic[name];
            }
        }
        return null; ;
    }
}
