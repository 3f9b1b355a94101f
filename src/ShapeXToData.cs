/*
 * The parent lock's shape table ("shape"), in file order. LastID holds the ids of the last quiz so
 * the next one can leave them out; ResetCount forgets them.
 */
using System.Collections.Generic;
using System.Xml;
using UnityFramework;

public class ShapeXToData : DataBasicXml
{
    public List<Shapedata> List { get; private set; }
    public List<int> LastID { get; private set; }

    public ShapeXToData() : base()
    {
        List = new List<Shapedata>();
        GetXmlFromPath("shape");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);
        List.Add(new Shapedata(childxml));
    }

    public void SetList(List<int> ids)
    {
        LastID = ids;
    }

    public void ResetCount()
    {
        LastID = null;
    }
}
