/*
 * Wraps one permission request as a coroutine and records whether it was granted. AskAndroidPermit
 * asks PermissionManager, then polls every fixed update until AskPermitCallBack marks the reply as
 * received. The callback copies isget, and it treats an empty permission string in the reply as a
 * lock-screen interruption. In that case the loop asks again, unless CheckPermission already
 * reports the permission as granted.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 授权工具类
/// </summary>
public class PermissionTipData : PermissionData
{


    /// <summary>
    /// 安卓申请是否回调完成
    /// </summary>
    /// <value></value>
    private bool isAskAndroidCallBack { get; set; }
    /// <summary>
    /// 是否是必须权限
    /// </summary>
   public bool isMust;
    /// <summary>
    /// 安卓申请后是否锁屏
    /// </summary>
    /// <value></value>
    private bool isLockScreenWhenAsk { get; set; }

    /// <summary>
    /// 创建权限数据
    /// </summary>
    /// <param name="_permission"></param>
    /// <param name="_isMust"></param>
    public PermissionTipData(string _permission, bool _isMust)
    {
        permission = _permission;
        isMust = _isMust;
        isLockScreenWhenAsk = false;
        isAskAndroidCallBack = false;
    }

    /// <summary>
    /// 进行协程，调用安卓权限申请
    /// </summary>
    /// <returns></returns>
    public IEnumerator AskAndroidPermit()
    {
        Debug.Log("--------------开始安卓申请" + permission);
        WaitForFixedUpdate waitFor = new WaitForFixedUpdate();
        do
        {
            // Both flags are reset before each request, so the wait below and the retry test
            // reflect only the current attempt.
            isAskAndroidCallBack = false;
            isLockScreenWhenAsk = false;

            yield return PermissionManager.Instance.RequestPermission(permission, AskPermitCallBack);
            while (!isAskAndroidCallBack)
            {
                yield return waitFor;
            }

        } while (isLockScreenWhenAsk && !PermissionManager.Instance.CheckPermission(permission));

    }

    /// <summary>
    /// 安卓权限申请回调
    /// </summary>
    /// <param name="_permissionData"></param>
    void AskPermitCallBack(PermissionData _permissionData)
    {
        Debug.Log("--------------收到安卓回调");
        // A null reply leaves isAskAndroidCallBack false, so AskAndroidPermit keeps waiting for a
        // later callback.
        if (_permissionData == null)
        {
            Debug.Log("_permissionData为空，不处理");
            return;
        }
        isget = _permissionData.isget;

        if (string.IsNullOrEmpty(_permissionData.permission))
        {
            isLockScreenWhenAsk = true;
            Debug.Log(_permissionData.permission + "安卓权限申请回调字符串返回空,可能是锁屏了");
        }

        // Set last, so the waiting loop sees isget and the lock-screen flag already updated when
        // it wakes.
        isAskAndroidCallBack = true;
    }



    /// <summary>
    /// 系统上，权限是否被点了“不再询问了”,true 是“不再询问了“，double check 不靠谱，配合使用
    /// </summary>
    /// <returns></returns>
    public bool IsNeverAsked()
    {
        return PermissionManager.Instance.isPermissionNeverAsked(permission);
    }
}
