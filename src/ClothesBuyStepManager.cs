/*
 * Runs the clothing-area purchase step, where one scene holds two shelves: a clothes shelf and a
 * shoes/hats shelf. Prepare splits the customer's clothes shopping list between the two shelves by
 * goods name, then loads the scene, its anchors, the shelf goods and a click sound, and waits
 * until the pending resource count reaches zero. BeginStep shows the clothes shelf, subscribes to
 * the broadcasts that swap the visible shelf, and moves the camera. Touches then go to whichever
 * shelf _curShelvesType names, and a cell click either buys the goods or plays an error animation.
 * Buying ends only when both shelves report all goods bought, and QuitStep then removes the scene,
 * cached goods and listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityFramework;

/// <summary>
/// 衣物区购买流程
/// </summary>
public class ClothesBuyStepManager : BuyStepManager
{
    #region 成员变量
    /// <summary>
    /// Both shelves are created only when null in Prepare, and QuitStep sets them back to null, so
    /// every new entry into the step rebuilds them from ShelvesData.
    /// </summary>
    private ClothesShelves _clothesShelves; //衣物货架，管理衣物货架的类
    private ClothesShelves _shoeshatsShelves; //鞋帽货架，管理鞋帽货架的类
    /// <summary>
    /// Decides which shelf receives clicks, presses and collider setup; BeginStep and the two show
    /// handlers always change it together with _shelves.
    /// </summary>
    private ESHELVESTYPE _curShelvesType; //当前货架类型
    private Transform _clothesFront; //衣物货架从哪个点可以点到
    private Transform _shoeshatsFront; //鞋帽货架从哪个点可以点到
    private Transform _beginDrag; //衣物货架，用于拖拽到鞋帽货架的引导
    private Transform _endDrag; //鞋帽货架，用于拖拽到衣物货架的引导
    /// <summary>
    /// Set true by the shelf-swap handlers and cleared on every touch-up, so a drag that ends with
    /// it still false counts as a drag that did not switch shelves.
    /// </summary>
    private bool _shelvesChange; //货架是否切换了
    private Vector2 _lastPoint; //触控最后一次标记的点
    /// <summary>
    /// OnPress ignores input until OnClick has set this during the same touch, and OnTouchUp clears
    /// it again.
    /// </summary>
    private bool _press; //按下标记，防止切场景时因重复按下报错
    /// <summary>
    /// Makes the guide-closing and analytics block in OnPress run only once per touch.
    /// </summary>
    private bool _drag; //拖拽标记
    /// <summary>
    /// True once the switch-shelf button guide has been shown for the current shelf; while it is
    /// true, OnTouchUp does not bring back the shelf guide.
    /// </summary>
    private bool _shelvesChangeGuide; //货架切换引导标记
    private List<ShoppingListData> _clothesShoppingList = new List<ShoppingListData>(); //购物列表
    private List<ShoppingListData> _shoeshatsShoppingList = new List<ShoppingListData>();//帽鞋购物列表
    /// <summary>
    /// Sound names loaded in Prepare; DoBuy later reads "common_click" from _audioEffectDic.
    /// </summary>
    private string[] _audioEffect = new string[] { "common_click" };
    #endregion

    #region 公开方法

    public override IEnumerator Prepare(object customPar = null)
    {
        // customPar must be a Customer; any other non-null type throws InvalidCastException here.
        _curCustomer = (Customer)customPar;
        if (_clothesShelves == null)
        {
            ShelvesData shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Clothes);
            _clothesShelves = new ClothesShelves(shelvesData);
        }

        if (_shoeshatsShelves == null)
        {
            ShelvesData shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Shoeshats);
            _shoeshatsShelves = new ClothesShelves(shelvesData);
        }

        ShoppingListData[] clothesShowingList = _curCustomer.GetShoppingList(ESHELVESTYPE.Clothes);
        // These lists are fields reused on each entry, so they are cleared before refilling.
        _clothesShoppingList.Clear();
        _shoeshatsShoppingList.Clear();
        //区分需要设置鞋帽货架和衣物货架的购物列表
        for (int i = 0; i < clothesShowingList.Length; i++)
        {
            // A case-sensitive substring test: any name containing "hat", "shoes" or "sunglasses"
            // goes to the shoes/hats shelf, and every other name goes to the clothes shelf.
            if (clothesShowingList[i].GoodsName.Contains("hat") || clothesShowingList[i].GoodsName.Contains("shoes")||clothesShowingList[i].GoodsName.Contains("sunglasses"))
            {
                _shoeshatsShoppingList.Add(clothesShowingList[i]);
            }
            else
            {
                _clothesShoppingList.Add(clothesShowingList[i]);
            }
        }

        // If one side gets no goods, a zero-length array is passed to that shelf.
        ShoppingListData[] clothesList = new ShoppingListData[_clothesShoppingList.Count];
        ShoppingListData[] shoeshatsList = new ShoppingListData[_shoeshatsShoppingList.Count];
        //把list转化为array
        for (int i = 0; i < _clothesShoppingList.Count; i++)
        {
            clothesList[i] = _clothesShoppingList[i];
        }

        for (int i = 0; i < _shoeshatsShoppingList.Count; i++)
        {
            shoeshatsList[i] = _shoeshatsShoppingList[i];
        }

        //设置随机货物列表和购物列表
        _clothesShelves.SetRandomGoodsList(clothesList);
        // The same array serves both as the random goods list and as the list of goods the
        // customer must buy.
        _clothesShelves.SetBuyGoodsList(clothesList);
        _shoeshatsShelves.SetRandomGoodsList(shoeshatsList);
        _shoeshatsShelves.SetBuyGoodsList(shoeshatsList);

        //资源加载
        yield return LoadShelvesScene("gameobject/clothes", "Clothes");
        // The front anchors are read later by BeginBuy and ShowShelvesGuide; the drag anchors give
        // the ends of the drag-guide arrow.
        _clothesFront = _shelvesScene.ArchorDic["ClothesFront"] as Transform;
        _shoeshatsFront = _shelvesScene.ArchorDic["ShoeshatsFront"] as Transform;
        _beginDrag = _shelvesScene.ArchorDic["BeginDrag"] as Transform;
        _endDrag = _shelvesScene.ArchorDic["EndDrag"] as Transform;
        // Both shelves share OnCellClick, which looks up goods through _shelves, so a click is
        // always resolved against the current shelf.
        _clothesShelves.InitMotion(LoadShelves(ESHELVESTYPE.Clothes));
        _clothesShelves.SetCellClickCallback(OnCellClick);
        _shoeshatsShelves.InitMotion(LoadShelves(ESHELVESTYPE.Shoeshats));
        _shoeshatsShelves.SetCellClickCallback(OnCellClick);
        // Goods are loaded only after both shelves have their motions, because SetAllGoodsShow
        // builds goods objects on them.
        yield return SetAllGoodsShow();

        AssetItem audioEffectsAsset = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter is raised before Load, so the loop below cannot finish before this load is
        // counted.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(audioEffectsAsset);

        // Polls once per physics step, so Prepare ends only after every counted load has brought
        // _needLoadResCount back to zero.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    /// <summary>
    /// Handles the shelves one after another: collect the goods to cache, build their resource
    /// paths, wait for loading, then create the goods objects and set their state and display. The
    /// clothes shelf finishes before loading for the shoes/hats shelf starts.
    /// </summary>
    protected override IEnumerator SetAllGoodsShow()
    {
        //衣物货架
        List<GoodsData> clothesList = _clothesShelves.GetNeedCacheGoodsDataList();
        Dictionary<ESHELVESTYPE, List<string>> clothesResPathDic = GoodsCache.Instance.MakeResourcePath(clothesList);
        yield return GoodsCache.Instance.LoadResouces(clothesResPathDic, true, false);

        //异步渲染货架货物
        GameObject[] clothesGoodsArr = _clothesShelves.InitAllGoodsMotions();
        _clothesShelves.InitGoodsStateShow();
        _clothesShelves.SetGoodsShowWithList(clothesGoodsArr);

        //鞋帽货架
        List<GoodsData> shoeshatsList = _shoeshatsShelves.GetNeedCacheGoodsDataList();
        Dictionary<ESHELVESTYPE, List<string>> shoeshatsResPathDic = GoodsCache.Instance.MakeResourcePath(shoeshatsList);
        yield return GoodsCache.Instance.LoadResouces(shoeshatsResPathDic, true, false);

        //异步渲染货架货物
        GameObject[] shoeshatsGoodsArr = _shoeshatsShelves.InitAllGoodsMotions();
        _shoeshatsShelves.InitGoodsStateShow();
        _shoeshatsShelves.SetGoodsShowWithList(shoeshatsGoodsArr);
        yield return null;
    }

    public override void BeginStep()
    {
        // Every entry resets the flags and starts on the clothes shelf, whatever shelf was showing
        // last time.
        base.BeginStep();

        // Removed again in QuitStep; keeping them paired stops handlers from piling up across
        // entries.
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.ShowShoeshatsShelves, ShowShoeshatsShelves);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.ShowClothesShelves, ShowClothesShelves);

        _clothesShelves.ShelvesShow();
        _shoeshatsShelves.ShelvesHide();
        _curShelvesType = ESHELVESTYPE.Clothes;
        // _shelves is the shelf OnCellClick and ShowGuide act on.
        _shelves = _clothesShelves;
        _shelvesChange = false;
        _shelvesChangeGuide = false;
        _drag = false;
        _press = false;

        //UI配置
        UIManager.Instance.OpenUI(EUITYPE.ClothesBuy, ClothesBuyOpened);

        _lastPoint = Vector2.zero;

        //相机视角移动
        Transform buyCamera = _shelvesScene.ArchorDic["BuyCamera"] as Transform;
        // The camera takes position, rotation and field of view from the anchor camera.
        _gameCamera.transform.position = buyCamera.position;
        _gameCamera.transform.rotation = buyCamera.rotation;
        _gameCamera.fieldOfView = buyCamera.GetComponent<Camera>().fieldOfView;
        // Limits the UI shopping list to clothes; QuitStep sends None to clear the filter.
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Clothes);

        // Called after _curShelvesType is set, because BeginBuy picks the collider setup from it.
        BeginBuy();
    }

    public override void QuitStep()
    {
        //某些引导在离开这个阶段时需要关闭
        GuideManager.Instance.BreakAutoShow(false);

        // The scene is destroyed before the goods caches are released.
        Destroy(_shelvesScene.gameObject);
        //回收货架缓存
        if (_clothesShelves != null)
        {
            // Releases the same goods list that SetAllGoodsShow loaded; setting the shelf to null
            // makes the next Prepare rebuild it.
            GoodsCache.Instance.DisposeResources(_clothesShelves.GetNeedCacheGoodsDataList());
            _clothesShelves = null;
        }
        if(_shoeshatsShelves!=null)
        {
            GoodsCache.Instance.DisposeResources(_shoeshatsShelves.GetNeedCacheGoodsDataList());
            _shoeshatsShelves = null;
        }

        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.ShowShoeshatsShelves, ShowShoeshatsShelves);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.ShowClothesShelves, ShowClothesShelves);

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
        UIManager.Instance.CloseUI(EUITYPE.ClothesBuy, null);

        // Runs last, once the scene and caches have been released.
        Resources.UnloadUnusedAssets();
    }

    public override void OnClick(Vector2 clickPos)
    {
        // While _handleable is false, the click neither arms _press nor reaches a shelf.
        if (!_handleable)
        {
            return;
        }
        base.OnClick(clickPos);
        _lastPoint = clickPos;
        _press = true;
        // Only WaitCellClick forwards the click, so clicks made during IsDoAnim are dropped.
        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitCellClick:
                if (_curShelvesType == ESHELVESTYPE.Clothes)
                {
                    _clothesShelves.OnClick(clickPos);
                }
                else if (_curShelvesType == ESHELVESTYPE.Shoeshats)
                {
                    _shoeshatsShelves.OnClick(clickPos);
                }
                break;
        }
    }

    public override void OnPress(Vector2 clickPos)
    {
        if (!_handleable || !_press)
        {
            return;
        }
        base.OnPress(clickPos);

        //如果上面的引导还显示，下面货架可能出于表现，与货物有碰撞而将上面引导关闭
        if (_lastPoint != clickPos && !_drag)
        {
            // Reached on the first press of a touch whose position differs from the last one. Any
            // guide except the clothes-shelf button guide is closed.
            if (GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName != EGUIDENAME.Guide_ClickClothShelvesBtn)
            {
                GuideManager.Instance.CloseGuide();
                // CurGuideName is read after CloseGuide; a first real drag records the drag guide
                // as done.
                if (GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_DragClothShelves && !GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragClothShelves))
                {
                    GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragClothShelves);
                }
            }
            //严谨性判断
            if (GuideManager.Instance.AutoShow && GuideManager.Instance.CurAutoGuideName != EGUIDENAME.Guide_ClickClothShelvesBtn)
            {
                //内置了播放autoShow时如果引导消失则播放按钮点击引导
                GuideManager.Instance.BreakAutoShow(false);
            }

            //---运营数据打点---
            UmengHandle.Instance.Event(UmengEvent.clothes_drag_shelves);
            // Makes this block run once per touch, until OnTouchUp clears the flag.
            _drag = true;
        }
        // Updated on every press, so the next comparison uses the latest position.
        _lastPoint = clickPos;
        if (_curShelvesType == ESHELVESTYPE.Clothes)
        {
            _clothesShelves.OnPress(clickPos);
        }
        else if (_curShelvesType == ESHELVESTYPE.Shoeshats)
        {
            _shoeshatsShelves.OnPress(clickPos);
        }
    }

    public override void OnTouchUp(Vector2 clickPos)
    {
        base.OnTouchUp(clickPos);
        _lastPoint = Vector2.zero;

        //显示货架切换引导的条件
        if (!_shelvesChange && _drag && !_shelvesChangeGuide && _stage != EGAMESTEPSTAGE.StepFinish)
        {
            ShowShelvesGuide();
        }
        // All touch flags reset here, so each touch starts fresh.
        _shelvesChange = false;
        _drag = false;
        _press = false;
    }
    #endregion

    #region 私有方法
    /// <summary>
    /// 开始购买步骤
    /// </summary>
    protected override void BeginBuy()
    {
        // Goes straight to WaitCellClick, so clicks are accepted at once.
        base.BeginBuy();
        //直接改变状态，等待点击
        _stage = EGAMESTEPSTAGE.WaitCellClick;

        if (_curShelvesType == ESHELVESTYPE.Clothes)
        {
            //设置可以点击的挡板
            float frontLocalZ = _clothesFront.position.x;
            // The world x of the front anchor is what gets passed to SetCellCollider.
            _clothesShelves.SetCellCollider(frontLocalZ);
        }
        else if (_curShelvesType == ESHELVESTYPE.Shoeshats)
        {
            //设置可以点击的挡板
            float frontLocalZ = _shoeshatsFront.position.x;
            _shoeshatsShelves.SetCellCollider(frontLocalZ);
        }
    }

    /// <summary>
    /// 结束购买步骤
    /// </summary>
    protected override void EndBuy()
    {
        base.EndBuy();
        // Invoked by method name, so renaming GotoInsideStep would break this call without any
        // compile error.
        Invoke("GotoInsideStep", 0.5f);
    }

    /// <summary>
    /// 正式执行购买
    /// </summary>
    /// <param name="goods"></param>
    protected override void DoBuy(Goods goods)
    {
        base.DoBuy(goods);
        //引导处理
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothBuy) && GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_ClickClothBuy)
        {
            // The buy guide is closed and recorded only when it is the one showing and has not
            // been recorded before.
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickClothBuy);
        }
        if (GuideManager.Instance.AutoShow)
        {
            //内置了播放autoShow时如果引导消失则播放按钮点击引导
            GuideManager.Instance.BreakAutoShow(false);
        }

        PlaySound(_audioEffectDic["common_click"]);
        goods.DoBuyAnim();
        // If no fly object is spawned, the stage stays WaitCellClick. Otherwise IsDoAnim blocks
        // clicks until BuyAnimOver restores WaitCellClick.
        GoodsMotion goodsMotion = SpawnFlyToUIGoods();
        if (goodsMotion != null)
        {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            ObjFlyToShoppingList(goodsMotion.gameObject);
        }
    }

    /// <summary>
    /// 选中货物错误，顾客购物中没有选中的货物。
    /// </summary>
    protected override void SelectGoodsError(Goods goods)
    {
        base.SelectGoodsError(goods);
        // Clicks are blocked for the time DoSelectErrorAnim returns, and the coroutine then
        // reopens them.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        float wait = goods.DoSelectErrorAnim();
        StartCoroutine(WaitSomeSecond(wait, () =>
        {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
        }));
        PlaySelectErrorAudio();

        if (GuideManager.Instance.AutoShow)
        {
            //内置了播放autoShow时如果引导消失则播放按钮点击引导
            GuideManager.Instance.BreakAutoShow(true);
        }
    }

    /// <summary>
    /// 购买动画播放完毕回调
    /// </summary>
    protected override void BuyAnimOver()
    {
        // The stage is restored before the base callback runs.
        _stage = EGAMESTEPSTAGE.WaitCellClick;
        base.BuyAnimOver();
    }

    /// <summary>
    /// 检查购物是否完成
    /// </summary>
    protected override void CheckEndBuy()
    {
        // Both shelves must be finished. Emptying only the visible one leads to ShowGuide, which
        // points at the switch button once the current shelf has no goods left to buy.
        if (_clothesShelves.CheckBuyAllDone() && _shoeshatsShelves.CheckBuyAllDone())
        {
            EndBuy();
            return;
        }
        ShowGuide();
    }
    #endregion

    #region 消息响应方法
    /// <summary>
    /// 显示鞋帽柜子
    /// </summary>
    void ShowShoeshatsShelves()
    {
        // The visible shelf, _curShelvesType and _shelves change together. Marking the change
        // stops OnTouchUp from showing the shelf guide for this touch.
        _shoeshatsShelves.ShelvesShow();
        _clothesShelves.ShelvesHide();
        _curShelvesType = ESHELVESTYPE.Shoeshats;
        _shelves = _shoeshatsShelves;
        _shelvesChange = true;
        // Cleared so that the switch guide may be shown again for the new shelf.
        _shelvesChangeGuide = false;

        ShowGuide();
    }

    /// <summary>
    /// 显示衣物柜子
    /// </summary>
    void ShowClothesShelves()
    {
        _shoeshatsShelves.ShelvesHide();
        // Mirrors ShowShoeshatsShelves; ShowGuide's call to ShowShelvesGuide resets the cell
        // colliders for the shelf that is now showing.
        _clothesShelves.ShelvesShow();
        _curShelvesType = ESHELVESTYPE.Clothes;
        _shelves = _clothesShelves;
        _shelvesChange = true;
        _shelvesChangeGuide = false;

        ShowGuide();
    }
    #endregion

    #region 回调
    /// <summary>
    /// 衣物购买UI打开回调
    /// </summary>
    /// <param name="ui"></param>
    void ClothesBuyOpened(UIBase ui)
    {
        //显示引导
        ShowGuide();
    }
    #endregion

    #region 新手引导相关
    /// <summary>
    /// 显示引导
    /// </summary>
    void ShowGuide()
    {
        // _shelves is only ever given ClothesShelves in this class, so the cast finds one. Goods
        // still to buy lead to the shelf guide; otherwise the switch-shelf guide is shown.
        if ((_shelves as ClothesShelves).CheckExistBuyGoods())
        {
            ShowShelvesGuide();
        }
        else
        {
            ShowChangeShelvesGuide();
        }
    }

    /// <summary>
    /// 显示货架切换引导
    /// </summary>
    void ShowChangeShelvesGuide()
    {
        UIClothesBuy clothesBuy = UIManager.Instance.GetLoadedUI(EUITYPE.ClothesBuy) as UIClothesBuy;
        if (clothesBuy != null)
        {
            // If the UI is not loaded, nothing is shown and the flag is left unchanged.
            _shelvesChangeGuide = true;
            clothesBuy.ShowShelvesBtnClickGuide();
        }
    }

    /// <summary>
    /// 显示货架引导
    /// </summary>
    void ShowShelvesGuide()
    {
        ClothesShelves buyShelves = _shelves as ClothesShelves;
        if (buyShelves != null)
        {
            Vector3 buyGoodsInFornt = Vector3.zero;
            bool isEmpty = false;  //是否是空货格
            bool isFront = false;  //是否是拖拽前，true是拖拽前
            float frontLocalX = 0;
            float frontLocalZ = 0;
            if (_curShelvesType == ESHELVESTYPE.Clothes)
            {
                frontLocalX = _clothesFront.position.x;
                frontLocalZ = _clothesFront.position.z;
            }
            else if (_curShelvesType == ESHELVESTYPE.Shoeshats)
            {
                frontLocalX = _shoeshatsFront.position.x;
                frontLocalZ = _shoeshatsFront.position.z;
            }

            // The colliders are set again because the shelf may have just been switched.
            buyShelves.SetCellCollider(frontLocalX);
            // Returns a world position and sets isEmpty and isFront through ref.
            buyGoodsInFornt = buyShelves.GetBuyGoodsInFront(frontLocalX, frontLocalZ, ref isEmpty, ref isFront);
            // Raises the point by 0.1 units.
            buyGoodsInFornt += new Vector3(0, 0.1f, 0);  //偏移量，不然在水平面箭头会被货物挡着

            // When isEmpty comes back true, a click guide is shown at the returned point;
            // otherwise a drag guide runs between the drag anchors.
            if (isEmpty)
            {
                Vector3 screenPos = _gameCamera.WorldToScreenPoint(buyGoodsInFornt);
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothBuy))
                {
                    // The first time, the full guide is shown; after it has been recorded, only
                    // the auto-show effect is set.
                    GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickClothBuy, EGUIDETYPE.Click, -1, screenPos);
                }
                else
                {
                    GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickClothBuy, EGUIDETYPE.Click, 8, screenPos);
                }
            }
            else
            {
                Vector3 dragScreenPosFrom;
                Vector3 dragScreenPosTo;
                // With isFront true the arrow runs from BeginDrag to EndDrag; otherwise it runs
                // the reverse way.
                if (isFront)
                {
                    dragScreenPosFrom = _gameCamera.WorldToScreenPoint(_beginDrag.transform.position);
                    dragScreenPosTo = _gameCamera.WorldToScreenPoint(_endDrag.position);
                }
                else
                {
                    dragScreenPosFrom = _gameCamera.WorldToScreenPoint(_endDrag.transform.position);
                    dragScreenPosTo = _gameCamera.WorldToScreenPoint(_beginDrag.position);
                }
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragClothShelves))
                {
                    GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragClothShelves, EGUIDETYPE.Drag, -1, dragScreenPosFrom, dragScreenPosTo, EGESTURESHOWTYPE.Normal);
                }
                else
                {
                    GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragClothShelves, EGUIDETYPE.Drag, 8, dragScreenPosFrom, dragScreenPosTo);
                }
            }
        }
    }
    #endregion

    #region 货物点击方法
    /// <summary>
    /// 格子点击回调
    /// </summary>
    /// <param name="index"></param>
    protected override void OnCellClick(int index)
    {
        // The index is resolved on the current _shelves, so it must belong to the shelf that is
        // showing.
        Goods goods = _shelves.GetGoodsFromCellIndex(index);
        EGOODSSTATE state = goods.GoodsState;
        switch (state)
        {
            //可以购买
            case EGOODSSTATE.Buy:
                (_shelves as ClothesShelves).RemoveCellCollider(index);
                DoBuy(goods);
                break;
            //选中错误的货物
            default:
                // Every state other than Buy counts as a wrong selection.
                SelectGoodsError(goods);
                break;
        }
    }

    #endregion
}
