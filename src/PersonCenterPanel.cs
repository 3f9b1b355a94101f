/*
 * Shows the player's baby profile. Open rebinds the button listeners, loads the data list from
 * ProxyPlayer, fills in the name, age, sex frame and portrait, then shows the default panel and
 * closes BabyPanel. Clicking any of the three buttons hides the default panel and opens BabyPanel
 * with the same list. BabyPanel's callback, ReLoadData, reloads the list and refreshes the view.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityFramework;
using System;

public class PersonCenterPanel : SettingChildPanelBase
{
    public Button PortraitBtn;
    public Button AgeBtn;
    public Button NameBtn;
    public GameObject BoyFrame;
    public GameObject GirlFrame;
    public Sprite BoyDefaultHead;
    public Sprite GirlDefaultHead;

    public GameObject DefaultPanel;
    public BabyDataPanel BabyPanel;

    public Image PortraitImg;
    List<string> _babyDataList;
    bool _handleAble;
    public Sprite[] HeadList;
    int headid;

    public override void Open(Callback callback = null)
    {
        EventListener();
        Init();
        Refresh();
        _handleAble = true;
        base.Open(callback);
    }

    void EventListener()
    {
        // Removing before adding keeps repeated Open calls from stacking duplicate listeners; all
        // three buttons share one handler.
        PortraitBtn.onClick.RemoveListener(OnPortraitClick);
        AgeBtn.onClick.RemoveListener(OnPortraitClick);
        NameBtn.onClick.RemoveListener(OnPortraitClick);
        PortraitBtn.onClick.AddListener(OnPortraitClick);
        AgeBtn.onClick.AddListener(OnPortraitClick);
        NameBtn.onClick.AddListener(OnPortraitClick);
    }

    void Init()
    {
        ProxyPlayer.Instance.InitBabyDataList();
        _babyDataList = ProxyPlayer.Instance.BabyDataList;
    }

    void Refresh()
    {
        // List positions are read as 0 name, 1 birth date, 2 sex and 3 portrait index. An empty
        // index string keeps the previous headid, which starts at 0.
        if (_babyDataList != null)
        {
            SetName(_babyDataList[0]);
            SetAge(_babyDataList[1]);
            SetSex(_babyDataList[2]);
            if (!string.IsNullOrEmpty(_babyDataList[3]))
            {
                headid = int.Parse(_babyDataList[3]);
            }
            SetPortrait();
        }
        else
        {
            SetPortrait();
        }
        DefaultPanel.gameObject.SetActive(true);
        if (BabyPanel.gameObject.activeSelf)
        {
            BabyPanel.Close();
        }
    }

    void OnPortraitClick()
    {
        if (_handleAble && BabyPanel != null)
        {
            DefaultPanel.gameObject.SetActive(false);
            BabyPanel.Open(ReLoadData, _babyDataList);
        }
    }

    void ReLoadData()
    {
        Init();
        Refresh();
    }

    void SetName(string name)
    {
        // The label gets a fixed string whatever argument is passed.
        NameBtn.GetComponentInChildren<Text>(true).text = "小宝贝";
    }

    void SetAge(string birth)
    {
        Text ageText = AgeBtn.GetComponentInChildren<Text>(true);
        if (birth!="")
        {
            DateTime dt = DateTime.Parse(birth);
            // Only years and months are compared, not days. Example: born in month 11 three years
            // back, now month 3. Year is 3 and month is -8, which becomes year 2 and month 12 - 8
            // = 4, shown as years plus months.
            int year = DateTime.Now.Year - dt.Year;
            int month = DateTime.Now.Month - dt.Month;
            if (month < 0)
            {
                if (year > 0)
                {
                    year--;
                }
                month += 12;
            }
            // Under one year shows months only; a whole number of years with zero months shows
            // years only.
            if (year <= 0)
            {
                ageText.text = month + "个月";
            }
            else if (month == 0)
            {
                ageText.text = year + "岁";
            }
            else
            {
                ageText.text = year + "岁" + month + "个月";
            }
            AgeBtn.gameObject.SetActive(true);
        }
        else
        {
            AgeBtn.gameObject.SetActive(false);
        }
    }

    void SetSex(string sex)
    {
        BoyFrame.gameObject.SetActive(true);
        GirlFrame.gameObject.SetActive(false);

        // The boy frame is the default; only the string "1" switches to the girl frame.
        if ("1".Equals(sex))
        {
            BoyFrame.gameObject.SetActive(false);
            GirlFrame.gameObject.SetActive(true);
        }
    }

    void SetPortrait()
    {
       
        // headid indexes HeadList directly, so it must be within the array's bounds.
        PortraitImg.sprite = HeadList[headid];
    }

    private void CloseSetting()
    {
        UIManager.Instance.CloseUI(EUITYPE.Setting);
    }
}
