/*
 * Main menu that wires up its buttons and plays the airship and Play-button animations while it is
 * visible. The online buttons appear only when the network check passes and the navigation data
 * allows them. Every button handler returns early unless _handelAble is true. The settings result
 * arrives as a parent-lock broadcast, which is only listened for between OnVisible and OnStop.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityFramework;

public class UIMainMenu : UIBase
{
	[SerializeField]
	private Button SettingBtn;
	[SerializeField]
	private Button AppRecommendBtn;
	[SerializeField]
	private Button AnimaCityBtn;
	[SerializeField]
	private Button NewsBtn;
	[SerializeField]
	private Button CardBtn;
	[SerializeField]
	private Button PlayGameBtn;

	[SerializeField]
	private AirShipAnima _airShipAnima;

	private bool _showAnimaCity = false, _showDiscover = false, _showAppRecommend = false;
	private string _animaCityUrl = null;

	private Sequence _playGameBtnScale;

    /// <summary>
    /// Static, so the values outlive any one menu instance; once ShowTipWindow has passed its
    /// network check, neither popup opens automatically again during the run.
    /// </summary>
    private static bool _tipAdShowed;
    private static bool _isMoreAppShowed;

    public override void OnCreate()
	{
		base.OnCreate();

		SettingBtn.onClick.AddListener(OnSettingClick);
		AppRecommendBtn.onClick.AddListener(OnAppRecommendClick);
		AnimaCityBtn.onClick.AddListener(OnAnimaCityClick);
		NewsBtn.onClick.AddListener(OnNewsClick);
		PlayGameBtn.onClick.AddListener(OnPlayGameClick);
		CardBtn.onClick.AddListener(OnCardBtnClicked);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnVisible()
	{
		base.OnVisible();
       
        // Without a network, the three online buttons are hidden at once and the menu does not
        // wait for navigation data.
        if (CmdNetStageWarring.CheckNetStage())
		{
			StartCoroutine(InitMainMenuNav());
		}
		else
		{
            AnimaCityBtn.gameObject.SetActive(false);
            AppRecommendBtn.gameObject.SetActive(false);
            NewsBtn.gameObject.SetActive(false);
        }
        
        PlayBtnOnShow();
		_airShipAnima.Play();
		// Removed again in OnStop, so parent-lock results only reach a visible menu.
		BroadcastManager.AddListener<bool, bool>((ushort)EBROADCASTEVENT_UI.ParentLockResult, ParentLockResult);
	}

	/// <summary>
	/// Restores input after duration seconds; ShowTipWindow uses it to ignore taps for 0.1 s while
	/// a popup opens.
	/// </summary>
	private IEnumerator DelaySomeSec( float duration )
	{
		yield return new WaitForSeconds(duration);
        _handelAble = true;
    }

	public override void OnStop()
	{
		base.OnStop();
		if (_playGameBtnScale != null)
		{
			_playGameBtnScale.Kill();
		}
		BroadcastManager.RemoveListener<bool, bool>((ushort)EBROADCASTEVENT_UI.ParentLockResult, ParentLockResult);
	}

	public override void OnResume()
	{
		base.OnResume();
		_airShipAnima.Play();
	}

	public override void OnPause()
	{
		base.OnPause();
		_airShipAnima.Stop();
	}

	public override void OnBackPressed()
	{
        UIManager.Instance.OpenUI(EUITYPE.TipWindow, OnQuitTipWindowShow);
	}

	/// <summary>
	/// Checks every frame until navigation data exists, then applies its show flags; the network is
	/// checked again because it can drop while the coroutine waits.
	/// </summary>
	public IEnumerator InitMainMenuNav()
    {
        yield return new WaitUntil(() => { return ProxyNetData.Instance.Navigation != null;});

        AnimaCityBtn.gameObject.SetActive(ProxyNetData.Instance.Navigation.AnimCityShow);
        AppRecommendBtn.gameObject.SetActive(ProxyNetData.Instance.Navigation.MoreAppShow);
        NewsBtn.gameObject.SetActive(ProxyNetData.Instance.Navigation.DiscoveryShow);
        if(CmdNetStageWarring.CheckNetStage() == false)
        {
            AnimaCityBtn.gameObject.SetActive(false);
            AppRecommendBtn.gameObject.SetActive(false);
            NewsBtn.gameObject.SetActive(false);
        }
        ShowTipWindow();
    }

    private void OnSettingClick()
	{
		if (!_handelAble)
			return;
		UIManager.Instance.OpenUI(EUITYPE.ParentLock, null);
		UmengHandle.Instance.Event(UmengEvent.main_parents);
    }

	private void OnAppRecommendClick()
	{
		if (!_handelAble)
			return;
		UIManager.Instance.OpenUI(EUITYPE.MoreApp, MoreAppOpened);
		UmengHandle.Instance.Event(UmengEvent.main_moreapp);
    }

	private void OnAnimaCityClick()
	{
		if (!_handelAble)
			return;
		// With no network, this same handler is passed to the no-network tip window instead of
		// opening the screen.
		if (!CmdNetStageWarring.CheckNetStage())
		{
			CmdNetStageWarring.ShowNoneNetWorkTipWindow(OnAnimaCityClick);
			return;
		}
		// A non-empty _animaCityUrl replaces the static URL on UIAnimaCity before that screen
		// opens.
		if (_animaCityUrl != null && _animaCityUrl.Length > 0)
		{
			UIAnimaCity.URL = _animaCityUrl;
		}
        UIManager.Instance.OpenUI(EUITYPE.AnimaCity);
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio);
        UmengHandle.Instance.Event(UmengEvent.main_cartoon);
    }

	private void OnNewsClick()
	{
		if (!_handelAble)
			return;
		if (!CmdNetStageWarring.CheckNetStage())
		{
			CmdNetStageWarring.ShowNoneNetWorkTipWindow(OnNewsClick);
			return;
		}
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio);
		UIManager.Instance.OpenUI(EUITYPE.Discovery);
		UmengHandle.Instance.Event(UmengEvent.main_news);
	}

	private void OnPlayGameClick()
	{
		if (!_handelAble)
			return;
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ReadyToComeInSupermarket);
		// Unlike the other buttons, this one closes the menu instead of opening a screen on top of
		// it.
		UIManager.Instance.CloseUI(this);
		GuideManager.Instance.OpenGuide();
		UmengHandle.Instance.Event(UmengEvent.main_start);
    }

	private void OnCardBtnClicked()
	{
		if (!_handelAble)
			return;
        UIManager.Instance.OpenUI(EUITYPE.LearningCard);
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio);
        UmengHandle.Instance.Event(UmengEvent.main_card);
    }

    /// <summary>
    /// Scales the button up to 1.1 and back to 1, taking 2 s per loop, forever; the sequence is
    /// created only when the button is active, so it can stay null.
    /// </summary>
    private void PlayBtnOnShow()
    {
        if(PlayGameBtn.gameObject.activeSelf)
        {
			_playGameBtnScale = DOTween.Sequence();
            _playGameBtnScale.SetEase(Ease.Linear);
			_playGameBtnScale.Append(PlayGameBtn.transform.DOScale(1.1f, 1f));
			_playGameBtnScale.Append(PlayGameBtn.transform.DOScale(1f, 1f));
			_playGameBtnScale.SetLoops(-1);
        }
    }

    /// <summary>
    /// Does nothing while a Rest screen is loaded. Otherwise the parent lock closes: a false first
    /// argument restores input, and true stops outside audio and opens Settings.
    /// </summary>
    private void ParentLockResult(bool boo, bool isError)
	{
        if (UIManager.Instance.GetLoadedUI(EUITYPE.Rest) != null)
            return;

        UIManager.Instance.CloseUI(EUITYPE.ParentLock);
		if (!boo)
		{
			_handelAble = true;
		}
		else
		{
			BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.StopOutsideAudio);
			UIManager.Instance.OpenUI(EUITYPE.Setting);
		}
    }

    private void OnQuitTipWindowShow(UIBase uibase)
    {
        (uibase as UITipWindow).SetData(BgType.Normal, "确定退出程序吗?", "确     定", "取     消", OKCallback, CancelCallback);
    }

    private void OKCallback()
	{
		Application.Quit();
	}

	private void CancelCallback()
	{
		UIManager.Instance.CloseUI(EUITYPE.TipWindow);
	}

	private void ShowTipWindow()
	{
		if (!CmdNetStageWarring.CheckNetStage())
			return;

		// The ad tip takes priority, and the more-apps window is only tried when the ad is not
		// shown and the navigation flag allows it. Whichever popup opens adds 1 to its count for
		// today.
		if( !_tipAdShowed && UITipAd.CheckShowTimes() )
		{
			_handelAble = false;
			StartCoroutine(DelaySomeSec(0.1f));
            UIManager.Instance.OpenUI(EUITYPE.TipAd);
            UITipAd.TodayShowedTimes(1);
		}
		else if( !_isMoreAppShowed && UIMoreApp.CheckShowTimes() && ProxyNetData.Instance.Navigation.MoreAppShow )
        {
            _handelAble = false;
            StartCoroutine(DelaySomeSec(0.1f));
            UIManager.Instance.OpenUI(EUITYPE.MoreApp, MoreAppOpened);
            UIMoreApp.TodayShowedTimes(1);
        }

        // Both flags are set whether or not a popup opened.
        _tipAdShowed = true;
        _isMoreAppShowed = true;
    }

    private void MoreAppOpened(UIBase ui)
    {
        var moreApp = ui as UIMoreApp;
        if( moreApp != null )
        {
            // Passes the button's position to the more-apps window so that its close animation
            // shrinks toward the button.
            moreApp.ClosePos = AppRecommendBtn.image.rectTransform.position;
        }
    }
}
