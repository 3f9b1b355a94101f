using System.Xml;

/// <summary>
/// One kind of package (EPACKAGETYPE as a number) and its scale in the cart and at the till.
/// </summary>
public class PackageData
{
    int packingBagType;
    float barrowScale;
    float cashierScale;

    public int PackingBagType { get => packingBagType; }
    public float BarrowScale { get => barrowScale; }
    public float CashierScale { get => cashierScale; }

    public PackageData(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("packingBagType") != null)
            packingBagType = int.Parse(vXml.SelectSingleNode("packingBagType").InnerText);
        if (vXml.SelectSingleNode("barrowScale") != null)
            barrowScale = float.Parse(vXml.SelectSingleNode("barrowScale").InnerText, System.Globalization.CultureInfo.InvariantCulture);
        if (vXml.SelectSingleNode("cashierScale") != null)
            cashierScale = float.Parse(vXml.SelectSingleNode("cashierScale").InnerText, System.Globalization.CultureInfo.InvariantCulture);
    }
}
