/*
 * Shows a no-network tip window whose confirm button rechecks connectivity: if the network is
 * back, it closes and then runs the stored refresh callback. If not, the first failed retry reopens the
 * window and the second runs the stored no-network callback and closes. The two callbacks and the
 * retry counter are static and shared, so a new ShowNoneNetWorkTipWindow call replaces the
 * callbacks of any window already open. It also raises device toasts, including one on certain
 * network state changes.
 */
using UnityFramework;

public class CmdNetStageWarring
{
    private static int _clickTime;
    private static Callback _freshCallback;
    private static Callback _noNetCallback;

    /// <summary>
    /// Returns false only when the device manager reports no network type; any other type,
    /// including mobile data, counts as connected.
    /// </summary>
    public static bool CheckNetStage()
    {
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NoneNetwork)
        {
            return false;
        }
        return true;
    }

    public static void ShowNoneNetWorkTipWindow(Callback freshCallback = null, Callback noNetCallback = null)
    {
        _freshCallback = freshCallback;
        _noNetCallback = noNetCallback;
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, SetTipWindowData);
    }

    /// <summary>
    /// Runs as the OpenUI completion: it casts the opened UI to UITipWindow and binds OkBackFun and
    /// CancelBackFun to the window's two buttons.
    /// </summary>
    private static void SetTipWindowData(UIBase uI)
    {
        UITipWindow uITipWindow = (UITipWindow)uI;
        uITipWindow.SetData(BgType.Normal, "哦哦,没有网络咯~~", "刷新", "取消", OkBackFun, CancelBackFun, "");
    }

    private static void CancelBackFun()
    {
        // Cancelling resets the retry count but leaves both callbacks in place; only the next
        // ShowNoneNetWorkTipWindow call replaces them.
        _clickTime = 0;
        UIManager.Instance.CloseUI(EUITYPE.TipWindow, null);
    }

    private static void OkBackFun()
    {
        if (!CheckNetStage())
        {
            _clickTime++;
            // Example: the first press with no network makes _clickTime 1 and reopens the window.
            // The second press makes it 2, so the no-network callback fires and the window closes.
            if (_clickTime >= 2)
            {
                _clickTime = 0;
                if (_noNetCallback != null)
                {
                    _noNetCallback();
                }
                _noNetCallback = null;
                _freshCallback = null;
                UIManager.Instance.CloseUI(EUITYPE.TipWindow, null);
            }
            else
            {
                // The stored callbacks are passed back in so that reopening keeps them, and
                // _clickTime is not reset here, which is what lets the count reach 2.
                ShowNoneNetWorkTipWindow(_freshCallback, _noNetCallback);
            }
        }
        else
        {
            Callback freshCallback = _freshCallback;
            _clickTime = 0;
            _noNetCallback = null;
            _freshCallback = null;
            UIManager.Instance.CloseUI(EUITYPE.TipWindow, freshCallback);
        }
    }

    public static void ShowToast(string toastWord)
    {
        DeviceEventHandle.Instance.CallFunction("MakeToast", toastWord);
    }
    /// <summary>
    /// Toasts only for two transitions: from no network straight to mobile data, and from any
    /// connected type to none; every other change is silent.
    /// </summary>
    public static void NetworkStageChangedToast(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        if (lastStage == ENETWORKTYPE.NoneNetwork && currentType == ENETWORKTYPE.MOBILE)
        {
            ShowToast("当前正在使用流量");
        }
        else if (lastStage != ENETWORKTYPE.NoneNetwork && currentType == ENETWORKTYPE.NoneNetwork)
        {
            ShowToast("当前无网络");
        }
    }
}
