/*
 * Runs the ice-tidy step. Prepare builds the list of goods on the Ice shelf type once, loads their
 * resources, the shelves scene and the click sound, and then reads the anchors. BeginStep
 * subscribes to part-completion broadcasts, moves the camera to the scene's TidyCamera and opens
 * the UI. Picking a type creates a hidden cup. Each item click swaps in a new part. Each
 * completion moves the stage from WaitBaseClick to WaitMiddleClick, WaitTopClick and then
 * StepFinish, and EndTidy shows the effect and moves on three seconds later. Dragging rotates both
 * anchors, and QuitStep undoes the subscription, resources and UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityFramework;

public class IceTidyStepManager : TidyStepManager
{
    string[] _audioEffect = new string[]{"common_click"};

    Transform _doneEffect;

    Transform _anchor;

    Transform _bigAnchor;

    List<GoodsData> _goodsList;

    /// <summary>
    /// Holds the model currently shown. After a type click it briefly holds the cup, which is then
    /// handed to _curCup.
    /// </summary>
    GoodsMotion _curSelectGoods;
    string _curSelectGoodsName;

    /// <summary>
    /// Rotation needs both flags: _canDrag is set once a part is chosen, and _click is set by
    /// OnClick and cleared by OnTouchUp.
    /// </summary>
    bool _canDrag = false;

    bool _click = false;

    /// <summary>
    /// ShowFinishBtnClickGuide returns early when this is true. SelectOnePart sets it false before
    /// calling that method, so the finish-button guide is always attempted there.
    /// </summary>
    bool _curPartDone = false;

    GameObject _curCup;

    public override IEnumerator Prepare(object customPar = null)
    {
        // The filtered list is kept between runs and rebuilt only when it is null or empty.
        if (null == _goodsList || _goodsList.Count <= 0)
        {
            _goodsList = new List<GoodsData>();
            for (int i = 0; i < XmlManager.Instance.GoodsData.GoodsDataList.Count; i++)
            {
                if (XmlManager.Instance.GoodsData.GoodsDataList[i].ShelvesType == (int)ESHELVESTYPE.Ice)
                {
                    _goodsList.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
            }
        }

        var originPath = GoodsCache.Instance.MakeResourcePath(_goodsList);
        yield return GoodsCache.Instance.LoadResouces(originPath, true, false);

        yield return LoadShelvesScene("gameobject/ice", new string[] { "Ice" });



        {
            var assetItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone, null, null);
            _needLoadResCount++;
            ResourcesManager.Instance.Load(assetItem);
        }

        // Waits on fixed updates until every pending load counted in _needLoadResCount, including
        // the audio load just added, has brought the count back to zero.
        while (_needLoadResCount != 0)
            yield return new WaitForFixedUpdate();

        _anchor = _shelvesScene.ArchorDic["TidyAnchor"] as Transform;

        _bigAnchor = _shelvesScene.ArchorDic["BigTidyAnchor"] as Transform;

        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        yield return null;

    }

    public override void BeginStep()
    {
        base.BeginStep();

        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.CompleteCakeOrIceCurPart, CompleteCurrentPart);

        _canDrag = false;

        _click = false;

        _curSelectGoods = null;
        _curSelectGoodsName = string.Empty;

        // Copies position, rotation and field of view from the scene's TidyCamera anchor onto the
        // game camera.
        var tidyCamera = _shelvesScene.ArchorDic["TidyCamera"] as Transform;
        _gameCamera.transform.position = tidyCamera.position;
        _gameCamera.transform.rotation = tidyCamera.rotation;
        _gameCamera.fieldOfView = tidyCamera.GetComponent<Camera>().fieldOfView;

        BeginTidy();
    }

    protected override void BeginTidy()
    {
        base.BeginTidy();

        _curPartDone = false;

        UIManager.Instance.OpenUI(EUITYPE.CakeIceTidy, UIOpened);

        PlaySound("sound/maoxiaoshuai", "tidy_ice", false, null);

    }

    protected override void EndTidy()
    {
        base.EndTidy();

        _doneEffect.gameObject.SetActive(true);

        PlayTidyDoneShopownerAudio();

        PlayTidyDoneEffectAudio();

        // Invoke finds GotoInsideStep by its name string, so renaming that method breaks this call
        // without any compile error.
        Invoke("GotoInsideStep", 3f);
    }

    public override void QuitStep()
    {
        base.QuitStep();
  
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.CompleteCakeOrIceCurPart, CompleteCurrentPart);

        GoodsCache.Instance.DisposeResources(_goodsList);

        UIManager.Instance.CloseUI(EUITYPE.CakeIceTidy, null);
    }

    void UIOpened(UIBase ui)
    {
        UICakeIceTidy uiIce = ui as UICakeIceTidy;
        if (null != uiIce)
        {
            // The UI receives a separate list object, not _goodsList itself.
            var tmpList = new List<GoodsData>(_goodsList);
            uiIce.SetType(false, tmpList);
            uiIce.SetOnBtnTypeClickCallback(OnBtnTypeClick);
            uiIce.SetOnItemClickCallback(SelectOnePart);
        }
    }

    /// <summary>
    /// 点击开始装饰蛋糕
    /// </summary>
    /// <param name="type"></param>
    void OnBtnTypeClick(ECAKEORICETYPE type)
    {
        switch (type)
        {
            case ECAKEORICETYPE.Type1:
                // Int Range(1, 3) yields 1 or 2, giving "ice1_cup1" or "ice1_cup2".
                var theRandomNum = UnityEngine.Random.Range(1, 3);
                var goodsName = "ice1_cup" + theRandomNum;
                CreatOnePart(goodsName);
                UmengHandle.Instance.Event(UmengEvent.ice_type_select, "冰激凌");
                break;
            case ECAKEORICETYPE.Type2:
                CreatOnePart("ice2_cup");
                UmengHandle.Instance.Event(UmengEvent.ice_type_select, "刨冰");
                break;
            case ECAKEORICETYPE.Type3:
                CreatOnePart("ice3_cup");
                UmengHandle.Instance.Event(UmengEvent.ice_type_select, "冰沙");
                break;
        }

        // The cup is kept in _curCup and hidden until SelectOnePart shows it again.
        _curCup = _curSelectGoods.gameObject;
        _curCup.SetActive(false);

        // Clearing this means SelectOnePart does not destroy the cup as the previous part, and
        // takes the branch that shows the complete button instead.
        _curSelectGoods = null;
        _curSelectGoodsName = string.Empty;

        BeginMakeCake();

    }

    void BeginMakeCake()
    {
        PlaySound(_audioEffectDic["common_click"], true, 1, null);

        _stage = EGAMESTEPSTAGE.WaitBaseClick;

        // The guide is shown 0.1 seconds later through WaitSomeSecond.
        this.StartCoroutine(WaitSomeSecond(0.1f, ShowGuide));
    }

    void ShowGuide()
    {
        var ui = UIManager.Instance.GetLoadedUI(EUITYPE.CakeIceTidy) as UICakeIceTidy;
        if (null == ui)
            return;

        { //球球引导
            // Until the first-item guide is marked done, an explicit click guide points at the
            // recommended item. After that, an auto-show effect points at the item
            // GetItemPos(false) returns.
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickIceFirstUI))
            {
                var uiSelectPos = ui.GetItemPos(true);//推荐

                var itemDestScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(uiSelectPos);//选中位置
                GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickIceFirstUI, EGUIDETYPE.Click, -1, itemDestScreenPos);
            }
            else
            {
                var uiSelectPos = ui.GetItemPos(false);//不推荐

                var itemDestScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(uiSelectPos);//选中位置
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickIceFirstUI, EGUIDETYPE.Click, 8f, itemDestScreenPos);
            }
        }
    }
    private void CompleteCurrentPart()
    {
        UmengHandle.Instance.Event(UmengEvent.cake_select, _curSelectGoodsName);

        _curSelectGoods = null;

        _curSelectGoodsName = string.Empty;

        _curPartDone = false;

        // Three completions take the stage from WaitBaseClick to WaitMiddleClick, WaitTopClick and
        // then StepFinish. The last one also disables dragging and calls EndTidy. Any other stage
        // is left unchanged.
        if (_stage == EGAMESTEPSTAGE.WaitBaseClick)
            _stage = EGAMESTEPSTAGE.WaitMiddleClick;
        else if (_stage == EGAMESTEPSTAGE.WaitMiddleClick)
            _stage = EGAMESTEPSTAGE.WaitTopClick;
        else if (_stage == EGAMESTEPSTAGE.WaitTopClick)
        {
            _stage = EGAMESTEPSTAGE.StepFinish;
            _canDrag = false;
            EndTidy();
        }

        // The new stage is broadcast, StepFinish included.
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowNextGoodsList, _stage);

        if (GuideManager.Instance.GuideShow)
            GuideManager.Instance.CloseGuide();

        // The finish-one-part guide is marked done only when the whole step finishes.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickIceFinishOnePart) && _stage == EGAMESTEPSTAGE.StepFinish)
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickIceFinishOnePart, true);


        if (GuideManager.Instance.AutoShow)
            GuideManager.Instance.BreakAutoShow(false);

        // The guide is rescheduled after every completion, the final one included.
        this.StartCoroutine(WaitSomeSecond(0.1f, ShowGuide));
    }

    /// <summary>
    /// 点击开始部件
    /// </summary>
    /// <param name="goodsName"></param>
    void SelectOnePart(string goodsName)
    {
        // Picking the item already shown is ignored. Because the name is reset after each
        // completion, the first pick in a stage always goes through.
        if (_curSelectGoodsName.Equals(goodsName))
            return;

        _curPartDone = false;

        #region 引导
        // The first-item guide is only marked done when an item is picked during the top stage.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickIceFirstUI))
        {
            if (GuideManager.Instance.GuideShow)
                GuideManager.Instance.CloseGuide();

            if (_stage == EGAMESTEPSTAGE.WaitTopClick)
            {
                GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickIceFirstUI, true);

            }
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }

        ShowFinishBtnClickGuide();
        #endregion

        _canDrag = true;

        _curPartDone = true;

        //上一个商品是否已经选择
        if (_curSelectGoods != null)
            GameObject.Destroy(_curSelectGoods.gameObject);
        else
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowCompleteBtn);

        // Shows the cup that OnBtnTypeClick hid.
        if (!_curCup.activeSelf)
            _curCup.SetActive(true);

        CreatOnePart(goodsName);


        PlaySound(_audioEffectDic["common_click"], true, 1, null);
    }

    void CreatOnePart(string goodsName)
    {
        _curSelectGoodsName = goodsName;
        _curSelectGoods = GoodsCache.Instance.GetGoodsRes(goodsName);
        if (_curSelectGoods == null)
        {
            Debug.LogError("得不到商品模型，goodsName=" + goodsName);

            // On failure the name is cleared, and _curSelectGoods stays null.
            _curSelectGoodsName = string.Empty;

            return;
        }
        _curSelectGoods.BeSingle(null, -1);
        // Names containing "ice1", such as "ice1_cup2", go under _bigAnchor; all others go under
        // _anchor. Passing false keeps the model's local values, so it takes its local pose
        // relative to the anchor.
        _curSelectGoods.transform.SetParent(goodsName.Contains("ice1") ? _bigAnchor : _anchor, false);
    }

    void ShowFinishBtnClickGuide()
    {
        if (_curPartDone)
            return;

        var ui = UIManager.Instance.GetLoadedUI(EUITYPE.CakeIceTidy) as UICakeIceTidy;
        if (null == ui)
            return;

        var uiSelectPos = ui.FinishBtnPos;

        var itemDestScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(uiSelectPos);//选中位置

        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickIceFinishOnePart))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickIceFinishOnePart, EGUIDETYPE.Click, -1, itemDestScreenPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickIceFinishOnePart, EGUIDETYPE.Click, 8f, itemDestScreenPos);
        }
    }

    public override void OnClick(Vector2 clickPos)
    {
        base.OnClick(clickPos);
        _click = true;
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);

        // Both anchors turn together, so whichever one holds the model turns with the drag. The
        // rotation is 2 degrees per unit of Mouse X about -up, for example a Mouse X of 1.5 turns
        // by 3 degrees.
        if (_canDrag && _click)
        {
            if (_anchor != null)
                _anchor.RotateAround(_anchor.position, -Vector3.up, 2f * Input.GetAxis("Mouse X"));
            if (_bigAnchor != null)
                _bigAnchor.RotateAround(_bigAnchor.position, -Vector3.up, 2f * Input.GetAxis("Mouse X"));
        }
    }

    public override void OnTouchUp(Vector2 clickPos)
    {
        base.OnTouchUp(clickPos);
        // A new OnClick is needed before dragging rotates the anchors again.
        _click = false;
    }

}
