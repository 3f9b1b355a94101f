/*
 * Runs the toy-shelf tidy step: first the player wipes stains with a rag, then clicks goods into
 * place. Prepare builds the shelf data once, then loads the scene, shelves, rag and click sound,
 * and waits until every load callback has reported. Input is routed by _stage. In WaitRagClick a
 * click grabs the rag, and in IsDragControl presses drag it and clean. On release the step returns
 * to WaitRagClick or, once every stain is clean, plays the clear effect and moves to
 * WaitCellClick. Guides show each action the first time, and an idle timer plays a tip animation
 * after 8 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class ToyTidyStepManager : TidyStepManager
{
    private ToyShelves _toyShelves;

    private ToyBlotContainer _blot;

    private Transform _ragPos;

    private RagMotion _ragMotion;

    private Transform _clearEffect;

    private Transform _doneEffect;

    /// <summary>
    /// _isClickGuideNeedShow makes Update keep moving the click guide. _isClickGuideOpen says
    /// whether the guide is already on screen, so later calls only move the gesture.
    /// </summary>
    private bool _isClickGuideNeedShow = false;
    private bool _isClickGuideOpen = false;

    /// <summary>
    /// Idle timer advanced by Update. DoArrangement and SelectGoodsError stop it and reset it.
    /// </summary>
    private bool _isTimerStart;
    private float _timer;

    /// <summary>
    /// Sound names loaded here and later looked up in _audioEffectDic.
    /// </summary>
    private string[] _audioEffect = new string[]
    {
        "common_click"
    };

    public override IEnumerator Prepare(object customPar = null)
    {
        //货架数据
        if (_shelves == null)
        {
            // Shelf data is created only on the first run. Later runs reuse it and only call
            // SetRandomGoodsList and SetTidyGoodsList again.
            ShelvesData data = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Toy);
            _toyShelves = new ToyShelves(data);
            _shelves = _toyShelves;
        }
        _shelves.SetRandomGoodsList(null);

        //须摆放物品
        _shelves.SetTidyGoodsList();

        //加载场景资源
        yield return LoadShelvesScene(GameUtility.GetSpecialGoodsPath("TidyShelvesToy"), "Toy");

        //加载货架(包括运送台)
        _toyShelves.InitMotion(LoadShelves(ESHELVESTYPE.Toy));

        //点击回调赋值
        _shelves.SetCellClickCallback(OnCellClick);

        //物品显示
        yield return SetAllGoodsShow();

        //Rag&Blot相关
        _ragPos = _shelvesScene.ArchorDic["RagPos"] as Transform;

        // Each pending load raises _needLoadResCount and its callback lowers it again. The rag is
        // loaded only if it is not already present.
        if (_ragMotion == null)
        {
            AssetItem ragAss = new AssetItem(GameUtility.GetSpecialGoodsPath("TidyRag"), "Rag").
                SetHotUpdate(true).
                SetFinishCallBack(LoadRagDone);
            _needLoadResCount++;
            ResourcesManager.Instance.Load(ragAss);
        }

        Transform blot = _shelvesScene.ArchorDic["Blot"] as Transform;
        _blot = blot.GetComponent<ToyBlotContainer>();

        //特效相关
        _clearEffect = _shelvesScene.ArchorDic["Clear"] as Transform;

        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        //音频相关
        AssetItem assetItem = new AssetItem("sound/effect", _audioEffect).
                              SetHotUpdate(true).
                              SetFinishCallBack(LoadAudioEffectDone);
        _needLoadResCount++;
        ResourcesManager.Instance.Load(assetItem);


        // Polls once per fixed update until every pending load has reported back, whether it
        // succeeded or failed.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    private void LoadRagDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _ragMotion = Instantiate(loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject).GetComponent<RagMotion>();
            _ragMotion.transform.SetParent(_ragPos,false);
            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载抹布失败");
            // The count must drop on failure too, or the wait loop in Prepare would never end.
            _needLoadResCount--;
        }
    }

    public override void BeginStep()
    {
        base.BeginStep();
        //Camera位置
        var camTransform = _shelvesScene.ArchorDic["TidyCamera"] as Transform;
        _gameCamera.transform.position = camTransform.position;
        _gameCamera.transform.rotation = camTransform.rotation;
        // Copies position, rotation and field of view from the TidyCamera anchor, which must carry
        // a Camera component.
        _gameCamera.fieldOfView = camTransform.GetComponent<Camera>().fieldOfView;

        //开始整理
        BeginTidy();
    }

    protected override void BeginTidy()
    {
        base.BeginTidy();
        _toyShelves.SetCellCollider(true);
        _toyShelves.PutGoodsToTurntable();
        _toyShelves.StartTurntable();
        _blot.gameObject.SetActive(true);
        _ragMotion.SetBreath(true);

        // Tidying starts with the rag, which pulses and is pointed at by the drag guide until it
        // is grabbed.
        _stage = EGAMESTEPSTAGE.WaitRagClick;
        OpenDragGuide(false);
        UIManager.Instance.OpenUI(EUITYPE.BtnReturn, OnUIBtnReturnOpen);
    }

    public override void OnClick(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }
        base.OnClick(clickPos);        
        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitCellClick:
                _shelves.OnClick(clickPos);
                break;
            case EGAMESTEPSTAGE.WaitRagClick:
                // Grabbing the rag stops its pulse, switches input to dragging, and closes or
                // pauses the drag guide.
                if (_ragMotion != null && _ragMotion.OnClick(clickPos))
                {
                    PlaySound(_audioEffectDic["common_click"]);
                    _ragMotion.SetBreath(false);
                    _stage = EGAMESTEPSTAGE.IsDragControl;
                    CloseDragGuide();

                    UmengHandle.Instance.Event(UmengEvent.toy_drag_rag);
                }
                break;
        }
    }


    /// <summary>
    /// 拖拽
    /// </summary>
    /// <param name="clickPos"></param>
    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);
        // The rag moves first, so DoClean tests its new position.
        if (_stage == EGAMESTEPSTAGE.IsDragControl)
        {
            //抹布移动
            _ragMotion.OnPress(clickPos);
            //污渍清理
            _blot.DoClean(_ragMotion.transform.position);
        }
    }


    public override void OnTouchUp(Vector2 clickPos)
    {
        base.OnTouchUp(clickPos);
        if (_stage == EGAMESTEPSTAGE.IsDragControl)
        {
            //抹布归位
            _ragMotion.transform.ResetLocal();
            // Releasing returns the rag to its anchor and leaves any stain frozen mid-fade. The
            // clean check below then picks the next stage.
            _blot.StopClean();
            //污渍已全部清理
            if (_blot.IsAllClean())
            {
                _blot.gameObject.SetActive(false);
                _ragMotion.gameObject.SetActive(false);
                _clearEffect.gameObject.SetActive(true);
                // IsDoAnim blocks clicks for 1.5 seconds while the clear effect shows. After that
                // cell clicks open, with the click guide on first play or the idle timer once that
                // guide has been seen.
                _stage = EGAMESTEPSTAGE.IsDoAnim;
                StartCoroutine(WaitSomeSecond(1.5f, () =>
                {
                    _clearEffect.gameObject.SetActive(false);
                    _stage = EGAMESTEPSTAGE.WaitCellClick;
                    //判断是否需要弹出点击引导
                    if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickToyGoods))
                    {
                        _isTimerStart = true;
                    }
                    else
                    {
                        OpenClickGuide();
                    }
                }));
            }
            else
            {
                _ragMotion.SetBreath(true);
                _stage = EGAMESTEPSTAGE.WaitRagClick;
                // Not clean yet: the rag pulses again and the drag guide auto-shows toward the
                // first remaining stain.
                OpenDragGuide(true);
            }            
        }
    }

    /// <summary>
    /// A correct pick clears the click guide and the idle timer and animates the goods into place.
    /// It then either ends the step or restarts the timer.
    /// </summary>
    protected override void DoArrangement(Goods goods)
    {
        CloseClickGuide();
        _isTimerStart = false;
        _timer = 0;
        _toyShelves.StopTidyTipAnima();

        base.DoArrangement(goods);

        goods.DoArrangementAnim();
        //播放整理的声音
        PlaySound(_audioEffectDic["common_click"]);
        //检查整理是否完成
        if (_shelves.CheckArrangementGoodsDone())
        {
            _doneEffect.gameObject.SetActive(true);
            EndTidy();
        }
        else
        {
            _isTimerStart = true;
        }        
    }

    protected override void SelectGoodsError(Goods goods)
    {
        _isTimerStart = false;
        _timer = 0;
        _toyShelves.StopTidyTipAnima();

        base.SelectGoodsError(goods);
        
        //播放选择错误动画
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        // Clicks stay blocked for the length of the error animation the goods reports, then cell
        // clicks and the idle timer resume.
        float time = goods.DoSelectErrorAnim();
        PlaySelectErrorAudio();
        StartCoroutine(WaitSomeSecond(time, () =>
        {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
            _isTimerStart = true;
        }));
    }

    protected override void EndTidy()
    {
        base.EndTidy();
        UIManager.Instance.CloseUI(EUITYPE.BtnReturn);

        // Invoke finds the method by its name three seconds later, so renaming GotoInsideStep
        // breaks the call without a compile error.
        Invoke("GotoInsideStep", 3.0f);
    }

    public override void QuitStep()
    {
        // Stops the drag guide in whichever form it took, and closes the click guide if it is
        // still active.
        if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragToyRag))
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
        else
        {
            GuideManager.Instance.CloseGuide();
        }
        if (_isClickGuideNeedShow)
        {
            GuideManager.Instance.CloseGuide();
            _isClickGuideOpen = false;
            _isClickGuideNeedShow = false;
        }
        base.QuitStep();
    }

    /// <summary>
    /// Both guide points are screen positions, from the rag anchor to the first uncleaned stain.
    /// Auto mode, or a guide already seen, uses the 8-second auto effect; the first time, ShowGuide
    /// is called with -1.
    /// </summary>
    private void OpenDragGuide(bool isAuto)
    {
        Vector3 ragPos = _ragPos.position;
        Vector3 blotPos = _blot.GetUncleanedPos();

        Vector3 anchorPos = _gameCamera.WorldToScreenPoint(ragPos);
        Vector3 targetPos = _gameCamera.WorldToScreenPoint(blotPos);

        if (isAuto)
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragToyRag, EGUIDETYPE.Drag, 8.0f, anchorPos, targetPos);
            return;
        }

        if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragToyRag))
        {            
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragToyRag, EGUIDETYPE.Drag, 8.0f, anchorPos, targetPos);
        }
        else
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragToyRag, EGUIDETYPE.Drag, -1, anchorPos, targetPos);
        }
    }

    private void CloseDragGuide()
    {
        // After the first grab the guide state is set, so later drag guides use the auto effect.
        if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragToyRag))
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
        else
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragToyRag, true);
        }
    }

    private void Update()
    {
        if (_isClickGuideNeedShow) ShowClickGuide();
        if (_isTimerStart)
        {
            _timer += Time.deltaTime;
            // After more than 8 seconds without a pick, the tip animation plays once and the timer
            // stops until something restarts it.
            if(_timer > 8)
            {
                _isTimerStart = false;
                _timer = 0;
                _toyShelves.PlayTidyTipAnima();
            }
        }
    }

    private void OpenClickGuide()
    {
        ShowClickGuide();
        // Setting this makes Update call ShowClickGuide every frame, which keeps the gesture on
        // the target cell's current screen position.
        _isClickGuideNeedShow = true;
    }

    private void ShowClickGuide()
    {
        var cellPos = _toyShelves.GetShowGuideCell(EGOODSSTATE.Arrangement);
        // A zero position is treated as no remaining cell, so the guide is closed.
        if (cellPos == Vector3.zero)
        {
            GuideManager.Instance.CloseGuide();
            _isClickGuideOpen = false;
            return;
        }

        var screenPos = _gameCamera.WorldToScreenPoint(cellPos);
        if (_isClickGuideOpen)
        {
            GuideManager.Instance.ChangeGesturePos(screenPos);
        }
        else
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickToyGoods, EGUIDETYPE.Click, -1, screenPos);
            _isClickGuideOpen = true;
        }
    }

    private void CloseClickGuide()
    {
        if (!_isClickGuideNeedShow)
            return;

        _isClickGuideNeedShow = false;
        GuideManager.Instance.CloseGuide();
        // Marking the guide as seen makes later clean-ups start the idle timer instead of showing
        // this guide.
        GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickToyGoods, true);
        _isClickGuideOpen = false;
    }
}
