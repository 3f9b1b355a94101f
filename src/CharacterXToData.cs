/*
 * Builds the character lookup: after the constructor creates its dictionary and list it asks the
 * DataBasicXml base to load "character", and each node passed to DataToMyClass becomes a
 * CharacterData keyed by Name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityFramework;

public class CharacterXToData : DataBasicXml
{
    public List<CharacterData> CharDataList { get => _charDataList;}

    private Dictionary<string, CharacterData> _charDataDic;
	private List<CharacterData> _charDataList;

    public CharacterXToData() : base()
    {
        _charDataDic = new Dictionary<string, CharacterData>();
		_charDataList = new List<CharacterData>();
        GetXmlFromPath("character");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);

        CharacterData p_data = new CharacterData(childxml);
        // A duplicate name replaces the dictionary entry and logs a warning, while both copies
        // stay in the list.
        if (_charDataDic.ContainsKey(p_data.Name))
        {
            _charDataDic[p_data.Name] = p_data;
            Debug.LogWarning("配置表中出现相同商品名称主键");
        }
        else
        {
            _charDataDic.Add(p_data.Name, p_data);
        }
        CharDataList.Add(p_data);
    }

    public CharacterData GetCharacterData(string name)
    {
        if (_charDataDic.ContainsKey(name))
        {
            if (null != _charDataDic[name])
            {
                return _charDataDic[name];
            }
        }
        return null; ;
    }
}
