/*
 * Shows a panel with a claim code and lets the player copy it, or hand off to another app when it
 * is installed and the network is up. All device work goes through DeviceEventHandle.CallFunction:
 * clipboard, install check, app launch, web view and toasts. OnCreate and OnDestroy wire and
 * unwire the button and scroll listeners once per instance. OnVisible and OnStop pair the
 * broadcast listener on each show and hide, and OnStop also closes open dialogs. Every path that
 * changes the text writes _codeString and then calls Refresh, which copies it into CodeText.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityFramework;
    
public class ADiscountActivity : UIBase
{
    public static string CloseWebViewKey = "closewebviewkey";
    
    /// <summary>
    /// Holds the text shown in CodeText and copied by the copy button. It is a placeholder status
    /// on each show, then either the received code or a status message.
    /// </summary>
    private string _codeString = "";

    public Button CloseBtn;
    public Button CopyCodeBtn;
    public Button GoSubmitBtn;
    public Button CancelBtn;
    public Button SureBtn;
    public Button GoDownloadBtn;
    public Button YiZheBtn;
    public Text CodeText;
    public GameObject NotIstalledTip;
    public GameObject GetCodeSuccessTip;
    public GameObject GreenBar;
    public GameObject NoneNetWorkTip;
    public ScrollRect ScrollView;

    /// <summary>
    /// This package id is used both for the install check and for the launch, so the two always
    /// refer to the same app.
    /// </summary>
    private static string PackageName = "com.yizhe_temai";

    /// <summary>
    /// YiZheBtn shares the GoSubmitBtn handler, so both buttons go through the same network and
    /// install checks.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        CopyCodeBtn.onClick.AddListener(OnCopyCodeBtnClick);
        GoSubmitBtn.onClick.AddListener(OnGoSubmitBtnClick);
        CloseBtn.onClick.AddListener(OnCloseBtnClick);
        YiZheBtn.onClick.AddListener(OnGoSubmitBtnClick);
        CancelBtn.onClick.AddListener(OnCancelBtnClick);
        SureBtn.onClick.AddListener(OnSureBtnClick);
        GoDownloadBtn.onClick.AddListener(OnGoDownloadBtnClick);
		ScrollView.onValueChanged.AddListener(OnValueChanged);
	}

    public override void OnDestroy()
    {
        CopyCodeBtn.onClick.RemoveListener(OnCopyCodeBtnClick);
        GoSubmitBtn.onClick.RemoveListener(OnGoSubmitBtnClick);
        CloseBtn.onClick.RemoveListener(OnCloseBtnClick);
        YiZheBtn.onClick.RemoveListener(OnGoSubmitBtnClick);
        CancelBtn.onClick.RemoveListener(OnCancelBtnClick);
        SureBtn.onClick.RemoveListener(OnSureBtnClick);
        GoDownloadBtn.onClick.RemoveListener(OnGoDownloadBtnClick);
		ScrollView.onValueChanged.RemoveListener(OnValueChanged);
		base.OnDestroy();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // Added on every show and removed in OnStop, so showing the panel many times never stacks
        // duplicate handlers.
        BroadcastManager.AddListener<string>((ushort)6, ReceiveDeviceUuid);
        // Runs after the listener is added, so the listener is in place before Init sends the UUID
        // request.
        Init();
    }

    /// <summary>
    /// Closes both dialogs so that reopening the panel does not show a stale one. The no-network
    /// tip is left to its own coroutine.
    /// </summary>
    public override void OnStop()   
    {
        if (NotIstalledTip.activeSelf)
        {
            NotIstalledTip.SetActive(false);
        }
        if (GetCodeSuccessTip.activeSelf)
        {
            GetCodeSuccessTip.SetActive(false);
        }

		BroadcastManager.RemoveListener<string>((ushort)6, ReceiveDeviceUuid);
		base.OnStop();
    }

    /// <summary>
    /// The back key behaves exactly like the close button.
    /// </summary>
    public override void OnBackPressed()
    {
        OnCloseBtnClick();
    }

    /// <summary>
    /// Only direct children tagged UIBg are resized, and a size only ever grows. Each height is
    /// raised to at least the root width, and each width to at least the root height. Example: root
    /// 1920x1080 and a background of 1000x1500 become 1080x1920.
    /// </summary>
    public override void InitBgImage()
    {
        List<RectTransform> bgList = new List<RectTransform>();
        var size = Transform.childCount;
        for (var i = 0; i < size; i++)
        {
            if (Transform.GetChild(i).CompareTag("UIBg"))
            {
                bgList.Add(Transform.GetChild(i).GetComponent<RectTransform>());
            }
        }

        for (var i = 0; i < bgList.Count; i++)
        {
            if (UIManager.Instance.UIRootSize.x > bgList[i].sizeDelta.y)
            {
                bgList[i].sizeDelta = new Vector2(bgList[i].sizeDelta.x, UIManager.Instance.UIRootSize.x);
            }

            if (UIManager.Instance.UIRootSize.y > bgList[i].sizeDelta.x)
            {
                bgList[i].sizeDelta = new Vector2(UIManager.Instance.UIRootSize.y, bgList[i].sizeDelta.y);
            }
        }
    }

    /// <summary>
    /// Resets the shown text to the placeholder on every show before asking the device for its
    /// UUID. The return value of the call is not used.
    /// </summary>
    private void Init() {
        _codeString = "Z币领取码生成中";
        Refresh();
        
        DeviceEventHandle.Instance.CallFunction<string>("GetDeviceUuid");
    }

    private void Refresh() {
        CodeText.text = _codeString;
    }

    private void OnCopyCodeBtnClick() {
        // The success tip appears only when the native copy reports true. A failed copy shows
        // nothing.
        bool copied = DeviceEventHandle.Instance.CallFunction<bool>("CopyTextToClipboard", new object[] { _codeString });
        if (copied && !GetCodeSuccessTip.activeSelf)
        {
            GetCodeSuccessTip.SetActive(true);
        }
    }

    /// <summary>
    /// The checks run in order: the network first, then the install check, then the launch. A
    /// failure stops the chain and shows the tip that matches it.
    /// </summary>
    private void OnGoSubmitBtnClick() {

        if (!CmdNetStageWarring.CheckNetStage()) {
            StartCoroutine(HideNoneNetWorkTip());
            return;
        }

        if (!IsInstalledADiscountApp())
        {
            // This dialog offers Cancel or Download, which are handled by OnCancelBtnClick and
            // OnGoDownloadBtnClick.
            NotIstalledTip.SetActive(true);
            return;
        }

        JumpToOtherPackage();
    }

    /// <summary>
    /// Shows the no-network tip for one second. WaitForSeconds uses scaled time, so a timeScale of
    /// 0 keeps the tip visible.
    /// </summary>
    IEnumerator HideNoneNetWorkTip() {
        NoneNetWorkTip.SetActive(true);
        yield return new WaitForSeconds(1);
        NoneNetWorkTip.SetActive(false);
    }

    public void OnCloseBtnClick() {
        CloseUI();
    }

    private void CloseUI()
    {
        // UIManager owns the panel lifecycle, and closing through it is what leads to OnStop and
        // OnDestroy.
        UIManager.Instance.CloseUI(this);
    }
    
    private void OnCancelBtnClick() {
        if (NotIstalledTip.activeSelf) {
            NotIstalledTip.SetActive(false);
        }
    }

    private void OnSureBtnClick() {
        if (GetCodeSuccessTip.activeSelf) {
            GetCodeSuccessTip.SetActive(false);
        }
    }

    private void OnGoDownloadBtnClick()
    {
        // Closes the not-installed dialog before opening the web view, so the dialog is gone when
        // the player returns.
        if (NotIstalledTip.activeSelf)
        {
            NotIstalledTip.SetActive(false);
        }

        string downloadUrl = "http://downloads.example/apps.php";
        DeviceEventHandle.Instance.CallFunction("ShowWebView", new object[] { downloadUrl, "一折特卖APP下载" });
    }

    /// <summary>
    /// Only the exact, case-sensitive string "true" shows the success tip. "True", an empty string
    /// or null do nothing.
    /// </summary>
    public void CopySuccessCallback(string boo)
    {
        if ("true".Equals(boo))
        {
            if (!GetCodeSuccessTip.activeSelf)
            {
                GetCodeSuccessTip.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Maps a numeric state string to what the panel shows. States 200 and 4002 both count as
    /// success and show the code itself. Known failure codes get their own message, and any other
    /// number gets the generic message. Example: "107" shows the no-codes-left message both as a
    /// toast and in CodeText. A string that is not a number leaves _codeString unchanged, but
    /// Refresh still runs.
    /// </summary>
    private void ReceiveZCode(string stateStr, string code)
	{
        int stateInt = 104;
        if (int.TryParse(stateStr, out stateInt))
        {
            var resultString = "";
            switch (stateInt)
            {
                case 200:
                    resultString = "领取成功";
                    break;
                case 104:
                    resultString = "104:校验失败，可能是伪客户端";
                    break;
                case 4002:
                    resultString = "领取成功";
                    break;
                case 106:
                    resultString = "106:数据库更新失败";
                    break;
                case 107:
                    resultString = "107:没有兑换码了";
                    break;
                case 108:
                    resultString = "108:没有玩游戏，不能领取";
                    break;
                default:
                    resultString = "-1:异常事件";
                    break;
            }

            // On success the mapped message is discarded and only the code is displayed.
            if(stateInt == 200 || stateInt == 4002)
            {
                _codeString = code;
            }
            else
            {
                DeviceEventHandle.Instance.CallFunction("MakeToast", new object[] { resultString });
                _codeString = resultString;
            }
        }
        Refresh();
    }

    private void ReceiveDeviceUuid(string uuid)
    {
    }

    private void JumpToOtherPackage()
    {
        DeviceEventHandle.Instance.CallFunction("JumpToOtherPackage", new object[] { PackageName });
    }

    private bool IsInstalledADiscountApp()
    {
        return DeviceEventHandle.Instance.CallFunction<bool>("IsInstalledPackage", new object[] { PackageName });
    }

	/// <summary>
	/// Clamps the normalized vertical position to the range 0 to 1, so elastic overshoot snaps back
	/// at once. Example: a value of 1.04 is set back to 1.
	/// </summary>
	private void OnValueChanged(Vector2 value)
    {
        if(value.y > 1)
        {
            ScrollView.verticalNormalizedPosition = 1;
        }
        if(value.y < 0)
        {
            ScrollView.verticalNormalizedPosition = 0;
        }
	}
}
