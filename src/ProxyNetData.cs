/*
 * Fetches remote app content over HTTP and keeps the decoded results in public fields for the rest
 * of the app. InitNetData sends one request per content kind, and each response goes to a
 * CmdRequestData decoder. Each Init method skips its request when the device has no network; most
 * also skip it once their Inited flag is true. The Inited flags are only read here, so setting one
 * stops that kind from being fetched again. A network-state listener calls InitNetData again when
 * the device goes from no network to any connection, so content skipped while offline is requested
 * then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ProxyNetData : ProxyBase
{
    private static ProxyNetData _instance;
    public Boolean AnimationAble = true;


    private const string DailySaveKey = "proxyNetworkDailyUpdate";

    private StartAdInfo _startAd;

    public StartAdInfo StartAd
    {
        get { return _startAd; }
        // Every assignment is broadcast as ShowRecommendData with the new value, including null or
        // a value equal to the current one.
        set
        {
            _startAd = value;
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.RequestAdData, _startAd);
        }
    }

    //广告推荐
    public List<DiscoveryInfo> DiscoveryAd;

    //热门推荐
    public List<DiscoveryInfo> DiscoveryNew;

    //精品推荐
    public List<DiscoveryInfo> DiscoveryHot;
    //更多推荐
    public Dictionary<int, List<DiscoveryInfo>> DiscoveryValue;

    //家长中心-广告
    public List<ParentCenter> ParentCenterAd;

    //家长中心-内容推荐
    public List<ParentCenter> ParentCenterValue;
    //分享信息
    public ShareInfo ShareData;

    //导航信息
    public Dictionary<string, NavInfo> NavInfos;

    public PopAdInfo PopAdInfo;

    //家长中心--版本更新
    public VerUpInfo VerUpInfo;

    //家长中心--关于我们
    public AboutusInfo AboutusInfo;

    public AppRecommend AppRecommend;

    //家长中心--按钮展示
    public Navigation Navigation;

    public bool StartAdInited;

    public bool ParentCenterAdInited;
    public bool ParentCenterValueInited;
    public bool ShareDataInited;

    public bool PopAdInited;

    public bool VerUpdateInited;

    public bool AboutUsInited;
    public bool AppRecommendInited;
    public bool NavigationInited;
    public PrivacyInfo PrivacyInfo;
    public bool PrivacyInited;

    /// <summary>
    /// Created lazily on first read; End clears it, so the next read builds a new proxy with every
    /// Inited flag false again.
    /// </summary>
    public static ProxyNetData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyNetData();
            }

            return _instance;
        }
    }

    public ProxyNetData() : base(EPROXYTYPE.ProxyNetData)
    {
    }

    protected override void End()
    {
        base.End();
        _instance = null;
    }


    protected override void AddListener()
    {
        base.AddListener();
        // The handler needs both the previous and the current network type to detect the step from
        // offline to online.
        BroadcastManager.AddListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged,
            NetworkStageChanged);
    }

    protected override void ReleaseListener()
    {
        base.ReleaseListener();
        BroadcastManager.RemoveListener<ENETWORKTYPE, ENETWORKTYPE>((ushort)EBROADCASTEVENT_DEVICE.NetworkStageChanged,
            NetworkStageChanged);
    }

    /// <summary>
    /// Set to true whenever the matching Init method sends no request, whether the data is already
    /// loaded or the device is offline; nothing here resets them.
    /// </summary>
    public bool StartAdTryLoad;
    public bool PrivacyTryLoad;
    /// <summary>
    /// Requests are sent one after another without waiting on each other. SaveDailyUpdate stores
    /// today's date on every call, whether or not any request was sent or succeeded.
    /// </summary>
    public void InitNetData()
    {
        InitStartAd();
        InitDiscover();
        InitShare();
        InitParentCenter();
        SaveDailyUpdate();
        InitPopAd();
        InitVerUpdate();
        InitAboutUs();
        InitAppRecommend();
        InitNavigationShow();
        InitPrivacy();
    }
    
    private void InitStartAd()
    {
        // The request goes out only while the start ad is not loaded and a network is present; any
        // other case falls to the else branch.
        if (StartAdInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr = HttpHandle.AddVersionSuffix(
                ConfigManager.Instance.HttpURLHead + "ac=startAD");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeStartAd);
            NetworkManager.Instance.HttpAction(http);
        }
        else
        {
            StartAdTryLoad = true;
        }

    }
    
    /// <summary>
    /// Public and without an Inited flag, so every online call requests both discovery endpoints
    /// again.
    /// </summary>
    public void InitDiscover()
    {
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            // The dictionary is built only when missing, so an existing one is reused rather than
            // replaced.
            if (DiscoveryValue == null)
            {
                DiscoveryValue = new Dictionary<int, List<DiscoveryInfo>>();
            }
            
            var httpStr =HttpHandle.AddVersionSuffix(
                ConfigManager.Instance.HttpURLHead + "ac=discovery");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeDiscover);
            NetworkManager.Instance.HttpAction(http);
                
            // A second request with its own decoder fetches the list data separately from the
            // first.
            var httpStr1 =HttpHandle.AddVersionSuffix( ConfigManager.Instance.HttpURLHead+ "ac=discoveryList");
            var http1 = NetworkManager.HttpStrAction(httpStr1, CmdRequestData.DecodeDiscoverList);
            NetworkManager.Instance.HttpAction(http1);
        }
    }

    private void InitParentCenter()
    {
        // One request serves both parent-center flags, so it is sent again while either of them is
        // still false.
        if (ParentCenterAdInited == false || ParentCenterValueInited == false)
        {
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
            {
                var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=parentCenter2");
                var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeParentCenter);
                NetworkManager.Instance.HttpAction(http);
            }
        }
    }
    
    /// <summary>
    /// True for any network state other than NoneNetwork.
    /// </summary>
    public Boolean CheckNetStage()
    {
        if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.NoneNetwork)
        {
            return false;
        }

        return true;
    }

    private void InitShare()
    {
        if (ShareDataInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=parentCenterShare");

            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeShare);
            NetworkManager.Instance.HttpAction(http);
        }
    }
    
    
    
    /// <summary>
    /// Requested until PopAdInited is true and only while a network is present.
    /// </summary>
    private void InitPopAd()
    {
        if (PopAdInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr= HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=popupAD");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodePopAd);
            NetworkManager.Instance.HttpAction(http);
        }
    }

    private void InitVerUpdate()
    {
        if (VerUpdateInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=versionUpdate");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeVerUpdate);
            NetworkManager.Instance.HttpAction(http);
        }
    }

    private void InitAboutUs()
    {
        if (AboutUsInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            // This endpoint is decoded by DecodeAboutUs.
            var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=parentCenter");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeAboutUs);
            NetworkManager.Instance.HttpAction(http);
        }
    }

    private void InitAppRecommend()
    {
        if (AppRecommendInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=appRecommendPopup");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeAppRecommend);
            NetworkManager.Instance.HttpAction(http);
        }
    }

    private void InitNavigationShow()
    {
        if (NavigationInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ac=navigationSwitch");
            // The navigationSwitch response is decoded by DecodeParentCenterShow.
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.DecodeParentCenterShow);
            NetworkManager.Instance.HttpAction(http);
        }
    }

    public void InitPrivacy()
    {
        // Unlike the other requests, this query names a controller and function instead of an ac
        // value. Because it is public, callers can retry it directly.
        if (PrivacyInited == false && DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
        {
            var httpStr = HttpHandle.AddVersionSuffix(ConfigManager.Instance.HttpURLHead + "ctl=Init&func=getPrivacy");
            var http = NetworkManager.HttpStrAction(httpStr, CmdRequestData.PrivacyRecommend);
            NetworkManager.Instance.HttpAction(http);
        }
        else
        {
            PrivacyTryLoad = true;
        }
    }


    /// <summary>
    /// Only a move from NoneNetwork to another state reloads; going offline or switching between
    /// two connected states does nothing.
    /// </summary>
    private void NetworkStageChanged(ENETWORKTYPE lastStage, ENETWORKTYPE currentType)
    {
        if (lastStage == ENETWORKTYPE.NoneNetwork && currentType != ENETWORKTYPE.NoneNetwork)
        {
            InitNetData();
        }
    }

    /// <summary>
    /// Returns true only when a date is stored and it equals today's local date in yyyy-MM-dd form.
    /// For example, a value saved on the previous day gives false, and so does a missing key.
    /// </summary>
    private bool CheckDailyUpdate()
    {
        var isToday = true;
        var currentTime = DateTime.Now.ToString("yyyy-MM-dd");
        if (PlayerPrefs.HasKey(DailySaveKey))
        {
            if (!PlayerPrefs.GetString(DailySaveKey)
                .Equals(currentTime))
            {
                isToday = false;
            }
        }
        else
        {
            isToday = false;
        }

        return isToday;
    }

    /// <summary>
    /// Writes today's local date and flushes PlayerPrefs to storage at once, so the value is kept
    /// even if the app closes right after.
    /// </summary>
    private void SaveDailyUpdate()
    {
        var currentTime = DateTime.Now.ToString("yyyy-MM-dd");
        PlayerPrefs.SetString(DailySaveKey, currentTime);
        PlayerPrefs.Save();
    }

}
