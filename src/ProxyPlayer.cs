/*
 * Loads, saves and clears four child-profile slots and a rest time in minutes, all kept in
 * PlayerPrefs. One shared instance holds both values in memory, and Init fills them from storage.
 * Saving writes to storage first and then updates memory; saving a rest time also broadcasts it in
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProxyPlayer : ProxyBase
{
    private static ProxyPlayer _instance;
    
    private List<string> _babyDataList;
    private string _BabyDataKey= "BabyData";
    /// <summary>
    /// Fixed slot count used to fill defaults and to bound saving.
    /// </summary>
    private static int LENGTH = 4;

    private int _restTime;
    private string _restTimeKey= "RestTime";
    
    public static ProxyPlayer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyPlayer();
            }

            return _instance;
        }
    }

    public ProxyPlayer() : base(EPROXYTYPE.ProxyPlayer)
    {
    }

    protected override void Init()
    {
        base.Init();
        InitBabyDataList();
        InitRestTime();
    }

    protected override void End()
    {
        base.End();

        // Clearing the instance makes the next Instance access build a new proxy.
        _instance = null;
    }

    #region Player Data

    public void InitBabyDataList()
    {
        if (PlayerPrefs.HasKey(_BabyDataKey))
        {
            var s = PlayerPrefs.GetString(_BabyDataKey);
            // Saved strings end with '/', so "a/b/c/d/" splits into five items, the last one
            // empty.
            string[] strings = s.Split('/');
            _babyDataList = new List<string>(strings);
        }
        else
        {
            _babyDataList = new List<string>();
            for (int i = 0; i < LENGTH; i++)
            {
                _babyDataList.Add("");
            }
        }
    }

    /// <summary>
    /// Keeps a reference to arr, needs at least LENGTH items, writes only the first LENGTH, and an
    /// item containing '/' reloads as two.
    /// </summary>
    public void SaveDatas(List<string> arr)
    {
        _babyDataList = arr;
        string strSave="";
        for (int i = 0; i < LENGTH; i++)
        {
            strSave += _babyDataList[i]+"/";
        }
        PlayerPrefs.SetString(_BabyDataKey, strSave);
        PlayerPrefs.Save();
    }

    public List<string> BabyDataList
    {
        get
        {
            if (_babyDataList == null)
                InitBabyDataList();
            return _babyDataList;
        }
    }

    public void DelDates()
    {
        // The in-memory list is kept; only a later InitBabyDataList sees the cleared slots.
        PlayerPrefs.DeleteKey(_BabyDataKey);
    }


    #endregion



    #region Time

    private void InitRestTime()
    {
        if (PlayerPrefs.HasKey(_restTimeKey))
        {
            var time = PlayerPrefs.GetInt(_restTimeKey);
            _restTime = time;
        }
        else
        {
            // -1 means no rest time has been saved.
            _restTime = -1;
        }
    }

    //保存时间 单位min
    public void Savetime(int time)
    {
        _restTime = time;
        PlayerPrefs.SetInt(_restTimeKey, _restTime);
        PlayerPrefs.Save();
        // Sent in seconds: 25 minutes broadcasts 1500.
        UnityFramework.BroadcastManager.Broadcast<int>((ushort)EBROADCASTEVENT_UI.RestTimeChanged,
            _restTime*60); 
    }

    public int RestTime
    {
        get { return _restTime; }
    }

    public void DelTime()
    {
        // RestTime keeps its old value until the next InitRestTime.
        PlayerPrefs.DeleteKey(_restTimeKey);
    }

    #endregion


}
