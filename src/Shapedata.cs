using System.Xml;

/// <summary>
/// One shape of the parent lock: its id (its 1-based place in the table), the question text and
/// the name of the sprite object that shows it.
/// </summary>
public class Shapedata
{
    int id;
    string shape;
    string path;

    public int Id { get => id; }
    public string Shape { get => shape; }
    public string Path { get => path; }

    public Shapedata(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("id") != null)
            id = int.Parse(vXml.SelectSingleNode("id").InnerText);
        if (vXml.SelectSingleNode("shape") != null)
            shape = vXml.SelectSingleNode("shape").InnerText;
        if (vXml.SelectSingleNode("path") != null)
            path = vXml.SelectSingleNode("path").InnerText;
    }
}
