/*
 * The score table ("score"): bands that each start at a total score. GetScoreData gives the band
 * with the highest start at or below the score, or null below the first band.
 */
using System.Collections.Generic;
using System.Xml;
using UnityFramework;

public class ScoreXToData : DataBasicXml
{
    private List<ScoreData> _scoreDataList;

    public ScoreXToData() : base()
    {
        _scoreDataList = new List<ScoreData>();
        GetXmlFromPath("score");
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);
        _scoreDataList.Add(new ScoreData(childxml));
    }

    public ScoreData GetScoreData(int score)
    {
        ScoreData band = null;
        for (int i = 0; i < _scoreDataList.Count; i++)
        {
            if (_scoreDataList[i].Score <= score && (band == null || _scoreDataList[i].Score > band.Score))
            {
                band = _scoreDataList[i];
            }
        }
        return band;
    }
}
