/*
 * Holds one character entry parsed from an XML node: a name, a maximum score, an avatar index and
 * a boolean flag.
 */
using UnityEngine;
using System.Xml;

public class CharacterData
{
    private string name;			//名称
    private int maxScore;		//最大计时

    private int avatarIndex;	//头像索引值	
    private bool isHandleHigh;

    public string Name { get => name; }
    public int MaxScore { get => maxScore; }
    public int AvatarIndex { get => avatarIndex; }
    public bool IsHandleHigh { get => isHandleHigh; }

    public CharacterData(XmlNode vXml = null)
    {
        if (vXml == null)
            return;
        if (vXml.SelectSingleNode("name") != null)
            name = vXml.SelectSingleNode("name").InnerText;
        // Missing elements keep the defaults null, 0 and false; present ones go through int.Parse
        // or bool.Parse, which throw on text such as "ten" or "yes".
        if (vXml.SelectSingleNode("maxScore") != null)
            maxScore = int.Parse(vXml.SelectSingleNode("maxScore").InnerText);
        if (vXml.SelectSingleNode("avatarIndex") != null)
            avatarIndex = int.Parse(vXml.SelectSingleNode("avatarIndex").InnerText);
        if (vXml.SelectSingleNode("isHandleHigh") != null)
            isHandleHigh = bool.Parse(vXml.SelectSingleNode("isHandleHigh").InnerText);

    }
}
