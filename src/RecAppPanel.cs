/*
 * Shows the recommended-app list. Picking an entry opens its page in a native web view through a
 * device call, or shows a no-network window that retries the same pick. The network-change
 * broadcast is subscribed on Open and dropped on Close, and its toast only shows while the web
 * view is flagged open. Pausing the app runs the close-button logic, and resuming forces
 * landscape.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class RecAppPanel : SettingChildPanelBase
{

    public RecAppScroll RecAppView;
    public Slider SliderCon;
    public Scrollbar ScrollBar;
    public Button CloseBtn;
    public GameObject Loading;
    public Button JumpBtn;

    //for Android
    public Transform WebViewCanvas;
    public RectTransform ScrollContent;
    public GameObject ToolBar;
    public GameObject Mask;
    public RectTransform toolBarRect;
    /// <summary>
    /// Set by the close and skip buttons and never set back to false in this class, so the close
    /// logic runs at most once.
    /// </summary>
    bool isChange = false;

    private bool _handleAble;
    
    private int Inset;
    bool _isOpenWebView = false;
    public override void Open(Callback callback = null)
    {
        AddListener();
        Refresh();
        _handleAble = true;
        base.Open(callback);
    }

    public override void Close()
    {
        base.Close();
        RecAppView.Close();
        RemoveListener();
    }

    private void OnCloseClick()
    {
        if (!_handleAble) return;
        if (!isChange)
        {
            isChange = true;
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Loading.SetActive(false);
            ToolBar.SetActive(false);
            Mask.SetActive(false);
        }
    }

    private void OnJumpClick()
    {
        // Also ends the LateGo timeout if it is running.
        StopAllCoroutines();
        Loading.SetActive(false);
        ToolBar.SetActive(false);
        Mask.SetActive(false);
        isChange = true;
    }

    /// <summary>
    /// 点击打开推荐app跳转webview
    /// </summary>
    /// <param name="url"></param>
    private void OnURLClick(string url,string title)
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            // The retry re-checks the network before opening.
            CmdNetStageWarring.ShowNoneNetWorkTipWindow(() => OnURLClick(url,title));
            return;
        }
        DeviceEventHandle.Instance.CallFunction("ShowWebView",url,title);
    }

    private void CancleNet()
    {
        UIManager.Instance.CloseUI(EUITYPE.Setting);
    }

    private void Refresh()
    {
        RecAppView.Open(OnURLClick);
        Loading.SetActive(false);
        ToolBar.SetActive(false);
    }
    void OnApplicationPause(bool isPause)
    {
        // _handleAble is set true in Open and never set false here, so these hooks do nothing only
        // before the first Open.
        if (!_handleAble)
        {
            return;
        }
        if (!isPause)
        {
            Debug.Log("进入应用");
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else
        {
            OnCloseClick();
        }
    }

    void OnApplicationFocus(bool isFouse)
    {
        if (isFouse)
        {
            Mask.SetActive(false);
        }
        else
        {
            Debug.Log("isFouse 退出应用");
        }
    }
    /// <summary>
    /// Get the referenceResolution
    /// </summary>
    /// <returns></returns>
   float PlatformFloat()
    {
        // Screen height cancels out, so the result is toolbar height / 2160. For example, a
        // 108-unit toolbar gives 0.05 on a 1080 screen (1 / 20) and on any other screen.
        Vector2 designSize = new Vector2(1920, 1080);
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        var heightRatio = (screenSize.y / designSize.y);
        var toolBarRatio = (screenSize.y / toolBarRect.rect.height)*2;
        return heightRatio / toolBarRatio;
    }
    private IEnumerator LateGo()
    {
        yield return new WaitForSeconds(60);
        // After sixty seconds, a loader that is still visible counts as a timeout: the overlay is
        // cleared as the skip button does, and a toast is shown.
        if (Loading.activeInHierarchy)
        {
            OnJumpClick();
            CmdNetStageWarring.ShowToast("超时");
        }

    }
    public void ScrollValueChanged()
    {
        // Keeps the slider and scrollbar in step; SliderValueChanged does the reverse.
        SliderCon.value = ScrollBar.value;
    }

    public void SliderValueChanged()
    {
        ScrollBar.value = SliderCon.value;
    }

    private void AddListener()
    {
        CloseBtn.onClick.AddListener(OnCloseClick);
        JumpBtn.onClick.AddListener(OnJumpClick);
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, NetworkStageChanged);
    }

    private void RemoveListener()
    {
        CloseBtn.onClick.RemoveListener(OnCloseClick);
        JumpBtn.onClick.RemoveListener(OnJumpClick);
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, NetworkStageChanged);
    }

    /// <summary>
    /// 网络装态改变 
    /// </summary>
    private void NetworkStageChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        // _isOpenWebView is only changed through WebViewOpened.
        if (!_isOpenWebView) return;
        CmdNetStageWarring.NetworkStageChangedToast(lastStage, currentType);
    }

    private void WebViewOpened(bool isOpen)
    {
        _isOpenWebView = isOpen;
    }

}
