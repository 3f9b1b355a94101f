/*
 * Tracks which tutorial guides the player has finished and drives the guide UI. Init builds one
 * completion flag per EGUIDENAME value from PlayerPrefs, SetGuideState writes changes back, and
 * GetGuideState reads them. Display calls are passed to a UIGuide that exists only after
 * OpenGuide's callback runs, so until then they do nothing. An idle countdown, armed by
 * SetAutoShowEffect and advanced by OnUpdate, shows an effect once its time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using UnityEngine.UI;

public class GuideManager : MonoSingleton<GuideManager> {
	/// <summary>
	/// Maps each enum value to its name, which is also the PlayerPrefs key for that guide.
	/// </summary>
	private Dictionary<EGUIDENAME, string> _guideEnumToStringDic;
	/// <summary>
	/// Completion flags held in memory; SetGuideState keeps them in step with PlayerPrefs.
	/// </summary>
	private Dictionary<EGUIDENAME, bool> _guideStateDic;
	private List<EGUIDENAME> _tidyGuideName;

	private UIGuide _uiGuide;

	private Vector3 _startPos;
	private Vector3 _endPos;
	private float _duration;
	private EGUIDETYPE _curType;

	private float _time;

	private bool _autoShow;

	/// <summary>
	/// Set once the auto effect has been shown for the current countdown, so OnUpdate does not show
	/// it again every frame.
	/// </summary>
	private bool _autoShowing;

	private EGUIDENAME _curAutoGuideName;

	/// <summary>
	/// Passed as the last argument of UIGuide.ShowEffect for the auto effect. The manual ShowEffect
	/// passes 1.0f instead.
	/// </summary>
	private float _narrowTimes;

	public EGUIDENAME CurAutoGuideName {
		get { return _curAutoGuideName; }
	}

	public bool AutoShow {
		get { return _autoShow; }
	}

	private EGUIDENAME _curGuideName;

	public EGUIDENAME CurGuideName {
		get { return _curGuideName; }
	}

	public bool GuideShow {
		get {
			if (_uiGuide == null) {
				return false;
			}
			return _uiGuide.GuideShow;
		}
	}

	public bool EffectShow {
		get {
			if (_uiGuide == null) {
				return false;
			}
			return _uiGuide.EffectShow;
		}
	}

	public override void OnSingletonInit() {
		base.OnSingletonInit();
		_guideEnumToStringDic = new Dictionary<EGUIDENAME, string>();
		_guideStateDic = new Dictionary<EGUIDENAME, bool>();
		_tidyGuideName = new List<EGUIDENAME>();
	}

	/// <summary>
	/// 初始化Dictionary数据
	/// </summary>
	public void Init() {
		// Casts each index from 0 to the member count minus one to EGUIDENAME and uses its name as
		// the storage key. A missing key is first written as 0, so a fresh install reads every
		// guide as not done. Dictionary.Add throws on a second call, so Init must run once, after
		// OnSingletonInit has created the collections.
		string[] names = new string[Enum.GetNames(typeof(EGUIDENAME)).Length];
		for (int i = 0; i < names.Length; ++i) {
			EGUIDENAME type = (EGUIDENAME)i;
			names[i] = type.ToString();
			if (names[i].Contains("Tidy")) {
				_tidyGuideName.Add((EGUIDENAME)i);
			}
			_guideEnumToStringDic.Add(type, names[i]);
			if (!PlayerPrefs.HasKey(names[i])) {
				PlayerPrefs.SetInt(names[i], 0);
			}
			bool state = PlayerPrefs.GetInt(names[i]) != 0;
			_guideStateDic.Add(type, state);
		}
		_tidyGuide = false;

		// Each call to Init adds another handler to the update event.
		CoroutineManager.Instance.onUpdate += OnUpdate;
	}

	/// <summary>
	/// 打开UIGuide
	/// </summary>
	public void OpenGuide() {
		UIManager.Instance.OpenUI(EUITYPE.Guide, GuideOpened);
	}

	/// <summary>
	/// If the opened UI is not a UIGuide, the as cast leaves _uiGuide null, and every forwarding
	/// method then does nothing.
	/// </summary>
	private void GuideOpened(UIBase ui) {
		_uiGuide = ui as UIGuide;
	}

	public void ChangeGesturePos(Vector3 pos) {
		if (_uiGuide == null) {
			return;
		}
		_uiGuide.ChangeGusturePos(pos);
	}

	/// <summary>
	/// 显示引导手势
	/// </summary>
	/// <param name="guideName">引导类型</param>
	/// <param name="type">表现DEMO类型</param>
	/// <param name="showTimes">显示次数</param>
	/// <param name="startPos">引导点击位置</param>
	/// <param name="endPos">结束位置</param>
	/// <param name="showType">手势显示方式</param>
	/// <param name="finishCb">显示次数完成后的回调</param>
	public void ShowGuide(EGUIDENAME guideName, EGUIDETYPE type, int showTimes, Vector3 startPos, Vector3 endPos = new Vector3(),
							EGESTURESHOWTYPE showType = EGESTURESHOWTYPE.Normal, Callback finishCb = null) {
		if (_uiGuide == null) {
			return;
		}
		// The name is recorded only when the UI exists, so an ignored call leaves the previous
		// guide as current.
		_curGuideName = guideName;
		_uiGuide.ShowGuide(type, showTimes, startPos, endPos, showType, finishCb);
	}

	public void ShowEffect(EGUIDETYPE type, Vector3 startPos, Vector3 endPos = new Vector3()) {
		if (_uiGuide == null) {
			return;
		}
		_uiGuide.ShowEffect(type, startPos, endPos, 1.0f);
	}

	public void CloseGuide() {
		if (_uiGuide == null) {
			return;
		}
		_uiGuide.CloseGuide();
		// Closing the guide or the effect also ends tidy mode, which makes ShowingTidyGuide false.
		_tidyGuide = false;
	}

	public void CloseEffect() {
		if (_uiGuide == null) {
			return;
		}
		_uiGuide.CloseEffect();
		_tidyGuide = false;
	}

	public void ResumeDragGuide() {
		if (_uiGuide == null) {
			return;
		}
		_uiGuide.ResumeDragGuide();
	}

	public void ResumeClickGuide() {
		if (_uiGuide == null) {
			return;
		}
		_uiGuide.ResumeClickGuide();
	}

	/// <summary>
	/// 获得新手引导是否完成
	/// </summary>
	/// <param name="guideName"></param>
	/// <returns>True 已完成，False 未完成</returns>
	public bool GetGuideState(EGUIDENAME guideName) {
		if (!_guideStateDic.ContainsKey(guideName)) {
			Debug.LogWarning("不存在引导：" + guideName);
			// An unknown name counts as not completed.
			return false;
		}
		return _guideStateDic[guideName];
	}

	/// <summary>
	/// 表示在整理引导中，不能访问UI除了Guide的按钮和盒子
	/// </summary>
	private bool _tidyGuide;
	public void SetTiding() {
		_tidyGuide = true;
	}

	/// <summary>
	/// 设置一个新手引导的状态
	/// </summary>
	/// <param name="guideName"></param>
	/// <param name="guided"></param>
	public void SetGuideState(EGUIDENAME guideName, bool guided = true) {
		if (!_guideStateDic.ContainsKey(guideName)) {
			return;
		}
		_guideStateDic[guideName] = guided;
		// The flag in memory is set before the key check, so a guide with no stored name changes
		// only for this session.
		if (!_guideEnumToStringDic.ContainsKey(guideName) || string.IsNullOrEmpty(_guideEnumToStringDic[guideName])) {
			return;
		}
		PlayerPrefs.SetInt(_guideEnumToStringDic[guideName], guided ? 1 : 0);
	}

	/// <summary>
	/// 表示在整理引导中，直到第一次整理引导完成
	/// </summary>
	/// <returns></returns>
	public bool ShowingTidyGuide() {
		// Example: after SetTiding this is true while Guide_FirstTidyGuide is still false. Once
		// that guide is marked done, this stays false even though the flag is set.
		return _tidyGuide && !GetGuideState(EGUIDENAME.Guide_FirstTidyGuide);
	}

	/// <summary>
	/// Only arms the countdown and shows nothing yet. With a duration of 3 at 60 frames per second,
	/// OnUpdate shows the effect after about 180 frames.
	/// </summary>
	public void SetAutoShowEffect(EGUIDENAME guideName, EGUIDETYPE type, float duration, Vector3 startPos, 
									Vector3 endPos = new Vector3(), float narrowTimes = 1.0f) {
		_curAutoGuideName = guideName;
		_autoShow = true;
		_autoShowing = false;
		_time = 0;
		_curType = type;
		_duration = duration;
		_startPos = startPos;
		_endPos = endPos;
		_narrowTimes = narrowTimes;
	}

	public void BreakAutoShow(bool onlyRestart = true) {
		if (_uiGuide == null) {
			return;
		}
		_autoShowing = false;
		// With onlyRestart true the countdown starts again from zero, and the effect returns after
		// another full duration. False stops auto showing until SetAutoShowEffect is called again.
		// While the UI is not open, nothing is reset.
		_autoShow = onlyRestart;
		_time = 0;
		if (EffectShow) {
			_uiGuide.CloseEffect();
		}
		_tidyGuide = false;
	}

	private void OnUpdate() {
		if (_autoShow) {
			if (!_autoShowing) {
				_time += Time.deltaTime;
				if (_time >= _duration) {
					// Without the UI, _autoShowing stays false, so this check repeats every frame
					// until the UI opens.
					if (_uiGuide == null) {
						return;
					}
					_autoShowing = true;
					_uiGuide.ShowEffect(_curType, _startPos, _endPos, _narrowTimes); 
				}
			}
		}
	}

	public EGUIDENAME ShelvesTypeToTidyGuideName(ESHELVESTYPE type) {
		switch (type) {
		case ESHELVESTYPE.Snack:
			return EGUIDENAME.Guide_ClickSnackTidy;
		case ESHELVESTYPE.Fruit:
			return EGUIDENAME.Guide_ClickFruitTidy;
		case ESHELVESTYPE.Drink:
			return EGUIDENAME.Guide_ClickDrinkTidy;
		case ESHELVESTYPE.BabyUse:
			return EGUIDENAME.Guide_ClickBabyTidy;
		case ESHELVESTYPE.DailyUse:
			return EGUIDENAME.Guide_ClickDailyTidy;
		case ESHELVESTYPE.Toy:
			return EGUIDENAME.Guide_ClickToyTidy;
		case ESHELVESTYPE.Clothes:
			return EGUIDENAME.Guide_ClickClothesTidy;
		// Shoes and hats share the clothes tidy guide.
		case ESHELVESTYPE.Shoeshats:
			return EGUIDENAME.Guide_ClickClothesTidy;
		case ESHELVESTYPE.Seafood:
			return EGUIDENAME.Guide_ClickSeafoodTidy;
		case ESHELVESTYPE.Meat:
			return EGUIDENAME.Guide_ClickMeatTidy;
		case ESHELVESTYPE.FastFood:
			return EGUIDENAME.Guide_ClickFastfoodTidy;
		case ESHELVESTYPE.Ice:
			return EGUIDENAME.Guide_ClickIceTidy;
		case ESHELVESTYPE.Cake:
			return EGUIDENAME.Guide_ClickCakeTidy;
		case ESHELVESTYPE.None:
		// None and unmapped types log a warning and fall back to the snack tidy guide.
		default:
			Debug.LogWarning("该货架类型无对应整理类型，请检查");
			return EGUIDENAME.Guide_ClickSnackTidy;
		}
	}
}
