using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One shelf: its prefab name, ESHELVESTYPE, the total score that unlocks it (below zero: never),
/// the voice played on unlocking, one anchorGoods entry per cell (comma-separated goods names) and
/// the range of goods that start untidy.
/// </summary>
public class ShelvesData
{
    string name;
    int shelvesType;
    int needScore;
    string unlockAudioName;
    List<string> anchorGoodsList = new List<string>();
    int minTidyCnt;
    int maxTidyCnt;

    public string Name { get => name; }
    public int ShelvesType { get => shelvesType; }
    public int NeedScore { get => needScore; }
    public string UnlockAudioName { get => unlockAudioName; }
    public List<string> AnchorGoodsList { get => anchorGoodsList; }
    public int MinTidyCnt { get => minTidyCnt; }
    public int MaxTidyCnt { get => maxTidyCnt; }

    public ShelvesData(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("name") != null)
            name = vXml.SelectSingleNode("name").InnerText;
        if (vXml.SelectSingleNode("shelvesType") != null)
            shelvesType = int.Parse(vXml.SelectSingleNode("shelvesType").InnerText);
        if (vXml.SelectSingleNode("needScore") != null)
            needScore = int.Parse(vXml.SelectSingleNode("needScore").InnerText);
        if (vXml.SelectSingleNode("unlockAudioName") != null)
            unlockAudioName = vXml.SelectSingleNode("unlockAudioName").InnerText;
        foreach (XmlNode anchor in vXml.SelectNodes("anchorGoods"))
            anchorGoodsList.Add(anchor.InnerText);
        if (vXml.SelectSingleNode("minTidyCnt") != null)
            minTidyCnt = int.Parse(vXml.SelectSingleNode("minTidyCnt").InnerText);
        if (vXml.SelectSingleNode("maxTidyCnt") != null)
            maxTidyCnt = int.Parse(vXml.SelectSingleNode("maxTidyCnt").InnerText);
    }
}
