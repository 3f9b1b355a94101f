/// <summary>
/// 家长中心推荐分享页面
/// </summary>
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Share page with four chat-share buttons and two QR buttons. One flag, _handleAble, gates every
/// button. Share links come from ProxyNetData.ShareData, and the QR images are downloaded into the
/// button sprites when the page opens.
/// </summary>
public class RecFriendPanel : SettingChildPanelBase
{
    [SerializeField] private Button _btnWeChat;
    [SerializeField] private Button _btnFriend;
    [SerializeField] private Button _btnQQ;
    [SerializeField] private Button _btnQZone;
    [SerializeField] private Button _downLoadQrBtn;
    [SerializeField] private Button _weChatQrBtn;

    Callback _onClickCallback;
    /// <summary>
    /// True after Open and false after Close. It also turns false as soon as a share starts, so
    /// repeated taps cannot launch a second share. It is set back by the broadcast event or by
    /// OnApplicationFocus.
    /// </summary>
    private bool _handleAble = false;
    ShareInfo _shareInfo;

    /// <summary>
    /// Listeners are added here and removed in Close, so each Open must be paired with a Close or
    /// every button would get a second listener.
    /// </summary>
    public override void Open(Callback callback = null)
    {
        gameObject.SetActive(true);

        _onClickCallback = callback;

        _handleAble = true;
        Init();
        AddEvent();
    }

    public override void Close()
    {
        gameObject.SetActive(false);

        _handleAble = false;
        RemoveEvent();
    }

    private void Init()
    {
        if (ProxyNetData.Instance.ShareData != null)
        {
            _shareInfo = ProxyNetData.Instance.ShareData;

            // Only non-empty URLs are requested. The images arrive later through the callbacks, so
            // until one arrives, or if it never does, the button keeps the sprite set in the
            // scene.
            if (ProxyNetData.Instance.ShareData.DownLoadQRURL != null && ProxyNetData.Instance.ShareData.DownLoadQRURL.Length > 0)
            {
                ProxyNetData.Instance.ShareData.GetPic(ProxyNetData.Instance.ShareData.DownLoadQRURL, GetDownLoadQRPic);
            }
            if (ProxyNetData.Instance.ShareData.WechatQRURL != null && ProxyNetData.Instance.ShareData.WechatQRURL.Length > 0)
            {
                ProxyNetData.Instance.ShareData.GetPic(ProxyNetData.Instance.ShareData.WechatQRURL, GetWechatQRPic);
            }

        }
    }

    private void AddEvent()
    {
        _btnWeChat.onClick.AddListener(OnWeChatClick);
        _btnFriend.onClick.AddListener(OnFriendClick);
        _btnQQ.onClick.AddListener(OnQQClick);
        _btnQZone.onClick.AddListener(OnQZoneClick);
        _downLoadQrBtn.onClick.AddListener(OnDownLoadQRClick);
        _weChatQrBtn.onClick.AddListener(OnWeChatQRClick);

        // Lets another part of the app re-enable or disable the buttons by broadcasting a bool.
        BroadcastManager.AddListener<bool>((ushort)EBROADCASTEVENT_UI.ShareBackKey, SetShareBackAble);
    }

    private void RemoveEvent()
    {
        _btnWeChat.onClick.RemoveListener(OnWeChatClick);
        _btnFriend.onClick.RemoveListener(OnFriendClick);
        _btnQQ.onClick.RemoveListener(OnQQClick);
        _btnQZone.onClick.RemoveListener(OnQZoneClick);
        _downLoadQrBtn.onClick.RemoveListener(OnDownLoadQRClick);
        _weChatQrBtn.onClick.RemoveListener(OnWeChatQRClick);
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCASTEVENT_UI.ShareBackKey, SetShareBackAble);

    }

    private void SetShareBackAble(bool boo)
    {
        _handleAble = boo;
    }

    private void OnWeChatClick()
    {
        if (_handleAble)
        {
            // With no connection it only shows the no-network window, whose retry action waits for
            // share data. The gate stays open, so the parent can tap again.
            if (CmdNetStageWarring.CheckNetStage() == false)
            {
                CmdNetStageWarring.ShowNoneNetWorkTipWindow(RefreshShareData, null);
            }
            else
            {
                // Closes the gate before sharing, so a second tap cannot start another share while
                // the first one is underway.
                _handleAble = false;
                if (_onClickCallback != null)
                {
                    _onClickCallback();
                }
                // If the share data has not arrived yet, a coroutine waits for it and then calls
                // the same share method with the refreshed info.
                if (ProxyNetData.Instance.ShareDataInited)
                {
                    ShareTool.Instance.ShareWebToWeChat(ProxyNetData.Instance.ShareData);
                }
                else
                {
                    StartCoroutine(Share(ShareTool.Instance.ShareWebToWeChat));
                }

                // Analytics event tagged with the share target.
                UmengHandle.Instance.Event(UmengEvent.share_frind, "WeChat");
            }
        }
    }

    /// <summary>
    /// Same flow as OnWeChatClick, with the moments share as the target.
    /// </summary>
    private void OnFriendClick()
    {
        if (_handleAble)
        {
            if (CmdNetStageWarring.CheckNetStage() == false)
            {
                CmdNetStageWarring.ShowNoneNetWorkTipWindow(RefreshShareData, null);
            }
            else
            {
                _handleAble = false;
                if (_onClickCallback != null)
                {
                    _onClickCallback();
                }
                if (ProxyNetData.Instance.ShareDataInited)
                {
                    ShareTool.Instance.ShareWebToWeChatMoments(ProxyNetData.Instance.ShareData);
                }
                else
                {
                    StartCoroutine(Share(ShareTool.Instance.ShareWebToWeChatMoments));
                }
                UmengHandle.Instance.Event(UmengEvent.share_frind, "WeChatMoments");
            }
        }
    }

    /// <summary>
    /// Same flow as OnWeChatClick, with QQ as the target.
    /// </summary>
    private void OnQQClick()
    {
        if (_handleAble)
        {
            if (CmdNetStageWarring.CheckNetStage() == false)
            {
                CmdNetStageWarring.ShowNoneNetWorkTipWindow(RefreshShareData, null);
            }
            else
            {
                _handleAble = false;
                if (_onClickCallback != null)
                {
                    _onClickCallback();
                }
                if (ProxyNetData.Instance.ShareDataInited)
                {
                    ShareTool.Instance.ShareWebToQQ(ProxyNetData.Instance.ShareData);
                }
                else
                {
                    StartCoroutine(Share(ShareTool.Instance.ShareWebToQQ));
                }

                UmengHandle.Instance.Event(UmengEvent.share_frind, "QQ");
            }
        }
    }

    /// <summary>
    /// Same flow as OnWeChatClick, with QZone as the target.
    /// </summary>
    private void OnQZoneClick()
    {
        if (_handleAble)
        {
            if (CmdNetStageWarring.CheckNetStage() == false)
            {
                CmdNetStageWarring.ShowNoneNetWorkTipWindow(RefreshShareData, null);
            }
            else
            {
                _handleAble = false;
                if (_onClickCallback != null)
                {
                    _onClickCallback();
                }
                if (ProxyNetData.Instance.ShareDataInited)
                {
                    ShareTool.Instance.ShareWebToQZone(ProxyNetData.Instance.ShareData);
                }
                else
                {
                    StartCoroutine(Share(ShareTool.Instance.ShareWebToQZone));
                }

                UmengHandle.Instance.Event(UmengEvent.share_frind, "QQZone");
            }
        }
    }

    private void OnDownLoadQRClick()
    {

        if (_handleAble)
        {
            // Sends whatever sprite the button shows at this moment: the downloaded QR code if it
            // has arrived, otherwise the sprite set in the scene.
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.OpenBigImgPanelKey, _downLoadQrBtn.GetComponent<Image>().sprite);
        }
    }
    private void OnWeChatQRClick()
    {
        if (_handleAble)
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.OpenBigImgPanelKey, _weChatQrBtn.GetComponent<Image>().sprite);
        }
    }

    private void GetDownLoadQRPic(Texture2D texture)
    {
        if (texture != null)
        {
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            // The sprite covers the whole texture, with its pivot at the bottom-left corner (0,
            // 0).
            Sprite sp = Sprite.Create(texture, rect, Vector2.zero);
            _downLoadQrBtn.GetComponent<Image>().sprite = sp;
        }
    }

    private void GetWechatQRPic(Texture2D texture)
    {
        if (texture != null)
        {
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            Sprite sp = Sprite.Create(texture, rect, Vector2.zero);
            _weChatQrBtn.GetComponent<Image>().sprite = sp;
        }
    }

    /// <summary>
    /// 如果从微信返回的时候，状态一直是失活，强制激活。
    /// </summary>
    private void OnApplicationFocus()
    {
        // Whenever this runs, it reopens a closed gate so the buttons respond again.
        if (!_handleAble)
        {
            _handleAble = true;
        }
    }

    private void RefreshShareData()
    {
        // Starts a wait only while the data is missing; if the data is already there, _shareInfo
        // is left as it is.
        if (!ProxyNetData.Instance.ShareDataInited)
        {
            StartCoroutine(WaitShareDataGet());
        }
    }

    /// <summary>
    /// Checks the ready flag once per fixed-update step and copies the share data into _shareInfo
    /// as soon as the flag turns true. It keeps waiting for as long as the flag stays false.
    /// </summary>
    private IEnumerator WaitShareDataGet()
    {
        // A single yield instruction is reused for every step instead of allocating a new one each
        // time.
        var wffu = new WaitForFixedUpdate();

        while (!ProxyNetData.Instance.ShareDataInited)
        {
            yield return wffu;
        }

        _shareInfo = ProxyNetData.Instance.ShareData;

    }

    private IEnumerator Share(Callback<ShareInfo> callback)
    {
        // Yielding the nested enumerator runs it to the end first, so the callback always receives
        // the refreshed _shareInfo.
        yield return WaitShareDataGet();
        if (callback != null)
        {
            callback(_shareInfo);
        }
    }
}
