/*
 * Wraps one card entry read from an XML node, copying the text of five optional child elements
 * (two names plus prefab, bundle and audio identifiers) into read-only properties.
 */
using UnityEngine;
using System.Xml;

public class CardData
{
    private string chineseName;	//中文名
    private string englishName;	//英文名
    private string prefabName;	//预制体名
    private string bundleName;	//包名
    private string audioName;	//音频名

    public string ChineseName { get => chineseName;}
    public string EnglishName { get => englishName;}
    public string PrefabName { get => prefabName; }
    public string BundleName { get => bundleName; }
    public string AudioName { get => audioName; }

    /// <summary>
    /// With no node the object stays empty; otherwise each child element is looked up by name, and
    /// an absent one leaves its field null, so callers must expect null strings.
    /// </summary>
    public CardData(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("chineseName") != null)
            chineseName = vXml.SelectSingleNode("chineseName").InnerText;
        if (vXml.SelectSingleNode("englishName") != null)
            englishName = vXml.SelectSingleNode("englishName").InnerText;
        if (vXml.SelectSingleNode("prefabName") != null)
            prefabName = vXml.SelectSingleNode("prefabName").InnerText;
        if (vXml.SelectSingleNode("bundleName") != null)
            bundleName = vXml.SelectSingleNode("bundleName").InnerText;
        if (vXml.SelectSingleNode("audioName") != null)
            audioName = vXml.SelectSingleNode("audioName").InnerText;
    }
}
