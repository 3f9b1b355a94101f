/*
 * Persistent score for one customer, stored in PlayerPrefs under the customer's name, and tracking
 * whether that score has reached FullScore.
 */
using UnityEngine;

public class CustomerScoreData
{
    public string Name
    {
        get;
        private set;
    }

    public int CustomerScore
    {
        get;
        private set;
    }

    public int FullScore
    {
        get;
        private set;
    }

    public bool IsFull
    {
        get;
        private set;
    }

    public void Init(string name, int fullScore)
    {
        FullScore = fullScore;
        Name = name;
        // The first Init for a name writes a 0 entry, so the key exists on later runs.
        if(PlayerPrefs.HasKey(Name))
        {
            CustomerScore = PlayerPrefs.GetInt(Name);
        }
        else
        {
            CustomerScore = 0;
            PlayerPrefs.SetInt(Name, CustomerScore);
        }
        IsFull = CustomerScore >= FullScore;
    }

    /// <summary>
    /// Sets hasNew to true only on the call that first crosses FullScore, and never sets it back to
    /// false. With FullScore 100 and a score of 90, adding 15 gives 105 and sets hasNew, while a
    /// later add leaves it alone. The score is saved on every call.
    /// </summary>
    public void AddScore(int score, ref bool hasNew)
    {
        CustomerScore += score;
        if (CustomerScore >= FullScore && !IsFull)
        {
            IsFull = true;
            hasNew = true;
        }
        PlayerPrefs.SetInt(Name, CustomerScore);
    }


}
