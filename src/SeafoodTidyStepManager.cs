/*
 * Runs the seafood tidying step as a state machine driven by _stage. Prepare builds the shelves
 * and loads the scene, trash, net and sound effects, then polls until every load callback has
 * decremented _needLoadResCount. The player clicks the net, drags it through the water and
 * releases it to lift whatever seafood lies under its catch point. Discard-state seafood jumps
 * into the trash, and normal seafood jumps back into the water. Once every discard is handled, the
 * net and trash are destroyed and the oxygen and temperature controls unlock. The step ends when
 * the oxygen wait has finished and the temperature has been held in range for one second.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityFramework;
using DG.Tweening;

// 整理海鲜步骤管理器
public class SeafoodTidyStepManager : TidyStepManager
{
    private NetMotion _netMotion;
    private Transform _netInitPos;
    private Vector3 _discardPos;
    private Transform _trash;
    private Transform _waterPos;
    private Vector3 _waterSurface;
    /// <summary>
    /// Same object as the base _shelves, typed so seafood-specific calls need no cast.
    /// </summary>
    private SeafoodShelves _seafoodShelves;
    /// <summary>
    /// Seafood lifted by the current net catch; cleared once its discard or return-to-water
    /// animation ends.
    /// </summary>
    private SeafoodGoods _curGoods;
    /// <summary>
    /// This flag and _oxyControlDone are both checked in ShowHeartDone and OxygenControlDone; the
    /// step finishes only when both are true.
    /// </summary>
    private bool _temControlDone;
    private bool _oxyControlDone;
    /// <summary>
    /// Guards KeepTemperature so that repeated press events start only one coroutine at a time.
    /// </summary>
    private bool _keepTem;
    /// <summary>
    /// Seconds the temperature has stayed in range; reset on each temperature-button click and
    /// whenever the value leaves the range.
    /// </summary>
    private float _time;

    private Transform _doneEffect;

    /// <summary>
    /// Makes the out-of-water sound play once per lift; cleared at the start of each catch-up
    /// tween.
    /// </summary>
    private bool _outWaterPlay;

    /// <summary>
    /// Loaded as one asset item in Prepare; the same names are later looked up as keys in
    /// _audioEffectDic.
    /// </summary>
    private string[] _audioEffect = new string[]
    {
        "bad_drop",
        "seafood_bubble",
        "seafood_inwater",
        "seafood_outwater",
        "common_click"
    };

    public override IEnumerator Prepare(object customPar = null)
    {
        // The shelves object is built only on the first Prepare, but the goods lists below are
        // re-randomised on every run.
        if (_shelves == null)
        {
            ShelvesData seafoodShelves = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Seafood);
            _seafoodShelves = new SeafoodShelves(seafoodShelves);
            _shelves = _seafoodShelves;
        }

        _seafoodShelves.SetRandomGoodsList();
        _seafoodShelves.SetTidyGoodsList();
        yield return LoadShelvesScene("gameobject/seafood", "Seafood");
        _seafoodShelves.InitMotion(LoadShelves(ESHELVESTYPE.Seafood));
        _seafoodShelves.NarrowGoodsAnchor();
        yield return SetAllGoodsShow();
        // The trash and net are destroyed once all discards are done; Unity's null check then
        // reports them as null, so a later Prepare loads them again.
        if (_trash == null)
        {
            AssetItem assetItem = new AssetItem("gameobject/trash", "trash");
            assetItem.SetHotUpdate().SetFinishCallBack(LoadTrashDone);
            // Each load adds one to the counter before it starts, and its callback subtracts one,
            // whether it succeeds or fails.
            _needLoadResCount++;
            ResourcesManager.Instance.Load(assetItem);
        }

        if (_netMotion == null)
        {
            AssetItem assetItem = new AssetItem("gameobject/net", "Net");
            assetItem.SetHotUpdate().SetFinishCallBack(LoadNetDone);
            _needLoadResCount++;
            ResourcesManager.Instance.Load(assetItem);
        }

        Transform shopownerTrans = _shelvesScene.ArchorDic["CharacterPos"] as Transform;
        _shopowner = CharacterCache.Instance.GetShopowner(shopownerTrans.transform);

        AssetItem audioItem = new AssetItem("sound/effect", _audioEffect);
        audioItem.SetHotUpdate().SetFinishCallBack(LoadAudioEffectDone);
        _needLoadResCount++;
        ResourcesManager.Instance.Load(audioItem);

        // Polls once per fixed step until the trash, net and audio callbacks have all reported
        // back.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        // Read only after loading because the water-surface height depends on the shelves scene
        // being set up.
        _waterSurface = _seafoodShelves.GetWaterSurface();
        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();
        Transform fishLeftPos = _shelvesScene.ArchorDic["FishLeftPos"] as Transform;
        Transform fishRightPos = _shelvesScene.ArchorDic["FishRightPos"] as Transform;
        Transform fishFrontPos = _shelvesScene.ArchorDic["FishFrontPos"] as Transform;
        Transform fishBackPos = _shelvesScene.ArchorDic["FishBackPos"] as Transform;
        // Seafood may roam between the left and right anchors on z and between the front and back
        // anchors on x.
        _seafoodShelves.SetMoveBoundary(fishLeftPos.position.z, fishRightPos.position.z, fishFrontPos.position.x, fishBackPos.position.x);

        // 摄像机从注视货架调整到本步骤摄像机
        Transform cameraTrans = _shelvesScene.ArchorDic["ShelvesCamera"] as Transform;
        _gameCamera.transform.position = cameraTrans.position;
        _gameCamera.transform.rotation = cameraTrans.rotation;
        _gameCamera.fieldOfView = cameraTrans.GetComponent<Camera>().fieldOfView;

        BeginTidy();
    }

    protected override void BeginTidy()
    {
        base.BeginTidy();
        // Every flag is reset here so that a repeated tidy run does not inherit a finished state
        // from an earlier one.
        _keepTem = false;
        _time = 0;
        _outWaterPlay = false;
        _oxyControlDone = false;
        _temControlDone = false;
        _seafoodShelves.SetSeafoodSpeed(1);
        _seafoodShelves.SeafoodBeginMove();
        //渔网连接鱼
        _stage = EGAMESTEPSTAGE.WaitNetClick;
        _shopowner.PlayTalk(ETALKINDEX.One);

        PlaySound("sound/welteto", "tidy_seafood_d", false);

        Vector3 worldPos = _netMotion.CenterPos;
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(worldPos);
        // The first time, the full click guide on the net is shown; once it has been completed,
        // only an auto-shown hint is scheduled.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSeafoodNetDiscard))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSeafoodNetDiscard, EGUIDETYPE.Click, -1, screenPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSeafoodNetDiscard, EGUIDETYPE.Click, 8, screenPos);
        }

        UIManager.Instance.OpenUI(EUITYPE.BtnReturn, OnUIBtnReturnOpen);
    }

    protected override void EndTidy()
    {
        base.EndTidy();
        UIManager.Instance.CloseUI(EUITYPE.BtnReturn);
        // Invoke looks up GotoInsideStep by name, so renaming that method would break the delayed
        // call without a compile error.
        Invoke("GotoInsideStep", 1f);
    }

    protected override void DoDiscard(Goods goods)
    {
        base.DoDiscard(goods);
        _curGoods.DoDiscardAnim();
        // 创建一个过度的海鲜对象
        Material noOxygenGoodsMat = new Material(Shader.Find("Unlit/GoodsGrayMask"));
        Color color = new Color(.5f, .5f, .5f, 1f);
        noOxygenGoodsMat.SetColor("_Color", color);
        GoodsMotion discardGoods = SpwanDiscardGoods(_curGoods, noOxygenGoodsMat);
        // The copy starts at the net's catch point, turned 90° about y and shrunk to three
        // quarters of its size.
        discardGoods.transform.position = _netMotion.CatchPos;
        discardGoods.transform.eulerAngles -= new Vector3(0f, 90f, 0f);
        discardGoods.transform.localScale *= 0.75f;

        DiscardGoodsJumpAnim(discardGoods.transform, _discardPos, 1.8f, 1, DiscardAnimOver);
    }

    private void DiscardAnimOver()
    {
        // Set before the check so that a normal return sends the player back to clicking the net.
        _stage = EGAMESTEPSTAGE.WaitNetClick;
        if (_shelves.CheckDiscardGoodsDone())
        {
            // When no discard goods remain, the net and trash are no longer needed, and input
            // moves on to the oxygen and temperature buttons.
            Destroy(_netMotion.gameObject);
            Destroy(_trash.gameObject);
            _stage = EGAMESTEPSTAGE.WaitTemOrOxyBtnClick;
            _seafoodShelves.SetOxyBtnBreath(true);
            // Only the oxygen button is offered at first; OxygenControlDone switches on the
            // temperature button.
            _seafoodShelves.SetTemBtn(false);
            PlaySound("sound/welteto", "tidy_seafood_o", true);
            Vector3 worldPos = _seafoodShelves.GetOxyBtnPos();
            Vector3 screenPos = _gameCamera.WorldToScreenPoint(worldPos);
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSeafoodOxyBtn))
            {
                GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSeafoodOxyBtn, EGUIDETYPE.Click, -1, screenPos);
            }
            else
            {
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSeafoodOxyBtn, EGUIDETYPE.Click, 8, screenPos);
            }
        }
        else
        {
            // More discards remain, so the net becomes clickable again and the catch hint is
            // rescheduled.
            _netMotion.SetCollider(true);
            ShowClickNetEffect();
        }

        PlaySound(_audioEffectDic["bad_drop"], true);
        _curGoods = null;
    }

    public override void OnClick(Vector2 clickPos)
    {
        // Ignores all clicks while the step is not accepting input, before the base class sees
        // them.
        if (!_handleable)
            return;
        base.OnClick(clickPos);
        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitNetClick:
                if (_netMotion != null && _netMotion.OnClick(clickPos))
                {
                    // The net collider stays off during dragging and animation, so it cannot be
                    // clicked again until a catch resolves.
                    _netMotion.SetCollider(false);
                    _stage = EGAMESTEPSTAGE.IsDragControl;
                    PlaySound(_audioEffectDic["seafood_inwater"], true);

                    if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSeafoodNetDiscard))
                    {
                        GuideManager.Instance.CloseGuide();
                        GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSeafoodNetDiscard, true);
                    }
                    else
                    {
                        GuideManager.Instance.BreakAutoShow(false);
                    }
                }

                break;
            case EGAMESTEPSTAGE.WaitTemOrOxyBtnClick:
                if (_seafoodShelves.OnClick(clickPos))
                {
                    switch (_seafoodShelves.ControlType)
                    {
                        case ESEAFOODCONTROLTYPE.Tem:
                            // Restarts the hold timer for a fresh attempt; the return leaves
                            // OnClick immediately.
                            _time = 0;
                            _stage = EGAMESTEPSTAGE.IsDragControl;
                            CloseTemBtnDragGuide();
                            return;
                        case ESEAFOODCONTROLTYPE.Oxy:
                            // IsDoAnim blocks further clicks for the three seconds before
                            // OxygenControlDone runs through Invoke.
                            _stage = EGAMESTEPSTAGE.IsDoAnim;
                            PlaySound(_audioEffectDic["common_click"], true);
                            PlaySound(_audioEffectDic["seafood_bubble"], true);
                            Invoke("OxygenControlDone", 3f);
                            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSeafoodOxyBtn))
                            {
                                GuideManager.Instance.CloseGuide();
                                GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSeafoodOxyBtn, true);
                            }
                            else
                            {
                                GuideManager.Instance.BreakAutoShow(false);
                            }
                            break;
                    }
                }

                break;
            case EGAMESTEPSTAGE.IsDragControl:
                // 非拖拽，是点击，检查是否按钮不亮
                if (_seafoodShelves.ControlType == ESEAFOODCONTROLTYPE.Tem)
                {
                    _seafoodShelves.SetTemBtnBreath(false);
                    CloseTemBtnDragGuide();
                }

                break;
        }
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);
        switch (_stage)
        {
            case EGAMESTEPSTAGE.IsDragControl:
                // 海鲜在水中拖动
                if (_netMotion != null)
                {
                    _netMotion.OnPress(clickPos);
                }
                else
                {
                    // 拖动温度计按钮
                    if (_seafoodShelves.ControlType == ESEAFOODCONTROLTYPE.Tem)
                    {
                        _seafoodShelves.OnPress(clickPos);
                        // Starts the one-second hold only when the value first enters the normal
                        // range; _keepTem stops a second coroutine from starting.
                        if (!_keepTem && _seafoodShelves.InNormalTem)
                        {
                            _keepTem = true;
                            StartCoroutine(KeepTemperature());
                        }
                    }
                }

                break;
        }
    }

    public override void OnTouchUp(Vector2 clickPos)
    {
        base.OnTouchUp(clickPos);
        switch (_stage)
        {
            case EGAMESTEPSTAGE.IsDragControl:
                if (_netMotion != null)
                {
                    // Releasing the net ends the drag and starts the lift; the stage changes
                    // inside DoCatchUpAnim.
                    NetCatchUp();
                }
                else
                {
                    // Releasing outside the normal range brings back the button pulse and guide;
                    // the stage stays IsDragControl, so the next press can carry on dragging.
                    if (!_seafoodShelves.InNormalTem)
                    {
                        _seafoodShelves.SetTemBtnBreath(true);
                        ShowTemBtnDragGuide();
                    }

                    PlaySound(_audioEffectDic["common_click"], true);
                }

                break;
        }
    }

    // 保持1秒钟的恒温
    private IEnumerator KeepTemperature()
    {
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();
        bool stop = false;
        // Adds the frame time at each fixed step; with a 0.02 s fixed step, _time passes 1 after
        // about 51 steps.
        while (_time <= 1f)
        {
            if (!_seafoodShelves.InNormalTem)
            {
                // Leaving the range resets the timer and flag, so a later press inside the range
                // can start a new one-second hold.
                _keepTem = false;
                _time = 0f;
                stop = true;
                break;
            }

            _time += Time.deltaTime;
            yield return wffu;
        }

        // Completes the temperature step only when the loop ended by running out its time, not by
        // breaking out.
        if (!stop)
            TemperatureControlDone();
    }

    // 温度控制完成
    private void TemperatureControlDone()
    {
        _temControlDone = true;
        _seafoodShelves.SetTemBtn(false);
        _seafoodShelves.ShowHeart(ShowHeartDone);
        // Blocks input while the heart animation plays; ShowHeartDone picks the next stage.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSeafoodTemBtn))
        {
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragSeafoodTemBtn, true);
        }
    }

    // 放爱心完成
    private void ShowHeartDone()
    {
        if (_temControlDone && _oxyControlDone)
        {
            _doneEffect.gameObject.SetActive(true);
            ShopownerPlayEndingAnim();
            PlayTidyDoneShopownerAudio();
            PlayTidyDoneEffectAudio();
        }
        else
        {
            // Not finished yet, so control type is cleared and the oxygen button is offered again.
            _stage = EGAMESTEPSTAGE.WaitTemOrOxyBtnClick;
            _seafoodShelves.ControlType = ESEAFOODCONTROLTYPE.None;
            _seafoodShelves.SetOxyBtn(true);
            _seafoodShelves.SetOxyBtnBreath(true);
        }
    }

    // 氧气控制完成
    private void OxygenControlDone()
    {
        _oxyControlDone = true;
        // Puts seafood back to speed 1 and moving, and turns the bubbles off once the three-second
        // oxygen wait ends.
        _seafoodShelves.SetSeafoodSpeed(1);
        _seafoodShelves.SeafoodBeginMove();
        _seafoodShelves.SetBubble(false);
        if (_temControlDone && _oxyControlDone)
        {
            _doneEffect.gameObject.SetActive(true);
            ShopownerPlayEndingAnim();
        }
        else
        {
            _stage = EGAMESTEPSTAGE.WaitTemOrOxyBtnClick;
            _seafoodShelves.ControlType = ESEAFOODCONTROLTYPE.None;
            // The temperature button is switched on here for the first time after the oxygen step,
            // with its pulse and drag guide.
            _seafoodShelves.SetTemBtn(true);
            _seafoodShelves.SetTemBtnBreath(true);
            PlaySound("sound/welteto", "tidy_seafood_t", false);
            ShowTemBtnDragGuide();
        }
    }

    // 显示温度计指引
    private void ShowTemBtnDragGuide()
    {
        Vector3 worldPos1 = _seafoodShelves.GetTemBtnPos();
        Vector3 worldPos2 = _seafoodShelves.GetTemCenterPos();
        Vector3 screenPos1 = _gameCamera.WorldToScreenPoint(worldPos1);
        Vector3 screenPos2 = _gameCamera.WorldToScreenPoint(worldPos2);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSeafoodTemBtn))
        {
            // Full drag guide from the button to the centre of the thermometer until it has been
            // completed once.
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragSeafoodTemBtn, EGUIDETYPE.Drag, -1, screenPos1, screenPos2);
        }
        else
        {
            // The repeat hint moves both screen points 20 pixels down in screen space.
            screenPos1 = screenPos1 - new Vector3(0, 20, 0);
            screenPos2 = screenPos2 - new Vector3(0, 20, 0);
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragSeafoodTemBtn, EGUIDETYPE.Drag, 8, screenPos1, screenPos2, 0.667f);
        }
    }

    // 取消温度计指引
    private void CloseTemBtnDragGuide()
    {
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSeafoodTemBtn))
        {
            GuideManager.Instance.CloseGuide();
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
    }

    // 渔网捞起海鲜
    private void NetCatchUp()
    {
        // The seafood must be picked before the animation starts, because DoCatchUpAnim attaches
        // the picked seafood to the net.
        CheckTouchSeafood();
        DoCatchUpAnim();
    }

    // 检测捞起的对象
    private void CheckTouchSeafood()
    {
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(_netMotion.CatchPos);
        // Finds the seafood under the net's catch point on screen; the result is null when the net
        // is empty.
        _curGoods = _seafoodShelves.GetTouchSeafood(screenPos);
    }

    // 捞起动画
    private void DoCatchUpAnim()
    {
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        if (_curGoods != null)
        {
            _curGoods.MoveWithNet(_netMotion);
        }

        _outWaterPlay = false;
        // Shrinks or grows the net back to unit scale over 0.9 s while moving it to its start
        // anchor over 1 s.
        _netMotion.transform.DOScale(Vector3.one, 0.9f).SetEase(Ease.Linear);
        _netMotion.transform.DOMove(_netInitPos.position, 1f).SetEase(Ease.Linear).OnComplete(CatchUpAnimOver).OnUpdate(NetCatchUpUpdate);
    }

    private void NetCatchUpUpdate()
    {
        // Fires when the net is within 0.1 of the water height; for a surface at y = 2.0, a net at
        // y = 1.95 triggers it once.
        if (!_outWaterPlay && Math.Abs(_netMotion.transform.position.y - _waterSurface.y) < .1f)
        {
            PlaySound(_audioEffectDic["seafood_outwater"], true);
            _outWaterPlay = true;
        }
    }

    private void CatchUpAnimOver()
    {
        // An empty catch just makes the net clickable again.
        if (_curGoods == null)
        {
            _netMotion.SetCollider(true);
            _stage = EGAMESTEPSTAGE.WaitNetClick;
            ShowClickNetEffect();
            return;
        }

        if (_curGoods.GoodsState == EGOODSSTATE.Discard)
        {
            DoDiscard(_curGoods);
        }
        else if (_curGoods.GoodsState == EGOODSSTATE.Normal)
        {
            // A normal seafood was the wrong pick, so it jumps back into the water while the error
            // audio plays and the shopowner shakes his head.
            _curGoods.JumpToWater(_waterPos.position, JumpAnimOver);
            PlaySelectErrorAudio();
            _shopowner.PlayShakeHead();
        }
    }

    private void JumpAnimOver()
    {
        _stage = EGAMESTEPSTAGE.WaitNetClick;
        _netMotion.SetCollider(true);
        // Detaches the seafood from the net, where MoveWithNet put it, and lets it swim again.
        _curGoods.ResetParent();
        _curGoods.BeginMove();
        _curGoods = null;
        ShowClickNetEffect();
    }

    // 显示捞一次教学指引
    private void ShowClickNetEffect()
    {
        Vector3 worldPos = _netMotion.CenterPos;
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(worldPos);
        // Schedules an auto-shown click hint on the net's centre for the next catch.
        GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSeafoodNetBuy, EGUIDETYPE.Click, 8, screenPos);
    }

    private void LoadTrashDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            GameObject trash = loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject;
            _trash = GameObject.Instantiate(trash).transform;
            Transform trashPos = _shelvesScene.ArchorDic["TrashPos"] as Transform;
            _trash.SetParent(trashPos);
            _trash.ResetLocal();
            // The first child of the trash marks where discarded seafood lands.
            _discardPos = _trash.GetChild(0).position;
            _needLoadResCount--;
            // The source asset is unloaded only after its instance has been created.
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载垃圾桶失败");
            _needLoadResCount--;
        }
    }

    private void LoadNetDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            GameObject net = loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject;
            _netMotion = GameObject.Instantiate(net).GetComponent<NetMotion>();
            // NetPos is both the parent and the spot the net returns to after each lift.
            _netInitPos = _shelvesScene.ArchorDic["NetPos"] as Transform;
            _netMotion.transform.SetParent(_netInitPos);
            _netMotion.transform.ResetLocal();

            _waterPos = _shelvesScene.ArchorDic["WaterPos"] as Transform;
            // The net's InitY is set to the water anchor's height.
            _netMotion.InitY = _waterPos.position.y;
            Transform leftPos = _shelvesScene.ArchorDic["NetLeftPos"] as Transform;
            Transform rightPos = _shelvesScene.ArchorDic["NetRightPos"] as Transform;
            Transform frontPos = _shelvesScene.ArchorDic["NetFrontPos"] as Transform;
            Transform backPos = _shelvesScene.ArchorDic["NetBackPos"] as Transform;
            // The net stays between the left and right anchors on z and between the front and back
            // anchors on x.
            _netMotion.SetBoundary(leftPos.position.z, rightPos.position.z, frontPos.position.x, backPos.position.x);
            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载渔网失败");
            // The counter still goes down on failure so that Prepare's wait loop ends.
            _needLoadResCount--;
        }
    }
}
