/*
 * The shelves table ("shelves"): a list in file order and a lookup by shelf type.
 */
using System.Collections.Generic;
using System.Xml;
using UnityFramework;

public class ShelvesXToData : DataBasicXml
{
    public List<ShelvesData> ShelvesDataList { get; private set; }

    public ShelvesXToData() : base()
    {
        ShelvesDataList = new List<ShelvesData>();
        GetXmlFromPath("shelves");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);
        ShelvesDataList.Add(new ShelvesData(childxml));
    }

    /// <summary>
    /// Returns null for a shelf type the table does not hold.
    /// </summary>
    public ShelvesData GetShelvesData(ESHELVESTYPE type)
    {
        return ShelvesDataList.Find(data => data.ShelvesType == (int)type);
    }
}
