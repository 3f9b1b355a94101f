/*
 * Wraps the ShareSDK component on the same object to share web content to QQ, QZone, WeChat and
 * WeChat Moments. Awake sets the instance and Start runs Init to wire the SDK handlers, so Init
 * must have run before any share call. Each share method first checks that the target client is
 * installed and that the text is not empty, and shows a device toast when the app is missing.
 * Every early exit and every share result broadcasts 1015 with true, so listeners hear about
 * refused shares and finished ones the same way. The other SDK handlers only log results.
 */
using cn.sharesdk.unity3d;
using System.Collections;
using UnityEngine;
using UnityFramework;


public class ShareTool : MonoBehaviour
{
    private ShareSDK _ssdk;

    /// <summary>
    /// Awake sets this with no duplicate check, so Instance returns the last ShareTool to awake.
    /// </summary>
    private static ShareTool _instance;
    public static ShareTool Instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;    
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Needs a ShareSDK component on this GameObject; all five result handlers are registered here.
    /// </summary>
    public void Init()
    {
        _ssdk = gameObject.GetComponent<ShareSDK>();
        _ssdk.authHandler = OnAuthResultHandler;
        _ssdk.shareHandler = OnShareResultHandler;
        _ssdk.showUserHandler = OnGetUserInfoResultHandler;
        _ssdk.getFriendsHandler = OnGetFriendsResultHandler;
        _ssdk.followFriendHandler = OnFollowFriendResultHandler;
    }

    public void ShareWebToQZone(ShareInfo info)
    {
        // QZone sharing is gated on the QQ client being installed, the same check that
        // ShareWebToQQ uses.
        bool isCanShare = _ssdk.IsClientValid(PlatformType.QQ);
        if (!isCanShare)
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "请安装QQ客户端");
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        // Empty text counts as nothing to share, and 1015 is still broadcast so listeners see the
        // attempt end.
        if (info.Info == "")
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        ShareContent share = new ShareContent();
        share.SetText(info.Info);
        share.SetImageUrl(info.ImageURL);
        share.SetTitle(info.Title);
        share.SetSite("Mob-ShareSDK");
        share.SetSiteUrl(info.URL);
        share.SetTitleUrl(info.URL);
        // This is the only share sent as the Image type; the QQ and WeChat variants send Webpage.
        share.SetShareType(ContentType.Image);
        _ssdk.ShareContent(PlatformType.QZone, share);
    }

    public void ShareWebToQQ(ShareInfo info)
    {
        bool isCanShare = _ssdk.IsClientValid(PlatformType.QQ);
        if (!isCanShare)
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "请安装QQ客户端");
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        if (info.Info == "")
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        ShareContent share = new ShareContent();
        share.SetText(info.Info);
        share.SetImageUrl(info.ImageURL);
        share.SetTitle(info.Title);
        // The image URL is also used as the thumbnail for the QQ share.
        share.SetThumbImageUrl(info.ImageURL);
        share.SetTitleUrl(info.URL);
        share.SetShareType(ContentType.Webpage);
        _ssdk.ShareContent(PlatformType.QQ, share);
    }

    public void ShareWebToWeChatMoments(ShareInfo info)
    {
        bool isCanShare = _ssdk.IsClientValid(PlatformType.WeChat);
        if (!isCanShare)
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "请安装微信");
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        if (info.Info == "")
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        ShareContent share = new ShareContent();
        share.SetText(info.Info);
        share.SetImageUrl(info.ImageURL);
        // The WeChat variants set the link with SetUrl, while the QQ variants use the title URL
        // setters.
        share.SetUrl(info.URL);
        share.SetTitle(info.Title);
        share.SetShareType(ContentType.Webpage);
        // The content matches ShareWebToWeChat; only the target platform differs.
        _ssdk.ShareContent(PlatformType.WeChatMoments, share);
    }

    public void ShareWebToWeChat(ShareInfo info)
    {
        bool isCanShare = _ssdk.IsClientValid(PlatformType.WeChat);
        if (!isCanShare)
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "请安装微信");
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        if (info.Info == "")
        {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
            return;
        }
        // 分享文本+图片
        ShareContent share = new ShareContent();
        share.SetText(info.Info);
        share.SetImageUrl(info.ImageURL);
        share.SetUrl(info.URL);
        share.SetTitle(info.Title);
        share.SetShareType(ContentType.Webpage);
        _ssdk.ShareContent(PlatformType.WeChat, share);
    }

    #region ShareSDK 回调函数

    void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        // On Fail, the handlers read the stack and msg entries from the result table for logging.
        if (state == ResponseState.Success) print("authorize success !" + "Platform :" + type);
        else if (state == ResponseState.Fail) print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        else if (state == ResponseState.Cancel) print("cancel !" + type + ":OnAuthResultHandler");
    }

    void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get user info result :");
            print(MiniJSON.jsonEncode(result));
            print("Get userInfo success !" + "Platform :" + type);
        }
        else if (state == ResponseState.Fail) print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        else if (state == ResponseState.Cancel) print("cancel !" + type + ":OnGetUserInfoResultHandler");
    }

    void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        // The broadcast fires before the state is inspected, so success, failure and cancel all
        // notify 1015 alike.
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.ShareBackKey, true);
        if (state == ResponseState.Success)
        {
            print("share successfully - share result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !" + type + ":OnShareResultHandler");
        }
    }

    void OnGetFriendsResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("get friend list result :");
            print(MiniJSON.jsonEncode(result));
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !" + type + ":OnGetFriendsResultHandler");
        }
    }

    void OnFollowFriendResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        if (state == ResponseState.Success)
        {
            print("Follow friend successfully !");
        }
        else if (state == ResponseState.Fail)
        {
            print("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);
        }
        else if (state == ResponseState.Cancel)
        {
            print("cancel !" + type + ":OnFollowFriendResultHandler");
        }
    }

    #endregion

}

