/*
 * Runs the daily-use shelf buying step for one customer. Prepare builds or reuses the shelf, fills
 * it from the customer's daily-use shopping list, and loads the scene, goods and click sound,
 * finishing only once the pending-load counter is back to zero. BeginStep moves the camera,
 * filters the shopping-list UI to daily use and starts buying. Clicks reach the shelf only while
 * the stage is WaitCellClick, and buying and error animations switch it to IsDoAnim until they
 * end.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

// 日用购物阶段
public class DailyBuyStepManager : BuyStepManager {

    #region Data

    private string[] _audioEffect = new string[] { "common_click" };

    #endregion

    #region 环节管理

    public override IEnumerator Prepare(object customPar = null) {
        // customPar must be a Customer: any other type makes the cast throw, and null fails at
        // GetShoppingList below.
        _curCustomer = (Customer)customPar;

        // 挑选商品列表
        if(_shelves == null) {
            // The shelf object is built on the first Prepare and kept for later ones; only its
            // goods lists are refilled each time.
            ShelvesData shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.DailyUse);
            _shelves = new DailyUseShelves(shelvesData);
        }
        ShoppingListData[] shoppingListDatas = _curCustomer.GetShoppingList(ESHELVESTYPE.DailyUse);
        _shelves.SetRandomGoodsList(shoppingListDatas);

        _shelves.SetBuyGoodsList(shoppingListDatas);

        // 加载场景物体
        yield return LoadShelvesScene("gameobject/dailyuse", new string[] { "DailyUse" });

        // 动态加载商品
        _shelves.InitMotion(LoadShelves(ESHELVESTYPE.DailyUse));
        _shelves.SetCellClickCallback(OnCellClick);
        // 设置所有商品显示
        yield return StartCoroutine(SetAllGoodsShow());

        // 加载音效
        AssetItem audioAssetItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter is raised before Load is called, so the wait loop below cannot reach zero
        // before this request is counted.
        _needLoadResCount += 1;
        ResourcesManager.Instance.Load(audioAssetItem);

        while(_needLoadResCount != 0) {
            yield return new WaitForFixedUpdate();
        }
    }

    public override void BeginStep() {
        base.BeginStep();

        // 设置摄像机位置信息
        Transform shelvesCameraArchor = _shelvesScene.ArchorDic["ShelvesCamera"] as Transform;
        _gameCamera.transform.position = shelvesCameraArchor.position;
        _gameCamera.transform.rotation = shelvesCameraArchor.rotation;
        // The anchor must carry a Camera component, whose field of view is copied along with the
        // anchor's position and rotation.
        _gameCamera.fieldOfView = shelvesCameraArchor.GetComponent<Camera>().fieldOfView;

        // 消息通知
        BroadcastManager.Broadcast<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.DailyUse);
        // 开始购买
        BeginBuy();
    }
    public override void QuitStep() {
        base.QuitStep();
        // Broadcasting None lifts the daily-use filter that BeginStep put on the shopping-list UI.
        BroadcastManager.Broadcast<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    #endregion

    #region ITouchable

    public override void OnClick(Vector2 clickPos) {
        if(!_handleable)
            return;
        base.OnClick(clickPos);
        // In any stage other than WaitCellClick, such as IsDoAnim, the click stops after the base
        // handler, so running animations are not interrupted.
        switch(_stage) {
            case EGAMESTEPSTAGE.WaitCellClick:
                _shelves.OnClick(clickPos);
                break;
        }
    }

    #endregion

    #region Step

    // 开始购物
    protected override void BeginBuy() {
        base.BeginBuy();
        _stage = EGAMESTEPSTAGE.WaitCellClick;

        // 设置点击商品的引导信息
        Vector3 useGoodsGuideCellPos = _shelves.GetShowGuideCell(EGOODSSTATE.Buy);
        Vector3 useGoodsGuideCellScreenPos = _gameCamera.WorldToScreenPoint(useGoodsGuideCellPos);
        // A false guide state means the guide is not finished yet, so the full guide is shown;
        // once it is set, only the repeating effect is scheduled at the same cell.
        if(!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickDailyBuy)) {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickDailyBuy, EGUIDETYPE.Click, -1, useGoodsGuideCellScreenPos);
        } else {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickDailyBuy, EGUIDETYPE.Click, 8f, useGoodsGuideCellScreenPos);
        }
    }
    protected override void DoBuy(Goods goods) {
        base.DoBuy(goods);

        goods.DoBuyAnim();
        GoodsMotion uiGoodsMotion = SpawnFlyToUIGoods();
        // Input is blocked only when a flying copy was spawned; without one the stage stays
        // WaitCellClick and the next click is taken at once.
        if(uiGoodsMotion != null) {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            ObjFlyToShoppingList(uiGoodsMotion.gameObject);
        }

        // The first purchase marks the guide finished for good; later purchases only cancel the
        // pending auto effect.
        if(!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickDailyBuy)) {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickDailyBuy, true);
        } else {
            GuideManager.Instance.BreakAutoShow(false);
        }

        // 音效
        PlaySound(_audioEffectDic["common_click"], true);
    }
    protected override void BuyAnimOver() {
        _stage = EGAMESTEPSTAGE.WaitCellClick;
        base.BuyAnimOver();

        // 设置引导
        Vector3 useGoodsGuideCellPos = _shelves.GetShowGuideCell(EGOODSSTATE.Buy);
        Vector3 useGoodsGuideCellScreenPos = _gameCamera.WorldToScreenPoint(useGoodsGuideCellPos);
        GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickDailyBuy, EGUIDETYPE.Click, 8f, useGoodsGuideCellScreenPos);
    }
    protected override void EndBuy() {
        base.EndBuy();
        // Invoke finds the method by its name string, so renaming GotoInsideStep breaks this call
        // without a compile error.
        Invoke("GotoInsideStep", 0.5f);
    }

    #endregion

    #region Error Func

    protected override void SelectGoodsError(Goods goods) {
        base.SelectGoodsError(goods);
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        float time = goods.DoSelectErrorAnim();
        // Clicks stay blocked for the duration the error animation returns, and then the callback
        // reopens them.
        StartCoroutine(WaitSomeSecond(time, () => { _stage = EGAMESTEPSTAGE.WaitCellClick; }));
        PlaySelectErrorAudio();
        // 引导结束
        if(GuideManager.Instance.AutoShow) {
            GuideManager.Instance.BreakAutoShow(true);
        }
    }

    #endregion
}
