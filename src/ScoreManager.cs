/*
 * Singleton that holds player progress. It keeps each customer's saved score, the customers who
 * have earned a medal, each shelf's lock state, and the customer and shopping-list limits for the
 * current total. Init must run once after the singleton is set up and rebuilds all of this from
 * PlayerPrefs and XmlManager data. AddScore then updates the customer, the total, shelf unlocks
 * and limits together. Medal holders are saved as PlayerPrefs strings under "GotMedalCustomer"
 * plus a running index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ScoreManager : MonoSingleton<ScoreManager>
{
    public int TotalScore
    {
        get;
        private set;
    }

    public int MaxShoppingListCnt
    {
        get;
        private set;
    }

    public int MinShoppingListCnt
    {
        get;
        private set;
    }

    public int MaxCustomerCnt
    {
        get;
        private set;
    }

    private Dictionary<string, CustomerScoreData> _customerDic;
    private Dictionary<ESHELVESTYPE, ShelvesStateData> _shelvesDic;
    /// <summary>
    /// Medal holders in the order they earned a medal. The list position matches the PlayerPrefs
    /// key index.
    /// </summary>
    private List<string> _gotMedalCustomer;

    public string NewMedal
    {
        get;
        set;
    }

    /// <summary>
    /// Shelf types unlocked by the latest AddScore. It is cleared at the start of each shelf check.
    /// </summary>
    private List<ESHELVESTYPE> _newShelvesList;
    public List<ESHELVESTYPE> NewShelvesList
    {
        get
        {
            return _newShelvesList;
        }
    }

    public override void OnSingletonInit()
    {
        base.OnSingletonInit();
        _customerDic = new Dictionary<string, CustomerScoreData>();
        _shelvesDic = new Dictionary<ESHELVESTYPE, ShelvesStateData>();
        _gotMedalCustomer = new List<string>();
        NewMedal = string.Empty;
        _newShelvesList = new List<ESHELVESTYPE>();
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so a second Init, or two characters with the same
    /// name, would throw.
    /// </summary>
    public void Init()
    {
        TotalScore = 0;
        int cnt = 0;
        // Reads saved medal holders from index 0 upward and stops at the first missing key. The
        // skipped character entry does not add to the loop bound.
        for(int j = 0; j < XmlManager.Instance.CharData.CharDataList.Count; j++)
        {
            if (XmlManager.Instance.CharData.CharDataList[j].Name.Equals("maoxiaoshuai"))
            {
                continue;
            }
            if(!PlayerPrefs.HasKey("GotMedalCustomer" + cnt))
            {
                break;
            }
            string name = PlayerPrefs.GetString("GotMedalCustomer" + cnt);
            _gotMedalCustomer.Add(name);
            cnt++;
        }
        for (int i = 0; i < XmlManager.Instance.CharData.CharDataList.Count;i++)
        {
            CharacterData data = XmlManager.Instance.CharData.CharDataList[i];
            if (data.Name.Equals("maoxiaoshuai"))
            {
                continue;
            }
            CustomerScoreData customerScoreData = new CustomerScoreData();
            customerScoreData.Init(data.Name, data.MaxScore);
            _customerDic.Add(data.Name, customerScoreData);
            // Records customers already full but not yet listed as medal holders, saving them at
            // the next free index.
            if(customerScoreData.IsFull && !_gotMedalCustomer.Contains(customerScoreData.Name))
            {
                PlayerPrefs.SetString("GotMedalCustomer" + (_gotMedalCustomer.Count), customerScoreData.Name);
                _gotMedalCustomer.Add(customerScoreData.Name);
            }
            TotalScore += customerScoreData.CustomerScore;
        }

        for (int i = 0; i < XmlManager.Instance.ShelvesData.ShelvesDataList.Count; i++)
        {
            ShelvesData data = XmlManager.Instance.ShelvesData.ShelvesDataList[i];
            ESHELVESSTATE state = ESHELVESSTATE.Lock;
            // A shelf starts unlocked only if the total reaches its NeedScore and NeedScore is not
            // negative. With NeedScore 50 and a total of 60 it unlocks, while NeedScore -1 always
            // stays locked.
            if (TotalScore >= data.NeedScore)
            {
                if (data.NeedScore >= 0)
                {
                    state = ESHELVESSTATE.Unlock;
                }
            }
            ShelvesStateData shelvesSateData = new ShelvesStateData();
            shelvesSateData.Init((ESHELVESTYPE)data.ShelvesType, data.NeedScore, state);
            _shelvesDic.Add((ESHELVESTYPE)data.ShelvesType, shelvesSateData);
        }

        ScoreData scoreData = XmlManager.Instance.ScoreData.GetScoreData(TotalScore);
        if(scoreData != null)
        {
            MaxCustomerCnt = scoreData.CustomerCnt;
            MinShoppingListCnt = scoreData.MinShoppingListCnt;
            MaxShoppingListCnt = scoreData.MaxShoppingListCnt;

        }
        else
        {
            // Defaults used when no score band matches the total.
            MaxCustomerCnt = 1;
            MinShoppingListCnt = 3;
            MaxShoppingListCnt = 3;
        }
    }

    public int GetCustomerScore(string customerName)
    {
        int score = 0;
        _customerDic.TryGetValue(customerName, out CustomerScoreData data);
        if(data != null)
        {
            score = data.CustomerScore;
        }
        return score;
    }

    public string[] GetFullCustomerName()
    {
        string[] customerNameArray = new string[_gotMedalCustomer.Count];
        for(int i = 0; i < _gotMedalCustomer.Count;i++)
        {
            customerNameArray[i] = _gotMedalCustomer[i];
        }
        return customerNameArray;
    }

    /// <summary>
    /// Unknown customer names are ignored, so neither the total nor the shelves change. NewMedal is
    /// set when a medal is gained but is not cleared here.
    /// </summary>
    public void AddScore(string customerName, int score)
    {
        _customerDic.TryGetValue(customerName, out CustomerScoreData data);
        if(data != null)
        {
            bool getNewMedal = false;
            data.AddScore(score, ref getNewMedal);
            if (getNewMedal)
            {
                PlayerPrefs.SetString("GotMedalCustomer" + (_gotMedalCustomer.Count), data.Name);
                _gotMedalCustomer.Add(data.Name);
                NewMedal = data.Name;
            }
            TotalScore += score;
            ChangeShelvesState();
            ChangeCustomerAndShoppingListCnt();
        }
    }

    /// <summary>
    /// Unlocks at most one locked shelf per call: the first in dictionary key order whose
    /// non-negative NeedScore the total reaches. If the total jumps past two thresholds, the second
    /// shelf waits for a later AddScore.
    /// </summary>
    private void ChangeShelvesState()
    {
        List<ESHELVESTYPE> keyList = new List<ESHELVESTYPE>(_shelvesDic.Keys);
        _newShelvesList.Clear();
        ESHELVESTYPE newShelvesType = ESHELVESTYPE.None;
        for(int i = 0; i < keyList.Count; i++)
        {
            ShelvesStateData shelvesData = _shelvesDic[keyList[i]];
            if(shelvesData != null)
            {
                if(TotalScore >= shelvesData.NeedScore)
                {
                    if (shelvesData.State == ESHELVESSTATE.Lock)
                    {
                        if (shelvesData.NeedScore >= 0)
                        {
                            newShelvesType = shelvesData.ShelvesType;
                            _newShelvesList.Add(newShelvesType);
                            shelvesData.State = ESHELVESSTATE.Unlock;
                            break;
                        }
                    }
                }
            }
        }
        // Clothes and shoes-and-hats shelves unlock as a pair, so unlocking either also unlocks
        // and reports the other.
        if(newShelvesType == ESHELVESTYPE.Clothes)
        {
            _shelvesDic.TryGetValue(ESHELVESTYPE.Shoeshats, out ShelvesStateData shelvesData);
            if (shelvesData != null)
            {
                shelvesData.State = ESHELVESSTATE.Unlock;
            }
            _newShelvesList.Add(ESHELVESTYPE.Shoeshats);
        } else if(newShelvesType == ESHELVESTYPE.Shoeshats)
        {
            _shelvesDic.TryGetValue(ESHELVESTYPE.Clothes, out ShelvesStateData shelvesData);
            if (shelvesData != null)
            {
                shelvesData.State = ESHELVESSTATE.Unlock;
            }
            _newShelvesList.Add(ESHELVESTYPE.Clothes);
        }
    }

    public ESHELVESSTATE GetShelvesState(ESHELVESTYPE shelvesType)
    {
        _shelvesDic.TryGetValue(shelvesType, out ShelvesStateData shelvesData);
        if(shelvesData != null)
        {
            return shelvesData.State;
        } else
        {
            // Types with no entry count as unlocked.
            return ESHELVESSTATE.Unlock;
        }
    }

    private void ChangeCustomerAndShoppingListCnt()
    {
        ScoreData scoreData = XmlManager.Instance.ScoreData.GetScoreData(TotalScore);
        // If no score band matches, the previous limits are kept.
        if (scoreData != null)
        {
            MaxShoppingListCnt = scoreData.MaxShoppingListCnt;
            MinShoppingListCnt = scoreData.MinShoppingListCnt;
            MaxCustomerCnt = scoreData.CustomerCnt;
        }
    }
}
