/*
 * Startup dialog for required permissions that keeps asking until every one is granted or the user
 * quits. SetPermitContent queues PermissionTipData entries marked as required, and it refuses new
 * entries while a request coroutine is held. Open starts IE_OpenPermit, which walks the list and
 * requests each missing permission. On refusal, it opens UIPermitFailTip and waits for that dialog
 * to close. EndCheck then re-checks every permission and restarts the walk if any is still
 * missing. When all pass, HandleResult closes the dialog and reports true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 必须权限
/// </summary>
public class UIPermitTip : UnityFramework.UIBase
{


    [SerializeField]
    private GameObject window;

    [SerializeField]
    private Button open_btn;
    [SerializeField]
    private Button quit_btn;

    Coroutine coroutine;

    /// <summary>
    /// 必须权限Data集合
    /// </summary>
    List<PermissionTipData> permissionDataList;
    /// <summary>
    /// 失败弹窗是否回调完成
    /// </summary>
    private bool isFailCallBack { get; set; }
    /// <summary>
    /// 授权结束回调
    /// </summary>
    private Callback<bool> endCallBack;

    /// <summary>
    /// 权限抬头文字
    /// </summary>
    public Text titleTxt;
    public override void OnCreate()
    {
        base.OnCreate();
        open_btn.onClick.AddListener(OnOpenClick);
        quit_btn.onClick.AddListener(OnQtuitClick);

        permissionDataList = new List<PermissionTipData>();
        // The title is built from the app's product name.
        titleTxt.text = Application.productName + "需要您开启下列权限才可以正常使用";

    }

    public override void OnStop()
    {
        open_btn.onClick.RemoveListener(OnOpenClick);
    }

    /// <summary>
    /// 设置必须权限（可以设置单个权限）
    /// </summary>
    /// <param name="_permit"></param>
    /// <param name="_callBackEnd"></param>
    /// <returns></returns>
    public bool SetPermitContent(string _permit, Callback<bool> _callBackEnd)
    {

        return SetPermitContent(new string[] { _permit }, _callBackEnd);
    }

    /// <summary>
    /// 设置必须权限
    /// </summary>
    /// <param name="_permitArray"></param>
    /// <param name="_callBackEnd"></param>
    /// <returns></returns>
    public bool SetPermitContent(string[] _permitArray, Callback<bool> _callBackEnd)
    {
        // coroutine stays set from the first open until HandleResult clears it, so content cannot
        // change during a request.
        if (coroutine != null)
        {
            Debug.Log("--------------异常：UIPermitTip当前正在处理权限,暂不受理");
            return false;
        }

        // Entries are appended, so a second call adds to the list rather than replacing it.
        // Duplicate permissions are kept.
        for (int i = 0; i < _permitArray.Length; i++)
        {
            permissionDataList.Add(new PermissionTipData(_permitArray[i], true));
            Debug.Log("--------------添加申请权限" + _permitArray[i]);
        }
        endCallBack = _callBackEnd;

        return true;
    }
    void OnOpenClick()
    {
        // Ignores taps once a request has started.
        if (_handelAble)
        {
            _handelAble = false;
            coroutine = StartCoroutine(IE_OpenPermit());
        }
    }

    void OnQtuitClick()
    {
        Application.Quit();
    }

    IEnumerator IE_OpenPermit()
    {
        window.SetActive(false);
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < permissionDataList.Count; i++)
        {
            // Already granted: marked without showing a system dialog.
            if (PermissionManager.Instance.CheckPermission(permissionDataList[i].permission))
            {

                permissionDataList[i].isget = true;
            }
            else
            {
                yield return StartCoroutine(permissionDataList[i].AskAndroidPermit());
                if (!permissionDataList[i].isget)
                {
                    Debug.Log("--------------权限授权失败，开启失败授权弹窗" + permissionDataList[i].permission);
                    // The fail dialog's own result is not used here. The loop continues, and
                    // EndCheck decides from a fresh permission check.
                    yield return IOpenFailTip(permissionDataList[i]);
                    if (!permissionDataList[i].isget)
                    {
                        Debug.Log("--------------异常：此为必须权限,按需求里暂时不存在这个结果");
                    }
                }
            }

        }
        EndCheck();
    }

    /// <summary>
    /// 授权失败权限界面
    /// </summary>
    /// <returns></returns>
    IEnumerator IOpenFailTip(PermissionTipData _permissionTipData)
    {
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        isFailCallBack = false;

        UnityFramework.UIManager.Instance.OpenUI(UnityFramework.EUITYPE.PermitFailTip, (ui) =>
       {
           ((UIPermitFailTip)ui).SetFailPermit(_permissionTipData, PermitCallBackWithHudFail);
       });
        while (!isFailCallBack)
        {
            yield return waitFor;
        }
    }


    /// <summary>
    /// 授权失败页面关闭
    /// </summary>
    /// <param name="bo"></param>
    void PermitCallBackWithHudFail(bool bo)
    {
        // Only ends the wait; bo is ignored, since EndCheck re-checks each permission directly.
        isFailCallBack = true;
    }


    void EndCheck()
    {
        //在请求结束后再进行检测一遍
        for (int i = 0; i < permissionDataList.Count; i++)
        {
            if (!PermissionManager.Instance.CheckPermission(permissionDataList[i].permission))
            {//必须权限一直要授权
                permissionDataList[i].isget = false;
                // One missing permission restarts the whole walk. Granted entries are skipped by
                // the CheckPermission branch, so only missing ones are requested again.
                coroutine = StartCoroutine(IE_OpenPermit());
                return;
            }
        }

        HandleResult(true);
    }

    /// <summary>
    /// true closes the dialog and reports success. false only logs. The coroutine reference is
    /// cleared in both cases.
    /// </summary>
    public void HandleResult(bool _result)
    {
        if (_result)
        {
            UnityFramework.UIManager.Instance.CloseUI(this);
            if (endCallBack != null)
            {
                endCallBack(true);
            }
            Debug.Log("必要权限授权全部通过");
        }
        else
        {
            Debug.Log("异常：必要权限申请结束结果为授权失败");
        }
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }
    /// <summary>
    /// Left empty so the back key cannot bypass required permissions.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
