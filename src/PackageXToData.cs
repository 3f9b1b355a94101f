/*
 * The package table ("package"), one row per kind of package, in file order.
 */
using System.Collections.Generic;
using System.Xml;
using UnityFramework;

public class PackageXToData : DataBasicXml
{
    public List<PackageData> PackageDataList { get; private set; }

    public PackageXToData() : base()
    {
        PackageDataList = new List<PackageData>();
        GetXmlFromPath("package");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);
        PackageDataList.Add(new PackageData(childxml));
    }
}
