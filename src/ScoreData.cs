using System.Xml;

/// <summary>
/// One score band: from the total score it starts at, how many customers are in the store and how
/// long their shopping lists are.
/// </summary>
public class ScoreData
{
    int score;
    int customerCnt;
    int minShoppingListCnt;
    int maxShoppingListCnt;

    public int Score { get => score; }
    public int CustomerCnt { get => customerCnt; }
    public int MinShoppingListCnt { get => minShoppingListCnt; }
    public int MaxShoppingListCnt { get => maxShoppingListCnt; }

    public ScoreData(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("score") != null)
            score = int.Parse(vXml.SelectSingleNode("score").InnerText);
        if (vXml.SelectSingleNode("customerCnt") != null)
            customerCnt = int.Parse(vXml.SelectSingleNode("customerCnt").InnerText);
        if (vXml.SelectSingleNode("minShoppingListCnt") != null)
            minShoppingListCnt = int.Parse(vXml.SelectSingleNode("minShoppingListCnt").InnerText);
        if (vXml.SelectSingleNode("maxShoppingListCnt") != null)
            maxShoppingListCnt = int.Parse(vXml.SelectSingleNode("maxShoppingListCnt").InnerText);
    }
}
