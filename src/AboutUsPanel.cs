/*
 * Fills an about page when it opens: it formats the app version as a V-prefixed three-part string,
 * then asks the shared about info for up to three remote images and puts each into its own raw
 * image once it loads. A slider and a scrollbar are kept mirrored through two value-change
 * handlers. Two buttons open agreement pages in a device web view, but only after a network check
 * passes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class AboutUsPanel : SettingChildPanelBase
{
    public Scrollbar scroll;
    public Slider slider;

    public Text VersionText;

    [SerializeField]
    private RawImage page1Image;

    [SerializeField]
    private RawImage page2Image;

    [SerializeField]
    private RawImage page3Image;

    [SerializeField]
    private Button _userAgreementBtn;

    [SerializeField]
    private Button _privacyAgreementBtn;

    private void Awake()
    {
        _userAgreementBtn.onClick.AddListener(OnUserAgreementBtnClick);
        _privacyAgreementBtn.onClick.AddListener(OnPrivacyAgreementBtnClick);
    }
    //打开界面
    public override void Open(Callback callback = null)
    {
        string strVer = Application.version;
        string[] parts = strVer.Split('.');
        if (parts.Length >= 3)
        {
            VersionText.text = "V" + string.Join(".", parts, 0, 3);
        }
        else
        {
            VersionText.text = "V" + strVer + ".0";
        }
        // The images are only requested here and arrive later through their callbacks, so the
        // panel can appear before they load.
        RefreshTips();
        base.Open(callback);
    }
    //刷新
    private void RefreshTips()
    {
        // With no about info loaded, all three images keep whatever texture they already had.
        if (ProxyNetData.Instance.AboutusInfo != null)
        {
            AboutusInfo aboutus = ProxyNetData.Instance.AboutusInfo;
            if (aboutus.Page1ImageUrl.Length > 0)
            {
                // A null texture leaves the image unchanged; SetNativeSize resizes the image to
                // the texture's pixel size.
                aboutus.GetPic(aboutus.Page1ImageUrl, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        page1Image.texture = texture;
                        page1Image.SetNativeSize();
                    }
                });
            }
            if (aboutus.DownLoadQRURL.Length > 0)
            {
                aboutus.GetPic(aboutus.DownLoadQRURL, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        page2Image.texture = texture;
                        page2Image.SetNativeSize();
                    }
                });
            }
            if (aboutus.WechatQRURL.Length > 0)
            {
                aboutus.GetPic(aboutus.WechatQRURL, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        page3Image.texture = texture;
                        page3Image.SetNativeSize();
                    }
                });
            }
        }
    }
    
    public void SliderChanged()
    {
        // The two controls run in opposite directions, so each handler writes one minus the
        // other's value: slider 0.2 gives scrollbar 0.8, and the other handler would write back
        // 0.2.
        scroll.value = 1 - slider.value;
    }

    public void ScrollValueChange()
    {
        slider.value = 1 - scroll.value;
    }

    private void OnUserAgreementBtnClick()
    {
        // Without a network the toast is shown and no web view is requested.
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowToast("网络连接失败，请重试");
            return;
        }
        // The native side receives a function name, a page address and a title through the device
        // event handle.
        DeviceEventHandle.Instance.CallFunction("ShowWebView", "http://www.kidsite.example/about/20190402-100146.html?local=0", "用户协议");
    }

    private void OnPrivacyAgreementBtnClick()
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowToast("网络连接失败，请重试");
            return;
        }
        DeviceEventHandle.Instance.CallFunction("ShowWebView", "http://www.kidsite.example/zixun/20190513-100159.html", "用户隐私政策");
    }
}
