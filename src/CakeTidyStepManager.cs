/*
 * Drives the cake-tidy step: it loads the cake goods, scene, anchors and click sound, then lets
 * the player build a cake in three stages chosen from a UI list. Loading happens in Prepare, which
 * must finish before BeginStep because BeginStep reads the scene anchors and the camera pose.
 * Picks from the UI go to SelectOnePart, which puts one model on an anchor and replaces it on each
 * new pick. A broadcast handled by CompleteCurrentPart then keeps that model and moves the stage
 * from base to middle to top to finished. Guide prompts are shown or closed as each part is picked
 * and completed, and dragging while pressed spins both anchors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 整理奶油蛋糕游戏逻辑
/// </summary>
public class CakeTidyStepManager : TidyStepManager {
    /// <summary>
    /// Keys loaded from "sound/effect"; BeginMakeCake and SelectOnePart later look up
    /// "common_click" in _audioEffectDic, so that key must stay in this array.
    /// </summary>
    private string[] _audioEffect = new string[] { "common_click" };
    private List<GoodsData> _cakeList;
    /// <summary>
    /// Rotation is allowed only after the first pick in a part and is turned off when the last
    /// stage finishes.
    /// </summary>
    private bool _canDrag = false;
    /// <summary>
    /// Set on click and cleared on touch-up, so rotation only follows a press that began with a
    /// click.
    /// </summary>
    private bool _click = false;
    private bool _curPartDone;
    private Transform _cakeAnchor;
    private Transform _bigCakeAnchor;
    /// <summary>
    /// Model for the part being chosen; null means nothing has been picked yet in the current part.
    /// </summary>
    private GoodsMotion _curSelectGoods = null;
    private string _curSelectGoodsName = string.Empty;
    private Transform _doneEffect;

    public override IEnumerator Prepare(object customPar = null) {
        // The cake list is filtered from the goods data only once and reused while it is
        // non-empty.
        if (_cakeList == null || _cakeList.Count <= 0) {
            _cakeList = new List<GoodsData>();
            for (int i = 0; i < XmlManager.Instance.GoodsData.GoodsDataList.Count; i++) {
                if (XmlManager.Instance.GoodsData.GoodsDataList[i].ShelvesType == (int)ESHELVESTYPE.Cake) {
                    _cakeList.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
            }
        }
        Dictionary<ESHELVESTYPE, List<string>> loadRes = GoodsCache.Instance.MakeResourcePath(_cakeList);
        yield return GoodsCache.Instance.LoadResouces(loadRes);
        yield return LoadShelvesScene("gameobject/cake", new string[] { "Cake" });

        AssetItem effectAsset = new AssetItem("sound/effect", _audioEffect);
        effectAsset.SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter is raised before Load so that the wait loop below sees this pending sound
        // load.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(effectAsset);

        // Polls once per fixed update until every counted load has brought the counter back to
        // zero.
        while (_needLoadResCount != 0) {
            yield return new WaitForFixedUpdate();
        }

        // These casts give null if an anchor is not a Transform; OnPress checks for null, but
        // EndTidy does not check _doneEffect.
        _cakeAnchor = (_shelvesScene.ArchorDic["CakeTidyAnchor"] as Transform);
        _bigCakeAnchor = (_shelvesScene.ArchorDic["BigCakeTidyAnchor"] as Transform);
        _doneEffect = (_shelvesScene.ArchorDic["Recover"] as Transform);

        yield return null;
    }

    public override void BeginStep() {
        base.BeginStep();

        // QuitStep removes this listener again, so BeginStep and QuitStep should be called in
        // pairs.
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.CompleteCakeOrIceCurPart, CompleteCurrentPart);

        _canDrag = false;
        _click = false;
        _curSelectGoods = null;
        _curSelectGoodsName = string.Empty;
        // Copies the position, rotation and field of view from the camera placed at the
        // "TidyCamera" anchor.
        Transform camPos = _shelvesScene.ArchorDic["TidyCamera"] as Transform;
        _gameCamera.transform.position = camPos.position;
        _gameCamera.transform.rotation = camPos.rotation;
        _gameCamera.fieldOfView = camPos.GetComponent<Camera>().fieldOfView;

        BeginTidy();
    }

    protected override void BeginTidy() {
        base.BeginTidy();

        // Lets ShowFinishBtnClickGuide run again for the next pick.
        _curPartDone = false;

        UIManager.Instance.OpenUI(EUITYPE.CakeIceTidy, UIOpened);
        PlaySound("sound/maoxiaoshuai", "tidy_cake");
    }

    public override void QuitStep() {
        base.QuitStep();

        // Frees the goods loaded in Prepare; _cakeList is kept, so a later Prepare skips filtering
        // and reuses it.
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.CompleteCakeOrIceCurPart, CompleteCurrentPart);

        //商品卸载
        GoodsCache.Instance.DisposeResources(_cakeList);
        UIManager.Instance.CloseUI(EUITYPE.CakeIceTidy, null);
    }

    protected override void EndTidy() {
        base.EndTidy();

        // Shows the "Recover" anchor object as the finish effect.
        _doneEffect.gameObject.SetActive(true);

        PlayTidyDoneShopownerAudio();
        PlayTidyDoneEffectAudio();

        // Called by name three seconds later, so GotoInsideStep must keep that exact name.
        Invoke("GotoInsideStep", 3f);
    }

    private void UIOpened(UIBase ui) {
        UICakeIceTidy cakeUI = ui as UICakeIceTidy;
        if (cakeUI != null) {
            // The UI gets a copy, so changes it makes do not touch _cakeList.
            List<GoodsData> typeList = new List<GoodsData>(_cakeList);
            cakeUI.SetType(true, typeList);
            cakeUI.SetOnBtnTypeClickCallback(OnBtnTypeClick);
            cakeUI.SetOnItemClickCallback(SelectOnePart);
        }
    }

    /// <summary>
    /// 种类选择按钮点击
    /// 执行一次后续都是Item点击
    /// </summary>
    private void OnBtnTypeClick(ECAKEORICETYPE type) {
        // Only the three listed types log an analytics event; any other value skips logging but
        // still starts making.
        switch (type) {
            case ECAKEORICETYPE.Type1:
                UmengHandle.Instance.Event(UmengEvent.cake_type_select, "大蛋糕");
                break;
            case ECAKEORICETYPE.Type2:
                UmengHandle.Instance.Event(UmengEvent.cake_type_select, "纸杯蛋糕");
                break;
            case ECAKEORICETYPE.Type3:
                UmengHandle.Instance.Event(UmengEvent.cake_type_select, "甜甜圈");
                break;
        }
        BeginMakeCake();
    }

    /// <summary>
    /// 开始制作,底胚点击生效
    /// </summary>
    private void BeginMakeCake() {
        GameStepBase.PlaySound(_audioEffectDic["common_click"], true);

        // Each new cake begins at the base stage, which CompleteCurrentPart moves forward.
        _stage = EGAMESTEPSTAGE.WaitBaseClick;

        // The guide waits 0.1 seconds before it is placed.
        StartCoroutine(WaitSomeSecond(0.1f, ShowGuide));
    }

    #region 制作蛋糕
    private void ShowGuide() {
        UICakeIceTidy ui = UIManager.Instance.GetLoadedUI(EUITYPE.CakeIceTidy) as UICakeIceTidy;
        if (ui != null) {
            // Until the first-pick guide is marked done, a blocking click guide is shown; after
            // that only an automatic hint is set.
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeFirstUI)) {
                //显示第一次引导
                Vector3 firstUIWorldPos = ui.GetItemPos(true);
                Vector3 screenPos = UIManager.Instance.UICamera().WorldToScreenPoint(firstUIWorldPos);
                GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickCakeFirstUI, EGUIDETYPE.Click, -1, screenPos);
            } else {
                //设置自动引导
                Vector3 firstUIWorldPos = ui.GetItemPos(false);
                Vector3 screenPos = UIManager.Instance.UICamera().WorldToScreenPoint(firstUIWorldPos);
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickCakeFirstUI, EGUIDETYPE.Click, 8, screenPos);
            }
        }
    }


    /// <summary>
    /// 选择某种蛋糕
    /// </summary>
    /// <param name="goodsName"></param>
    private void SelectOnePart(string goodsName) {
        // Picking the model that is already shown does nothing.
        if (_curSelectGoodsName.Equals(goodsName)) {
            //点击的和当前相同
            return;
        }

        _curPartDone = false;

        // The first-pick tutorial is marked done only if a pick happens during the top stage;
        // picks in earlier stages just close the guide.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeFirstUI)) {
            if (GuideManager.Instance.GuideShow) {
                GuideManager.Instance.CloseGuide();
            }
            if (_stage == EGAMESTEPSTAGE.WaitTopClick) {
                //完成一次教学
                GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickCakeFirstUI, true);
            }
        } else {
            GuideManager.Instance.BreakAutoShow();
        }

        // Runs before _curPartDone is set true below, so the finish-button guide appears on the
        // first pick and is skipped on later picks in the same part.
        ShowFinishBtnClickGuide();

        _canDrag = true;

        // Every pick, including one whose model then fails to load, sets this flag and stops the
        // guide helpers until the part is completed.
        _curPartDone = true;

        // A later pick destroys the model it replaces; only the first pick in a part asks the UI
        // to show the complete button.
        if (_curSelectGoods != null) {
            Destroy(_curSelectGoods.gameObject);
        } else {
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowCompleteBtn);
        }

        _curSelectGoodsName = goodsName;
        _curSelectGoods = GoodsCache.Instance.GetGoodsRes(goodsName);
        // If loading fails the name is cleared, so clicking the same item again retries the load.
        if (_curSelectGoods == null) {
            Debug.LogError("得不到商品模型，goodsName=" + goodsName);
            _curSelectGoodsName = string.Empty;
            return;
        }

        _curSelectGoods.BeSingle(null, -1);
        // Names that contain "cake1" go to the big-cake anchor, all others to the normal anchor;
        // worldPositionStays is false, so the model takes the anchor's local pose.
        _curSelectGoods.transform.SetParent(goodsName.Contains("cake1") ? _bigCakeAnchor : _cakeAnchor, false);

        GameStepBase.PlaySound(_audioEffectDic["common_click"], true);
    }

    /// <summary>
    /// 完成当前阶段操作
    /// </summary>
    private void CompleteCurrentPart() {
        UmengHandle.Instance.Event(UmengEvent.cake_select, _curSelectGoodsName);

        // The model is kept on its anchor and only the reference is cleared, so the next pick
        // stacks a new model instead of destroying this one.
        _curSelectGoods = null;
        _curSelectGoodsName = string.Empty;

        _curPartDone = false;

        // Three completions finish the cake: base to middle, middle to top, then top to finished,
        // which also ends the tidy step.
        if (_stage == EGAMESTEPSTAGE.WaitBaseClick) {
            _stage = EGAMESTEPSTAGE.WaitMiddleClick;
        } else if (_stage == EGAMESTEPSTAGE.WaitMiddleClick) {
            _stage = EGAMESTEPSTAGE.WaitTopClick;
        } else if (_stage == EGAMESTEPSTAGE.WaitTopClick) {
            _stage = EGAMESTEPSTAGE.StepFinish;
            _canDrag = false;
            EndTidy();
        }

        //显示下一引导
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowNextGoodsList, _stage);

        // The UI is told the new stage, including the finished stage, before the guides are reset.
        if (GuideManager.Instance.GuideShow) {
            GuideManager.Instance.CloseGuide();
        }

        // The finish-button tutorial is marked done only when the whole cake is finished.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeFinishOnePart) && _stage == EGAMESTEPSTAGE.StepFinish) {
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickCakeFinishOnePart, true);
        }

        if (GuideManager.Instance.AutoShow) {
            GuideManager.Instance.BreakAutoShow();
        }

        StartCoroutine(WaitSomeSecond(0.1f, ShowGuide));
    }
    #endregion

    public override void OnClick(Vector2 clickPos) {
        base.OnClick(clickPos);
        // Rotation starts only after a click, even if a press arrives first.
        _click = true;
    }

    public override void OnPress(Vector2 clickPos) {
        base.OnPress(clickPos);

        // Both anchors turn together about a downward axis; for example a "Mouse X" value of 3
        // gives 2 × 3 = 6 degrees.
        if (_canDrag && _click) {
            if (_cakeAnchor != null) {
                _cakeAnchor.RotateAround(_cakeAnchor.position, -Vector3.up, 2f * Input.GetAxis("Mouse X"));
            }
            if (_bigCakeAnchor != null) {
                _bigCakeAnchor.RotateAround(_bigCakeAnchor.position, -Vector3.up, 2f * Input.GetAxis("Mouse X"));
            }
        }
    }

    public override void OnTouchUp(Vector2 clickPos) {
        base.OnTouchUp(clickPos);
        // Lifting the touch stops rotation until the next click.
        _click = false;
    }

    /// <summary>
    /// Clears the first-pick guide or its automatic hint, but only while no part is picked.
    /// </summary>
    private void StopClickFirstUIAutoShow() {
        if (_curPartDone) {
            return;
        }
        if (GuideManager.Instance.AutoShow && GuideManager.Instance.CurAutoGuideName == EGUIDENAME.Guide_ClickCakeFirstUI) {
            GuideManager.Instance.BreakAutoShow();
        } else if (GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_ClickCakeFirstUI) {
            GuideManager.Instance.CloseGuide();
        }
    }

    /// <summary>
    /// Puts back the first-pick prompt, the blocking guide or the automatic hint, whichever matches
    /// the saved tutorial state.
    /// </summary>
    private void ResumeClickFirstUIAutoShow() {
        if (_curPartDone) {
            return;
        }
        UICakeIceTidy ui = UIManager.Instance.GetLoadedUI(EUITYPE.CakeIceTidy) as UICakeIceTidy;
        if (ui == null) {
            return;
        }
        bool isFirstClickCompleted = GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeFirstUI);

        // Passes true for the item position while the tutorial is not done and false after it, as
        // ShowGuide does.
        Vector3 firstUIWorldPos = ui.GetItemPos(!isFirstClickCompleted);

        Vector3 screenPos = UIManager.Instance.UICamera().WorldToScreenPoint(firstUIWorldPos);

        if (!isFirstClickCompleted) {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickCakeFirstUI, EGUIDETYPE.Click, -1, screenPos);
        } else {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickCakeFirstUI, EGUIDETYPE.Click, 8, screenPos);
        }
    }

    /// <summary>
    /// 显示完成按钮点击引导
    /// </summary>
    private void ShowFinishBtnClickGuide() {
        // The guide is skipped once a part is picked, so it appears only for the first pick of
        // each part.
        if (_curPartDone) {
            return;
        }
        UICakeIceTidy ui = UIManager.Instance.GetLoadedUI(EUITYPE.CakeIceTidy) as UICakeIceTidy;
        if (ui != null) {
            Vector3 finishBtnWorldPos = ui.FinishBtnPos;

            Vector3 screenPos = UIManager.Instance.UICamera().WorldToScreenPoint(finishBtnWorldPos);

            // The finish-button guide is blocking until the whole cake has been finished once;
            // after that only an automatic hint is set.
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCakeFinishOnePart)) {
                GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickCakeFinishOnePart, EGUIDETYPE.Click, -1, screenPos);
            } else {
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickCakeFinishOnePart, EGUIDETYPE.Click, 8, screenPos);
            }
        }
    }
}
