/*
 * Popup that lists recommended apps from ProxyNetData. It is filled once in OnCreate: up to four
 * apps use one layout, and more than four use a second layout capped at eight icons. Tapping an
 * icon launches the app if it is installed and otherwise opens its web page. Closing moves the
 * window toward ClosePos while it shrinks, then closes it. Static helpers keep a per-day showing
 * count in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityFramework;

public class UIMoreApp : UIBase
{
    [SerializeField]
    private Button CloseBtn;
    [SerializeField]
    private Button BackGround;
    [SerializeField]
    private Text Title;
    [SerializeField]
    private RectTransform FrameRect;

    [SerializeField]
    private Transform AppTemp1;
    [SerializeField]
    private Transform AppTemp2;
    [SerializeField]
    private Transform Content1;
    [SerializeField]
    private Transform Content2;

    /// <summary>
    /// The main menu overwrites this with its button's position; when it is passed to DOMove, the
    /// Vector2 becomes a Vector3 with z set to 0.
    /// </summary>
    public Vector2 ClosePos = new Vector2(629, 1039);
    private int AppCout = 0;
    private int AppMaxCout = 8;

    private int TitleLen = 20;

    public override void OnCreate()
    {
        base.OnCreate();
        CloseBtn.onClick.AddListener(Close);
        BackGround.onClick.AddListener(Close);

        Init();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        CloseBtn.onClick.RemoveListener(Close);
        BackGround.onClick.RemoveListener(Close);
    }

    public override void OnVisible()
    {
        base.OnVisible();
    }

    public override void OnStop()
    {
        base.OnStop();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnPause()
    {
        base.OnPause();
    }

    public override void OnBackPressed()
    {
        Close();
    }

    private void Close()
    {
        if (!_handelAble)
            return;
        // The move takes 0.4 s and the scale takes 0.5 s, so the window arrives before it
        // vanishes; CloseUI runs only when the scale finishes.
        transform.DOMove(ClosePos, 0.4f);
        transform.DOScale(0, 0.5f).OnComplete(() =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }


    const string _moreAppShowTimesKey = "moreAppShowTimesKey";

    public static int TodayShowedTimes( int addTimes = 0)
    {
        var times = 0;
        // The key includes today's short date string, so the count starts again each day; the date
        // format follows the device culture.
        var showAdKey = _moreAppShowTimesKey + System.DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(showAdKey))
        {
            times = PlayerPrefs.GetInt(showAdKey);
        }
        // Called with the default of 0, it only reads the count, although it still writes the same
        // value back.
        PlayerPrefs.SetInt(showAdKey, times + addTimes);
        PlayerPrefs.Save();
        return times;
    }

    /// <summary>
    /// Without AppRecommend data it returns false, so the default of 3 never takes effect. With a
    /// ShowNumber of 3, showings are allowed while the stored count is 0, 1 or 2.
    /// </summary>
    public static bool CheckShowTimes()
    {
        var showTimes = 3;
        //show default 3times
        if( ProxyNetData.Instance.AppRecommend != null)
        {
            showTimes = ProxyNetData.Instance.AppRecommend.ShowNumber;
        }
        else
        {
            return false;
        }

        return TodayShowedTimes() < showTimes;
    }

    
    private void Init()
    {
        if (ProxyNetData.Instance.AppRecommend == null)
        {
            return;
        }

        // Subtitles longer than 20 characters are cut to their first 20.
        if(ProxyNetData.Instance.AppRecommend.SubTitle.Length > TitleLen)
        {
            Title.text = ProxyNetData.Instance.AppRecommend.SubTitle.Substring(0, TitleLen);
        }
        else
        {
            Title.text = ProxyNetData.Instance.AppRecommend.SubTitle;
        }
        
        AppCout = ProxyNetData.Instance.AppRecommend.Apps.Count;
        // Example: 4 apps use ShowType1; 9 apps use ShowType2, and only the first 8 of them get
        // icons.
        if (AppCout <= 4)
        {
            ShowType1();
        }
        else
        {
            ShowType2();
        }
    }

    void ShowType1()
    {
        // The frame sits at y -120 in the smaller layout and at -50 in the larger one.
        FrameRect.anchoredPosition3D = new Vector3(FrameRect.anchoredPosition3D.x, -120, FrameRect.anchoredPosition3D.z);
        Content1.gameObject.SetActive(true);
        Content2.gameObject.SetActive(false);
        for (int i = 0; i < ProxyNetData.Instance.AppRecommend.Apps.Count; i++)
        {
            if (i < AppCout)
            {
                GameObject iconObj = Instantiate(AppTemp1.gameObject, Content1);
                var icon = iconObj.GetComponent<UIMoreAppRecIcon>();
                icon.Init(ProxyNetData.Instance.AppRecommend.Apps[i], OnCellClick);
            }
        }
    }

    void ShowType2()
    {
        FrameRect.anchoredPosition3D = new Vector3(FrameRect.anchoredPosition3D.x, -50, FrameRect.anchoredPosition3D.z);
        Content1.gameObject.SetActive(false);
        Content2.gameObject.SetActive(true);

        for (int i = 0; i < ProxyNetData.Instance.AppRecommend.Apps.Count; i++)
        {
            if (i < AppMaxCout)
            {
                GameObject iconObj = Instantiate(AppTemp2.gameObject, Content2);
                var icon = iconObj.GetComponent<UIMoreAppRecIcon>();
                icon.Init(ProxyNetData.Instance.AppRecommend.Apps[i], OnCellClick);
            }
        }
    }

    private void JumpToOtherPackage(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
            return;

        DeviceEventHandle.Instance.CallFunction(
            DeviceMessage.JumpToOtherPackage, packageName);
    }

    public static bool IsInstalledADiscountApp(string packageName)
    {
        if (string.IsNullOrEmpty(packageName))
            return false;

        return DeviceEventHandle.Instance.IsInstalledPackage(packageName);
    }

    /// <summary>
    /// Installed apps are launched by package name. Otherwise, only a URL containing "http" is
    /// opened in a web view titled with the app's title; any other URL does nothing.
    /// </summary>
    private void OnCellClick(App app)
    {
        if (IsInstalledADiscountApp(app.PackageName))
        {
            JumpToOtherPackage(app.PackageName);
        }
        else
        {
            if (app.URL != null && app.URL.Contains("http"))
            {
                DeviceEventHandle.
                    Instance.CallFunction(DeviceMessage.ShowWebView, app.URL, app.Title);
            }
        }
    }

}
