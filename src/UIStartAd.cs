/*
 * Launch splash ad with a skip button and a countdown. OnCreate wires the buttons and broadcast
 * listeners and asks ProxyNetData for a picture that fits the screen width; the picture comes back
 * through GetAdPicture. ShowStartAd then shows the ad and starts a five-second countdown when the
 * network, the ad data and a loaded texture are all present; otherwise it finishes at once. Every
 * way out — timeout, skip, the UIAdClosed broadcast and a click-through — goes through
 * OnCloseBtnClicked, which invokes OnAdFinish. Callers should therefore set OnAdFinish before
 * calling ShowStartAd.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIStartAd : UIBase
{
    [SerializeField]
    private GameObject AdRoot;
    [SerializeField]
    private RawImage AdImage;
    [SerializeField]
    private Button AdBtn;

    [SerializeField] private Slider AdWaitSlider;
    [SerializeField] private Button CloseAdBtn;

    private Texture2D _adTexture;

    private const float AdWaitTime = 5f;
    private float _passTime;
    /// <summary>
    /// OnAdFinish is null-checked before it is invoked, so leaving it unset makes every way out
    /// silent.
    /// </summary>
    public Callback OnAdFinish;
    public override void OnCreate()
    {
        base.OnCreate();

        AdBtn.onClick.AddListener(OnAdClick);
        CloseAdBtn.onClick.AddListener(OnCloseBtnClicked);
        // The image stays hidden until GetAdPicture accepts a picture.
        AdImage.gameObject.SetActive(false);
        InitAdPic();
        // A RequestAdData broadcast fetches the picture again using the current StartAd data.
        BroadcastManager.AddListener<StartAdInfo>((ushort)EBROADCASTEVENT_GAME.RequestAdData, OnRequestAdData);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UIAdClosed, OnCloseBtnClicked);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BroadcastManager.RemoveListener<StartAdInfo>((ushort)EBROADCASTEVENT_GAME.RequestAdData, OnRequestAdData);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UIAdClosed,OnCloseBtnClicked);
    }


    private void OnCloseBtnClicked()
    {
        if (OnAdFinish != null)
        {
            OnAdFinish();
        }
    }

    public override void OnBackPressed() { }


    public void ShowStartAd()
    {
        // AdImage.texture is set by GetAdPicture, so this check also requires the download to have
        // finished before ShowStartAd is called.
        if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork && ProxyNetData.Instance.StartAd != null && AdImage.texture != null)
        {
            StartAd();
        }
        else
        {
            OnCloseBtnClicked();
        }
    }
    /// <summary>
    /// 显示启动广告...
    /// </summary>
    private void StartAd()
    {
        _passTime = 0f;
        AdRoot.SetActive(true);
        // The coroutine is started by name so that StopCoroutine("WaitTimePass") in OnAdClick can
        // stop it. Unity's string form of StopCoroutine only stops coroutines that were started by
        // name.
        StartCoroutine("WaitTimePass");

    }


    private void OnRequestAdData(StartAdInfo ad)
    {
        InitAdPic();
    }

    private void OnAdClick()
    {
        // Clicks on an ad without a URL are ignored, and the countdown keeps running.
        if (!string.IsNullOrEmpty(ProxyNetData.Instance.StartAd.URL))
        {
            StopCoroutine("WaitTimePass");
            if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.NoneNetwork)
            {
                DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.StartAd.URL, ProxyNetData.Instance.StartAd.Title);
            }
            // The ad closes after one fixed step even when offline. The web view request, if any,
            // is issued before OnAdFinish runs.
            StartCoroutine(DelayOneFrame());
        }
    }

    private IEnumerator DelayOneFrame()
    {
        yield return new WaitForFixedUpdate();
        OnCloseBtnClicked();
    }

    private IEnumerator WaitTimePass()
    {
        while (_passTime < AdWaitTime)
        {
            // Label example: at _passTime 0 the label shows 5; at 0.3, Ceil(4.7) gives 5; at 4.1,
            // Ceil(0.9) gives 1. The slider fills from 0 to 1 over the five seconds.
            CloseAdBtn.transform.GetComponentInChildren<Text>().text =
                "跳过:" + Mathf.Ceil(AdWaitTime - _passTime) + "秒";
            _passTime += Time.deltaTime;
            AdWaitSlider.value = _passTime / AdWaitTime;
            yield return new WaitForFixedUpdate();
        }
        OnCloseBtnClicked();
    }

    private void InitAdPic()
    {
        if (ProxyNetData.Instance.StartAd != null)
        {
            string url;
            // Widths up to 800 get the small picture, 801 to 1280 the middle one, and wider
            // screens the big one; for example, 1080 uses MiddlePicURL.
            if (Screen.width <= 800)
            {
                url = ProxyNetData.Instance.StartAd.SmallPicURL;
            }
            else if (Screen.width <= 1280)
            {
                url = ProxyNetData.Instance.StartAd.MiddlePicURL;
            }
            else
            {
                url = ProxyNetData.Instance.StartAd.BigPicURL;
            }
            ProxyNetData.Instance.StartAd.GetPic(url, GetAdPicture);
        }
    }

    private void GetAdPicture(Texture2D pic)
    {
        if (AdImage != null && pic != null)
        {
            // Pictures narrower than 300 pixels are dropped. AdImage then keeps its previous
            // texture or stays hidden, so ShowStartAd skips the ad.
            if (pic.width < 300)
            {
                return;
            }
                AdImage.texture = pic;
                AdImage.gameObject.SetActive(true);
        }
    }
}
