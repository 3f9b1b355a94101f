/*
 * Dialog that sends the user to system settings for a permission the app can no longer request
 * itself. SetPermit stores the data and callback once and lays out the buttons. OK opens the
 * settings screen, and when a focus change finds the permission granted, the dialog closes and
 * reports true. The close button, hidden for required permissions, reports false.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 权限引导界面
/// </summary>
public class UIPermitGuideTip : UnityFramework.UIBase
{
    private PermissionTipData permissionData = null;
    [SerializeField]
    private Button ok_btn;
    [SerializeField]
    private Button close_btn;

    [SerializeField]
    private GameObject line_icon;
    private Callback<bool> endCallBack;
    /// <summary>
    /// Set in OnCreate and cleared on the first successful check, so a granted permission is
    /// reported only once across focus events.
    /// </summary>
    private bool isListen;

    [SerializeField]
    private GridLayoutGroup btnPanel_group;
    public override void OnCreate()
    {
        base.OnCreate();
        ok_btn.onClick.AddListener(OnOKClick);
        close_btn.onClick.AddListener(OnCloseClick);
        isListen = true;
    }

    public override void OnStop()
    {
        Debug.Log("UIPermitGuideTip OnDestroy");
        ok_btn.onClick.RemoveListener(OnOKClick);
        close_btn.onClick.RemoveListener(OnCloseClick);
    }

    public override void OnBackPressed() { }

    public void SetPermit(PermissionTipData _permissionData, Callback<bool> _endCallBack)
    {
        if (permissionData != null)
        {
            Debug.Log("--------------异常：UIPermitGuideTip当前正在处理权限,暂不受理");
            return;
        }
        permissionData = _permissionData;
        // The callback is assigned without a null check; HandleResult skips it when it is null.
        endCallBack = _endCallBack;
        SetBtn();

    }

    void OnOKClick()
    {
        PermissionManager.Instance.OpenPermissionSetting();
        Debug.Log("打开系统权限设置");
    }
    void OnCloseClick()
    {
        HandleResult(false);
        Debug.Log("暂不授权");
    }



    void SetBtn()
    {

        // Required: only OK is shown, filling the full row width. Optional: two cells of half
        // width each, with the separator line shown.
        if (permissionData.isMust)
        {
            btnPanel_group.cellSize = new Vector2(btnPanel_group.GetComponent<RectTransform>().rect.size.x, btnPanel_group.cellSize.y);
            close_btn.gameObject.SetActive(false);
            line_icon.gameObject.SetActive(false);
        }
        else
        {
            btnPanel_group.cellSize = new Vector2(btnPanel_group.GetComponent<RectTransform>().rect.size.x / 2, btnPanel_group.cellSize.y);
            close_btn.gameObject.SetActive(true);
            line_icon.gameObject.SetActive(true);
        }
    }




    private void OnApplicationFocus(bool focus)
    {
        // Runs on every focus change, gained or lost, and checks the permission regardless of
        // which.
        if (PermissionManager.Instance.CheckPermission(permissionData.permission) && isListen)
        {
            isListen = false;
            HandleResult(true);
            Debug.Log("引导权限界面OnApplicationFocus检测权限" + permissionData.permission + "已开启，关闭该界面");
        }
    }

    /// <summary>
    /// 权限授权完成 返回
    /// </summary>
    /// <param name="isSuccess"></param>
    void HandleResult(bool isSuccess)
    {

        // The dialog is closed before the caller's callback runs.
        UnityFramework.UIManager.Instance.CloseUI(this);
        if (endCallBack != null)
        {
            endCallBack(isSuccess);
        }
        Debug.Log("引导页得到权限授权成功");
    }
}
