// Plain stand-in for the share SDK (cn.sharesdk.unity3d), not the SDK: no network. A client counts as installed when the
// phone stand-in lists its package, and a share request answers Success through the game's share handler on the next
// frame, as the SDK would.
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        QZone = 6,
        WeChat = 22,
        WeChatMoments = 23,
        QQ = 24,
    }

    public enum ResponseState
    {
        Begin,
        Success,
        Fail,
        Cancel,
    }

    public static class ContentType
    {
        public const int Image = 2;
        public const int Webpage = 4;
    }

    public class ShareContent
    {
        readonly Hashtable _content = new Hashtable();

        public void SetText(string text) { _content["text"] = text; }
        public void SetImageUrl(string imageUrl) { _content["imageUrl"] = imageUrl; }
        public void SetTitle(string title) { _content["title"] = title; }
        public void SetTitleUrl(string titleUrl) { _content["titleUrl"] = titleUrl; }
        public void SetUrl(string url) { _content["url"] = url; }
        public void SetSite(string site) { _content["site"] = site; }
        public void SetSiteUrl(string siteUrl) { _content["siteUrl"] = siteUrl; }
        public void SetThumbImageUrl(string thumbImageUrl) { _content["thumbImageUrl"] = thumbImageUrl; }
        public void SetShareType(int shareType) { _content["type"] = shareType; }

        internal Hashtable Content { get { return _content; } }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        /// <summary>
        /// This stub never calls authHandler, showUserHandler, getFriendsHandler or
        /// followFriendHandler; only shareHandler is answered.
        /// </summary>
        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;
        public EventHandler getFriendsHandler;
        public EventHandler followFriendHandler;

        int _reqID;

        public bool IsClientValid(PlatformType platform)
        {
            return Device.Phone.InstalledPackages.Contains(platform == PlatformType.WeChat || platform == PlatformType.WeChatMoments ? "com.tencent.mm" : "com.tencent.mobileqq");
        }

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            _reqID++;
            StartCoroutine(Answer(_reqID, platform, content));
            return _reqID;
        }

        IEnumerator Answer(int reqID, PlatformType platform, ShareContent content)
        {
            yield return null;
            Debug.Log("ShareSDK stand-in: shared to " + platform + ": " + MiniJSON.jsonEncode(content.Content));
            // Every share answers Success with an empty table, one frame later. The SDK can also
            // report Fail or Cancel.
            shareHandler?.Invoke(reqID, ResponseState.Success, platform, new Hashtable());
        }
    }
}
