/*
 * Popup ad window driven by ProxyNetData.PopAdInfo. Each time it becomes visible it looks for the
 * ad picture cached on disk. If found, it shows the picture in the frame or window layout chosen
 * by imagetype and schedules an auto-close after PopAdInfo.time seconds; if not, it starts a
 * download for a later showing and closes itself. Clicking opens a web view and closes the window.
 * Static helpers keep a per-day display count in PlayerPrefs and check it against
 * PopAdInfo.number.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITipAd : UIBase
{
    [SerializeField]
    private GameObject AdRoot;
    [SerializeField]
    private Image CustomWindow;
    [SerializeField]
    private RawImage CustomImage;

    [SerializeField]
    private RawImage FrameImage;

    [SerializeField]
    private Button TipClickBtn;

    [SerializeField] private Button CloseAdBtn;

    /// <summary>
    /// Prefix for a PlayerPrefs key; the current date is appended, so each day gets its own
    /// counter.
    /// </summary>
    private const string _tipAdShowTimesKey = "tipAdShowTimesKey";
    public override void OnCreate()
    {
        base.OnCreate();
        RegisterButton();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        ShowAdTip();
    }

    public override void OnBackPressed()
    {
         CloseBtnClick();
    }

    private void RegisterButton()
    {
        TipClickBtn.onClick.AddListener(OnAdTipClick);
        CloseAdBtn.onClick.AddListener(CloseBtnClick);
    }


    /// <summary>
    /// 显示弹窗广告...
    /// </summary>
    private void ShowAdTip()
    {
        Texture2D pic = GetTipAdPic(ProxyNetData.Instance.PopAdInfo.ImageURL);
        if (pic != null)
        {
            AdRoot.SetActive(true);
            // An imagetype of "1" uses the full-frame RawImage; any other value uses the windowed
            // layout.
            if (ProxyNetData.Instance.PopAdInfo.imagetype.Equals("1"))
            {
                CustomWindow.gameObject.SetActive(false);
                FrameImage.gameObject.SetActive(true);
                FrameImage.texture = pic;
            }
            else
            {
                FrameImage.gameObject.SetActive(false);
                CustomWindow.gameObject.SetActive(true);
                CustomImage.texture = pic;
            }
            // time is waited with WaitForSeconds, so it counts seconds of scaled game time.
            StartCoroutine(CloseAd(ProxyNetData.Instance.PopAdInfo.time));
        }
        else
        {
            // With no cached picture the window closes at once. The download started in
            // GetTipAdPic can only serve a later showing.
            UIManager.Instance.CloseUI(this);
        }

    }

    private void OnAdTipClick()
    {
        if (ProxyNetData.Instance.PopAdInfo != null)
        {
            DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.PopAdInfo.URL, ProxyNetData.Instance.PopAdInfo.Title);
            // The auto-close coroutine is stopped first so that it cannot call CloseUI again
            // later.
            StopAllCoroutines();
            UIManager.Instance.CloseUI(this);
        }
    }

    private Texture2D GetTipAdPic(string imageUrl)
    {
        // The last path segment is used as the local file name; for example, ".../img/pop_01.png"
        // gives "pop_01.png". Split always returns at least one element.
        string[] fileName = imageUrl.Split('/');
        if (fileName.Length > 0)
        {
            string name = fileName[fileName.Length - 1];
            Texture2D pic = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, name);
            // Unity's implicit bool is false for a null texture.
            if (pic)
            {
                return pic;
            }
            else
            {
                // The download is not awaited, and null is returned for this call.
                HttpHandle action = NetworkManager.HttpLoadFileAction(imageUrl, Define_Path.NetPicSavePath, name,false);
                NetworkManager.Instance.HttpAction(action);
            }
        }
        return null;
    }

    private IEnumerator CloseAd(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        UIManager.Instance.CloseUI(this);
    }

    public static int TodayShowedTimes(int addTimes=0)
    {
        int showedTimes = 0;
        // ToShortDateString follows the current culture's date format, and the count starts again
        // when the date string changes.
        string todayShowedKey = _tipAdShowTimesKey + System.DateTime.Now.ToShortDateString();
        if (PlayerPrefs.HasKey(todayShowedKey))
        {
            showedTimes = PlayerPrefs.GetInt(todayShowedKey);
        }
        // Writes the old count plus addTimes but returns the count before the addition. Example:
        // with 2 stored and addTimes 1, it saves 3 and returns 2. With the default of 0 it
        // rewrites the same value.
        PlayerPrefs.SetInt(todayShowedKey, showedTimes+addTimes);
        PlayerPrefs.Save();
        return showedTimes;
    }

    public static bool CheckShowTimes()
    {
        // This check does not record a showing; a caller must call TodayShowedTimes(1) for that.
        // Example: with number 3, two showings today gives true and three gives false.
        return ProxyNetData.Instance.PopAdInfo != null && TodayShowedTimes() < ProxyNetData.Instance.PopAdInfo.number;
    }

    private void CloseBtnClick()
    {
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this);
        }
    }
}
