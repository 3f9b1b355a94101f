/*
 * Plain record for one goods entry from an XML node: a name plus integer fields for shelf type,
 * packing bag type, a label index and min/max pairs for buy and tidy counts.
 */
using UnityEngine;
using System.Xml;

public class GoodsData
{
    string name;
    int shelvesType;
    int packingBagType;
    int maxBuyCnt;
    int minBuyCnt;
    int lableIndex;
    int minTidyCnt;
    int maxTidyCnt;

    public string Name { get => name; }
    public int ShelvesType { get => shelvesType; }
    public int PackingBagType { get => packingBagType; }
    public int MaxBuyCnt { get => maxBuyCnt; }
    public int MinBuyCnt { get => minBuyCnt; }
    public int LableIndex { get => lableIndex; }
    public int MinTidyCnt { get => minTidyCnt; }
    public int MaxTidyCnt { get => maxTidyCnt; }

    /// <summary>
    /// A null node leaves every field at its default; otherwise each element is optional, an absent
    /// one leaves 0 (or null for the name), and a present one must parse with int.Parse or a
    /// FormatException or OverflowException is thrown.
    /// </summary>
    public GoodsData(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("name") != null)
            name = vXml.SelectSingleNode("name").InnerText;
        if (vXml.SelectSingleNode("shelvesType") != null)
            shelvesType = int.Parse(vXml.SelectSingleNode("shelvesType").InnerText);
        if (vXml.SelectSingleNode("packingBagType") != null)
            packingBagType = int.Parse(vXml.SelectSingleNode("packingBagType").InnerText);
        // The pairs are stored as read; nothing here checks that a minimum is at most its maximum.
        if (vXml.SelectSingleNode("maxBuyCnt") != null)
            maxBuyCnt = int.Parse(vXml.SelectSingleNode("maxBuyCnt").InnerText);
        if (vXml.SelectSingleNode("minBuyCnt") != null)
            minBuyCnt = int.Parse(vXml.SelectSingleNode("minBuyCnt").InnerText);
        if (vXml.SelectSingleNode("lableIndex") != null)
            lableIndex = int.Parse(vXml.SelectSingleNode("lableIndex").InnerText);
        if (vXml.SelectSingleNode("minTidyCnt") != null)
            minTidyCnt = int.Parse(vXml.SelectSingleNode("minTidyCnt").InnerText);
        if (vXml.SelectSingleNode("maxTidyCnt") != null)
            maxTidyCnt = int.Parse(vXml.SelectSingleNode("maxTidyCnt").InnerText);
    }
}
