/*
 * When shown, this screen asks the device layer to open a web view, pushes the game music and sets
 * the rest-time flag. It also listens for network changes and for the web view closing. Closing
 * the web view or pressing back closes the screen. OnStop undoes each of these steps and
 * broadcasts that outside audio may resume.
 */
using UnityFramework;

public class UIAnimaCity : UIBase
{
    public static string URL = "http://m.kidsportal.example";
    public override void OnVisible()
    {
        base.OnVisible();

        ShowWebView();
        AddListener();
        AudioManager.Instance.PushMusic();

        // Set here and cleared in OnStop, so the flag is only true while this screen is visible.
        GameManager.Instance._isIgnoreRestTime = true;
    }

    public override void OnStop()
    {
        base.OnStop();

        RemoveListener();
        AudioManager.Instance.PlayMusic();

        GameManager.Instance._isIgnoreRestTime = false;

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ResumeOutsideAudio);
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
        OnHomeBtnClick();
    }

    private void OnHomeBtnClick()
    {
        // Back presses are ignored while _handelAble is false.
        if (_handelAble)
        {
            UIManager.Instance.CloseUI(this, null);
        }
    }

    #region 事件添加与撤销
    private void AddListener()
    {
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, NetworkStageChanged);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_DEVICE.WebViewClosed, DeviceWebViewClosed);
    }

    private void RemoveListener()
    {
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged, NetworkStageChanged);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_DEVICE.WebViewClosed, DeviceWebViewClosed);
    }
    #endregion

    #region 事件回调
    /// <summary>
    /// Only forwards both network states to the toast helper; this screen itself does not change
    /// when the network changes.
    /// </summary>
    private void NetworkStageChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        CmdNetStageWarring.NetworkStageChangedToast(lastStage, currentType);
    }

    /// <summary>
    /// Fires when the device reports that its web view closed, so dismissing the page also
    /// dismisses this screen.
    /// </summary>
    private void DeviceWebViewClosed()
    {
        UIManager.Instance.CloseUI(this, null);
    }

    #endregion

    private void ShowWebView()
    {
        DeviceEventHandle.Instance.CallFunction(DeviceMessage.ShowWebView, "http://m.kidsportal.example", "动画城");
    }
}
