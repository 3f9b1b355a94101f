using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityFramework;

/// <summary>
/// Cmd request data.
/// </summary>
public static class CmdRequestData
{
    /// <summary>
    /// The "code" field is compared with this as a string. A numeric JSON code gives null from `as
    /// string`, so Equals throws, and TryGetResult catches that and reports failure.
    /// </summary>
    const string SUCCESSCODE = "200";

    /// <summary>
    /// 启动广告请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeStartAd(HttpHandle handle)
    {
        // This is set before any checks, so it is true even for a null handle or a failed parse.
        // StartAdInited is set only when a result table was obtained.
        ProxyNetData.Instance.StartAdTryLoad = true;
        if (handle != null)
        {
            Debug.Log("启动广告：" + handle.Result);
            Hashtable table;
            if (handle.Result.TryGetResult(out table))
            {
                // TryGetResult can return true with a null table when "result" is not a JSON
                // object, so this check is what stops that case.
                if (null == table) return;
                ProxyNetData.Instance.StartAdInited = true;
                StartAdInfo startAd = new StartAdInfo
                {
                    Title = table["title"] as string,
                    URL = table["url"] as string,
                    SmallPicURL = table["small_pic"] as string,
                    MiddlePicURL = table["middle_pic"] as string,
                    BigPicURL = table["big_pic"] as string,
                };
                // Only the small picture URL is passed to GetPic. The middle and big URLs are just
                // stored.
                startAd.GetPic(startAd.SmallPicURL);
                ProxyNetData.Instance.StartAd = startAd;
            }
        }
    }

    /// <summary>
    /// 发现页请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeDiscover(HttpHandle handle)
    {
        // The response holds three optional sections, "ad", "recent" and "recommend". A missing
        // key gives an empty list, so on a successful parse all three ProxyNetData lists are
        // replaced.
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            List<DiscoveryInfo> discoveryAd = new List<DiscoveryInfo>();
            if (table.ContainsKey("ad"))
            {
                ArrayList adList = table["ad"] as ArrayList;
                for (int i = 0; i < adList.Count; i++)
                {
                    Hashtable adTable = adList[i] as Hashtable;
                    DiscoveryInfo ad = new DiscoveryInfo();
                    ad.LinkType = adTable["type"] as string;
                    ad.Title = adTable["title"] as string;
                    ad.URL = adTable["url"] as string;
                    ad.ImageURL = adTable["pic"] as string;
                    discoveryAd.Add(ad);
                }
            }
            ProxyNetData.Instance.DiscoveryAd = discoveryAd;

            List<DiscoveryInfo> discoveryNew = new List<DiscoveryInfo>();
            if (table.ContainsKey("recent"))
            {
                ArrayList newList = table["recent"] as ArrayList;
                for (int i = 0; i < newList.Count; i++)
                {
                    Hashtable newTable = newList[i] as Hashtable;
                    DiscoveryInfo news = new DiscoveryInfo();
                    string idstr = newTable["id"] as string;
                    // Ids arrive as strings and int.Parse throws on a missing or non-numeric id.
                    // That stops decoding partway, after DiscoveryAd has already been assigned.
                    news.Id = int.Parse(idstr);
                    news.Title = newTable["title"] as string;
                    news.URL = newTable["url"] as string;
                    news.ImageURL = newTable["pic"] as string;
                    news.Info = newTable["desp"] as string;
                    news.ReadCount = newTable["click"] as string;
                    news.Stat = newTable["stat"] as string;
                    discoveryNew.Add(news);
                }
            }
            ProxyNetData.Instance.DiscoveryNew = discoveryNew;

            List<DiscoveryInfo> discoveryHot = new List<DiscoveryInfo>();
            if (table.ContainsKey("recommend"))
            {
                // "recommend" entries have the same fields as "recent" and are decoded the same
                // way into DiscoveryHot.
                ArrayList newList = table["recommend"] as ArrayList;
                for (int i = 0; i < newList.Count; i++)
                {
                    Hashtable newTable = newList[i] as Hashtable;
                    DiscoveryInfo news = new DiscoveryInfo();
                    string idstr = newTable["id"] as string;
                    news.Id = int.Parse(idstr);
                    news.Title = newTable["title"] as string;
                    news.URL = newTable["url"] as string;
                    news.ImageURL = newTable["pic"] as string;
                    news.Info = newTable["desp"] as string;
                    news.ReadCount = newTable["click"] as string;
                    news.Stat = newTable["stat"] as string;
                    discoveryHot.Add(news);
                }
            }
            ProxyNetData.Instance.DiscoveryHot = discoveryHot;
        }
    }

    /// <summary>
    /// 发现列表请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeDiscoverList(HttpHandle handle)
    {
        if (handle == null)return;
        // The result here must be a JSON array, so this uses the ArrayList overload of
        // TryGetResult.
        if(handle.Result.TryGetResult(out ArrayList list))
        {
            // The list is split into pages of 6. For 14 items, CeilToInt(14/6.0) = 3 pages
            // covering indexes 0–5, 6–11 and 12–13. An empty list yields 0 pages.
            int pageCount = Mathf.CeilToInt(list.Count*1.0f/6);
            for (int i = 0; i < pageCount; i++)
            {
                int start = i * 6;
                int end = start + 6;
                if (end > list.Count) end = list.Count;
                List<DiscoveryInfo> pageDiscoveryList = new List<DiscoveryInfo>();
                for (int j = start; j < end; j++)
                {
                    Hashtable adTable = list[j] as Hashtable;
                    DiscoveryInfo ad = new DiscoveryInfo();
                    string idstr = adTable["id"] as string;
                    ad.Id = int.Parse(idstr);
                    ad.Title = adTable["title"] as string;
                    ad.URL = adTable["url"] as string;
                    ad.ImageURL = adTable["pic"] as string;
                    ad.Info = adTable["desp"] as string;
                    ad.ReadCount = adTable["click"] as string;
                    ad.Stat = adTable["stat"] as string;
                    pageDiscoveryList.Add(ad);
                }
                // Page i is stored at key or index i of DiscoveryValue. This method does not clear
                // pages beyond the current page count.
                ProxyNetData.Instance.DiscoveryValue[i] = pageDiscoveryList;
            }
        }
        // The page event is broadcast even when parsing failed. It is skipped only for a null
        // handle, because of the early return above.
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.Discovery_TablePage);
    }

    /// <summary>
    /// 隐私协议请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void PrivacyRecommend(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            ProxyNetData.Instance.PrivacyInited = true;

            // Convert.ToInt32 accepts either a numeric or a string JSON value. Any nonzero value
            // turns the popup on.
            int isPopup = Convert.ToInt32(table["is_popup"]);
            string privacyUrl = table["privacy_url"] as string;
            string protocolUrl = table["protocol_url"] as string;
            string version = table["version"] as string;

            PrivacyInfo pcs = new PrivacyInfo();
            pcs.Popup = isPopup != 0;
            pcs.Privacy_url = privacyUrl;
            pcs.Protocol_url = protocolUrl;
            pcs.Version = version;

            ProxyNetData.Instance.PrivacyInfo = pcs;
        }
        // This runs for a null handle and for failed parses too, so it marks that an attempt
        // happened, while PrivacyInited marks success.
        ProxyNetData.Instance.PrivacyTryLoad = true;
    }

    /// <summary>
    /// 家长中心请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeParentCenter(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            List<ParentCenter> advancingAppList = new List<ParentCenter>();
            // The "ad" and "app_recommend" sections share the title, url, pic and icon fields. A
            // missing section leaves its list empty.
            if (table.ContainsKey("ad"))
            {
                ArrayList adList = table["ad"] as ArrayList;
                for (int i = 0; i < adList.Count; i++)
                {
                    Hashtable adTable = adList[i] as Hashtable;
                    ParentCenter advancingAppInfo = new ParentCenter();
                    advancingAppInfo.Title = adTable["title"] as string;
                    advancingAppInfo.URL = adTable["url"] as string;
                    
                    advancingAppInfo.ImageURL = adTable["pic"] as string;
                    advancingAppInfo.Icon = adTable["icon"] as string;
                    advancingAppList.Add(advancingAppInfo);
                }
            }
            ProxyNetData.Instance.ParentCenterAd = advancingAppList;

            List<ParentCenter> recommendAppList = new List<ParentCenter>();
            if (table.ContainsKey("app_recommend"))
            {
                ArrayList recommendList = table["app_recommend"] as ArrayList;
                for (int i = 0; i < recommendList.Count; i++)
                {
                    Hashtable recommendTable = recommendList[i] as Hashtable;
                    ParentCenter recommendAppInfo = new ParentCenter();
                    recommendAppInfo.Title = recommendTable["title"] as string;
                    recommendAppInfo.URL = recommendTable["url"] as string;
                    recommendAppInfo.ImageURL = recommendTable["pic"] as string;
                    recommendAppInfo.Icon = recommendTable["icon"] as string;
                    recommendAppList.Add(recommendAppInfo);
                }
            }
            
           
            ProxyNetData.Instance.ParentCenterValue = recommendAppList;
        }
    }
    /// <summary>
    /// 全屏游戏请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodePopAd(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            ProxyNetData.Instance.PopAdInited = true;
            PopAdInfo popAdInfo = new PopAdInfo();
            popAdInfo.adType = table["type"] as string;
            popAdInfo.Title = table["title"] as string;
            popAdInfo.URL = table["url"] as string;
            popAdInfo.ImageURL = table["pic"] as string;
            popAdInfo.imagetype = table["pic_type"] as string;
            popAdInfo.VideoURL = table["video"] as string;
            string show_time = table["show_time"] as string;
			float resetshowtime = 1;
			// float.TryParse writes 0 when it fails, so the default of 1 is restored explicitly.
			// For example, "2.5" gives 2.5, while null or "abc" gives 1.
			if (!float.TryParse(show_time, out resetshowtime))
				resetshowtime = 1;
            popAdInfo.time = resetshowtime;
            string daily_show_number = table["daily_show_number"] as string;
            int num = 1;
			// The same fallback applies here: a missing or non-integer daily_show_number becomes
			// 1.
			if (!int.TryParse(daily_show_number, out num))
				num = 1;
            popAdInfo.number = num;
            ProxyNetData.Instance.PopAdInfo = popAdInfo;
            // GetPic is called after PopAdInfo is stored, so the stored object is the one that
            // receives the picture.
            popAdInfo.GetPic();
        }
    }

    /// <summary>
    /// 分享奖励数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeShare(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            ProxyNetData.Instance.ShareDataInited = true;
            ShareInfo shareInfo = new ShareInfo
            {
                Title = table["title"] as string,
                URL = table["url"] as string,
                ImageURL = table["pic"] as string,
                Info = table["desp"] as string
            };
            // The picture is requested from the same URL that is kept in ImageURL.
            shareInfo.GetPic(shareInfo.ImageURL);
            ProxyNetData.Instance.ShareData = shareInfo;
        }
    }

    /// <summary>
    /// 热更新请求数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeVerUpdate(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            ProxyNetData.Instance.VerUpdateInited = true;
            // Force is true only when "force" is exactly the string "1". A missing "force" makes
            // the Equals call throw.
            VerUpInfo verUpInfo = new VerUpInfo
            {
                URL = table["url"] as string,
                Version = table["version"] as string,
                Force = (table["force"] as string).Equals("1"),
                Intro = table["desp"] as string
            };
            ProxyNetData.Instance.VerUpInfo = verUpInfo;
        }
    }

    /// <summary>
    /// 关于我们数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeAboutUs(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            ProxyNetData.Instance.AboutUsInited = true;
            // The "qrcode" object supplies both QR URLs, while "aboutus" is an optional array of
            // page image URLs.
            Hashtable tablebig = table["qrcode"] as Hashtable;
            ArrayList pages = table["aboutus"] as ArrayList;

            AboutusInfo aif = new AboutusInfo
            {
                DownLoadQRURL = tablebig["app_download_url"] as string,
                WechatQRURL = tablebig["wechat"] as string,
            };
            // Only the first page image is kept, and a missing or empty array leaves Page1ImageUrl
            // unset.
            if(null != pages && pages.Count > 0)
            {
                aif.Page1ImageUrl = pages[0] as string;
            }
            ProxyNetData.Instance.AboutusInfo = aif;

        }
    }

    /// <summary>
    /// 应用推荐数据解析
    /// </summary>
    /// <param name="handle">Handle.</param>
    public static void DecodeAppRecommend(HttpHandle handle)
    {
        if (handle != null)
        {
            Debug.Log("更多app：" + handle.Result);
            if (handle.Result.TryGetResult(out Hashtable table))
            {
                ProxyNetData.Instance.AppRecommendInited = true;
                AppRecommend appRecommend = new AppRecommend();
                appRecommend.SubTitle = table["subtitle"] as string;
                // Convert.ToInt32 gives 0 for a null string and throws FormatException for
                // non-numeric text.
                appRecommend.ShowNumber = System.Convert.ToInt32(table["daily_show_number"] as string);
                ArrayList appList = table["app"] as ArrayList;
                for (int i = 0; i < appList.Count; i++)
                {
                    Hashtable tableItem = appList[i] as Hashtable;

                    string iconKey = tableItem["icon"] as string;
                    NETWORKSTATE state = NETWORKSTATE.None;
                    // Only the icon tags "new", "hot" and "rec" are recognised. Any other value,
                    // or a missing one, leaves the state as None.
                    switch (iconKey)
                    {
                        case "new":
                            state = NETWORKSTATE.New;
                            break;
                        case "hot":
                            state = NETWORKSTATE.Hot;
                            break;
                        case "rec":
                            state = NETWORKSTATE.Rec;
                            break;
                    }
                    App appInfo = new App
                    {
                        Title = tableItem["title"] as string,
                        URL = tableItem["url"] as string,
                        ImageURL = tableItem["pic"] as string,
                        State = state,
                        PackageName = tableItem["package_name"] as string,
                        Info = tableItem["desp"] as string
                    };
                    appRecommend.Apps.Add(appInfo);
                }
                ProxyNetData.Instance.AppRecommend = appRecommend;
            }
        }
    }

    /// <summary>
    /// 家长中心显示数据
    /// </summary>
    /// <param name="handle"></param>
    public static void DecodeParentCenterShow(HttpHandle handle)
    {
        if (handle != null && handle.Result.TryGetResult(out Hashtable table))
        {
            ProxyNetData.Instance.NavigationInited = true;
            Navigation nav = new Navigation();
            var animCity = table["dong_hua_cheng"] as string;
            var discovery = table["discovery"] as string;
            var parentCenterApp = table["parent_center_app_rec"] as string;
            var moreApp = table["app_popup_rec"] as string;
            // Each navigation flag is true only when its value is exactly the string "1".
            nav.AnimCityShow = animCity.ToString() == "1";
            nav.DiscoveryShow = discovery.ToString() == "1";
            nav.ParentCenterAppShow = parentCenterApp.ToString() == "1";
            nav.MoreAppShow = moreApp.ToString() == "1";
            ProxyNetData.Instance.Navigation = nav;
        }
    }

    /// <summary>
    /// The result is true only when the text parses to an object whose "code" is "200" and that has
    /// a "result" key. The out value is then replaced by that "result" entry, which is null if the
    /// entry is not an object.
    /// </summary>
    private static bool TryGetResult(this object sourceData, out Hashtable hash)
    {
        var result = false;
        hash = null;
        try
        {
            // A Result that is not a string throws InvalidCastException here, which the catch
            // below turns into false.
            string data = (string)sourceData;
            data = Decode(data);
            hash = MiniJSON.jsonDecode(data) as Hashtable;
            if (null != hash && (hash["code"] as string).Equals(SUCCESSCODE) && hash.ContainsKey("result"))
            {
                result = true;
                hash = hash["result"] as Hashtable;
            }

            return result;
        }
        catch (Exception e)
        {
            // Only the exception message is logged, and the caller just sees false.
            Debug.LogError(e.Message.ToString());
            result = false;
            return result;
        }
    }
    
    /// <summary>
    /// This does the same checks as the Hashtable overload but returns "result" as an array. It is
    /// used by DecodeDiscoverList.
    /// </summary>
    private static bool TryGetResult(this object sourceData, out ArrayList list)
    {
        var result = false;
        list = null;
        try
        {
            string data =  Decode((string)sourceData);
            Hashtable pairs = MiniJSON.jsonDecode(data) as Hashtable;
            if (null != pairs && (pairs["code"] as string).Equals(SUCCESSCODE) && pairs.ContainsKey("result"))
            {
                result = true;
                list = pairs["result"] as ArrayList;
            }

            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message.ToString());
            result = false;
            return result;
        }
    }

    public static string Decode(string s)
    {
        if (s != null)
        {
            string result = Regex.Replace(s,
                @"\\u([0-9a-fA-F]{4})", m =>
                {
                    // A quote, a backslash or a control character stays escaped for the JSON parser.
                    char c = (char) Convert.ToInt32(m.Groups[1].Value, 16);
                    return c == '"' || c == '\\' || c < ' ' ? m.Value : c.ToString();
                });
            // This writes to standard console output, not to Unity's Debug log.
            Console.WriteLine(result);
            return result;
        }
        
        return s;
    }
}
