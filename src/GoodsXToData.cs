/*
 * The constructor loads the goods configuration through GetXmlFromPath, and each node passed to
 * DataToMyClass becomes one GoodsData. Each entry is kept both in a list in load order and in a
 * dictionary keyed by name.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityFramework;

public class GoodsXToData : DataBasicXml
{
	List<GoodsData> _goodsDataList;
	public List<GoodsData> GoodsDataList
	{
		get
		{
			return _goodsDataList;
		}
	}
	Dictionary<string, GoodsData> _goodsDataDic;

	public GoodsXToData() : base()
	{
		_goodsDataList = new List<GoodsData>();
		_goodsDataDic = new Dictionary<string, GoodsData>();

		GetXmlFromPath("goods");
	}

	protected override void DataToMyClass(XmlNode childxml)
	{
		base.DataToMyClass(childxml);
		GoodsData goodsData = new GoodsData(childxml);
		_goodsDataList.Add(goodsData);

		// With duplicate names, the list keeps every entry but the dictionary keeps only the last
		// one, and a warning is logged.
		if (_goodsDataDic.ContainsKey(goodsData.Name))
		{
			_goodsDataDic[goodsData.Name] = goodsData;
			Debug.LogWarning("配置表中出现相同商品名称主键");
		}
		else
		{
			_goodsDataDic.Add(goodsData.Name, goodsData);
		}
	}

	/// <summary>
	/// Returns null for an unknown name instead of throwing.
	/// </summary>
	public GoodsData GetGoodsData(string name)
	{
		if (_goodsDataDic.ContainsKey(name))
		{
			if (_goodsDataDic[name] != null)
			{
				return _goodsDataDic[name];
			}
		}
		return null;
	}
}
