/*
 * Dialog shown when a permission request is refused; it explains the need and lets the user retry,
 * skip or quit. SetFailPermit accepts one permission at a time, chooses the close button's text
 * and action from isMust, and looks up the description. OK re-checks the permission and otherwise
 * runs IE_OpenPermit. That coroutine hides the window, then either opens UIPermitGuideTip when the
 * system will no longer ask and waits for its answer, or asks again through AskAndroidPermit and
 * reshows the window on refusal. PermitResult stops the coroutine, closes the UI and reports the
 * outcome to endCallBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 必须权限授权失败界面
/// </summary>
public class UIPermitFailTip : UnityFramework.UIBase
{

    [SerializeField]
    private Image BG;
    [SerializeField]
    private GameObject window;
    [SerializeField]
    private Button ok_btn;
    [SerializeField]
    private Button close_btn;
    [SerializeField]
    private Text tip_txt;

    /// <summary>
    /// 授权失败界面缓存权限数据(同一时间只处理一个权限)
    /// </summary>
    private PermissionTipData permissionData = null;
    /// <summary>
    /// 回调
    /// </summary>
    private Callback<bool> endCallBack;

    /// <summary>
    /// 关闭回调
    /// </summary>
    private Callback closeBtnCallback;

    /// <summary>
    /// 引导界面回调结束
    /// </summary>
    private bool isGuideCallBack = false;

    /// <summary>
    /// 必要权限需开启权限申请抬头文案
    /// </summary>
    public string[] needPermitDescribeArray;
    /// <summary>
    /// 必要权限需开启权限内容文案
    /// </summary>
    public string[] permitDescribeArray;

    /// <summary>
    /// Kept so PermitResult can stop a request that is still running, for example when the close
    /// button reports a result first.
    /// </summary>
    Coroutine coroutine = null;

    public override void OnCreate()
    {
        base.OnCreate();
        ok_btn.onClick.AddListener(OnOKClick);
        close_btn.onClick.AddListener(OnCloseClick);


    }

    public override void OnStop()
    {
        ok_btn.onClick.RemoveListener(OnOKClick);
        close_btn.onClick.RemoveListener(OnCloseClick);
    }

    /// <summary>
    ///  设置界面权限数据
    /// </summary>
    /// <param name="_permit">单个</param>
    /// <param name="_isMust"></param>
    /// <param name="_endCallBack"></param>
    public void SetFailPermit(string _permit, bool _isMust, Callback<bool> _endCallBack)
    {
        // Only one permission is handled at a time. A call while one is stored is logged and
        // dropped, and its callback is never used.
        if (permissionData != null)
        {
            Debug.Log("--------------异常：UIPermitFailTip当前正在处理权限,暂不受理");
            return;
        }
        permissionData = new PermissionTipData(_permit, _isMust);
        // A null callback keeps whatever callback was stored earlier.
        if (_endCallBack != null)
        {
            endCallBack = _endCallBack;
        }

        // permissionData must be assigned first, because all three setup calls read it.
        SetCloseBtn();
        SetPermitDescribe(permissionData.permission);
        SetBG();
    }

    public void SetFailPermit(PermissionTipData _permissionTipData, Callback<bool> _endCallBack)
    {
        if (permissionData != null)
        {
            Debug.Log("--------------异常：UIPermitFailTip当前正在处理权限,暂不受理");
            return;
        }
        permissionData = _permissionTipData;
        if (_endCallBack != null)
        {
            endCallBack = _endCallBack;
        }

        SetCloseBtn();
        SetPermitDescribe(permissionData.permission);
        SetBG();
    }


    #region Btn Click
    void OnCloseClick()
    {
        if (closeBtnCallback != null)
        {
            closeBtnCallback();
        }
    }
    void OnOKClick()
    {
        // Blocks repeated taps while a request is running. It is set back to true only when a
        // fresh request is refused.
        if (!_handelAble)
        {
            return;
        }
        _handelAble = false;
        // If the permission was already granted, for example in system settings, the dialog
        // finishes without asking again.
        if (PermissionManager.Instance.CheckPermission(permissionData.permission))
        {
            PermitResult(true);
            return;
        }

        Debug.Log(">>>>>>>>>>>>>开启协程");
        coroutine = StartCoroutine(IE_OpenPermit());
    }
    #endregion
    /// <summary>
    /// 协程申请权限
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_OpenPermit()
    {
        window.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        // When the system will no longer show a request dialog, the only route is the settings
        // guide. Its answer arrives through PermitCallBackWithHudFail, which writes isget.
        if (permissionData.IsNeverAsked())
        {
            Debug.Log(">>>>>>>>>>>>>设置不再询问了，打开引导界面");
            yield return IOpenGuideTip();
            PermitResult(permissionData.isget);
        }
        else
        {
            Debug.Log(">>>>>>>>>>>>>界面调用安卓申请");
            yield return StartCoroutine(permissionData.AskAndroidPermit());
            if (permissionData.isget)
            {
                PermitResult(true);
            }
            else
            {
                // Refused again: the window returns and the OK button is re-enabled so the user
                // can retry.
                window.gameObject.SetActive(true);
                _handelAble = true;
            }
        }
    }
    /// <summary>
    /// 打开引导界面
    /// </summary>
    /// <returns></returns>
    IEnumerator IOpenGuideTip()
    {
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        isGuideCallBack = false;
        // The guide receives the shared data and PermitCallBackWithHudFail. The loop below polls
        // every fixed update until that callback sets isGuideCallBack.
        UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.PermitGuideTip, (ui) =>
        {
            ((UIPermitGuideTip)ui).SetPermit(permissionData, PermitCallBackWithHudFail);
        });
        Debug.Log("已经被禁止弹窗权限" + permissionData.permission);
        while (!isGuideCallBack)
        {
            yield return waitFor;
        }
    }


    void PermitCallBackWithHudFail(bool bo)
    {
        // Writes the guide's answer into the shared PermissionTipData, which IE_OpenPermit reads
        // next.
        permissionData.isget = bo;
        isGuideCallBack = true;
    }
    /// <summary>
    /// 必要权限设置文字和button的方法
    /// </summary>
    void SetCloseBtn()
    {

        // For a required permission, closing quits the app. For an optional one, closing reports
        // false.
        if (permissionData.isMust)
        {
            close_btn.GetComponentInChildren<Text>().text = "退出";
            closeBtnCallback = () =>
             {
                 Application.Quit();
             };
        }
        else
        {
            close_btn.GetComponentInChildren<Text>().text = "暂不授权";
            closeBtnCallback = () =>
             {
                 PermitResult(false);
             };
        }
    }

    void SetBG()
    {

        if (permissionData.isMust)
        {
            // Required permissions get a fully transparent backdrop; optional ones are dimmed with
            // alpha 168/255.
            BG.color = new Color(0, 0, 0, 0);
        }
        else
        {
            BG.color = new Color(0, 0, 0, (float)168 / 255);
        }
    }


    void SetPermitDescribe(string _permit)
    {
        int _index = -1;
        // needPermitDescribeArray and permitDescribeArray are parallel arrays. A match at index i
        // selects text i, so permitDescribeArray must be at least as long as the first array.
        for (int i = 0; i < needPermitDescribeArray.Length; i++)
        {
            if (needPermitDescribeArray[i] == _permit)
            {
                _index = i;
                break;
            }
        }
        if (_index != -1)
        {
            tip_txt.text = Application.productName + "需要您授权" + permitDescribeArray[_index] + "，未授权将无法继续正常使用";
        }
        else
        {
            tip_txt.text = Application.productName + "需要您授权相关权限，未授权将无法继续正常使用";
            Debug.Log("所给的权限没有对应的文案");
        }
    }

    /// <summary>
    /// 权限授权完成 返回
    /// </summary>
    /// <param name="isSuccess"></param>
    void PermitResult(bool isSuccess)
    {
        // Stops any running request before the dialog closes.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        // The dialog is closed before endCallBack runs.
        UnityFramework.UIManager.Instance.CloseUI(this);
        if (endCallBack != null)
        {
            endCallBack(isSuccess);
        }
        Debug.Log("授权失败页面授权" + permissionData.permission + " 结果" + isSuccess);
    }
    /// <summary>
    /// Left empty so the back key does not dismiss the dialog.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
