/*
 * Runs the buying step of a shelves game: a cell click on goods in the Buy state makes it the
 * current purchase for the current customer, and other goods go to SelectGoodsError. The fly
 * helpers spawn a UI copy of that goods and, once the shopping list's animation time passes, call
 * BuyAnimOver, which can end the step when the shelves report all buying done. _curBuyGoods is
 * shared along this path, so spawning must come before BuyAnimOver clears it.
 */
using DG.Tweening;
using UnityEngine;
using UnityFramework;

public class BuyStepManager : ShelvesStepManager {

    /// <summary>
    /// Must be set before BeginBuy or DoBuy, which both dereference it.
    /// </summary>
    protected Customer _curCustomer = null;
    protected Goods _curBuyGoods = null;

    protected virtual void BeginBuy() {
        _stage = EGAMESTEPSTAGE.StepBegin;
        PlaySound("sound/customer", _curCustomer.Name + "_buy");
    }

    protected virtual void DoBuy(Goods goods) {
        _curBuyGoods = goods;
        _curCustomer.BuySuccessOneGoods(goods);
        if (_curCustomer.CheckGoodsBuyDone(goods))
            _shelves.SetGoodsBuyEnough(_curBuyGoods);
    }

    protected virtual void BuyAnimOver() {
        // Only goods whose state has left Buy are announced to the list and can end the step;
        // _curBuyGoods is cleared either way.
        if (_curBuyGoods.GoodsState != EGOODSSTATE.Buy) {
            BroadcastManager.Broadcast<string>((ushort)EBROADCASTEVENT_UI.UIShoppingList_GoodsBuyEnough, _curBuyGoods.GoodsName);
            CheckEndBuy();
        }
        _curBuyGoods = null;
    }

    protected virtual void CheckEndBuy() {
        if(_shelves.CheckBuyAllDone())
            EndBuy();
    }

    protected virtual void EndBuy() {
        _stage = EGAMESTEPSTAGE.StepFinish;
    }

    protected override void OnCellClick(int index) {
        base.OnCellClick(index);
        Goods goods = _shelves.GetGoodsFromCellIndex(index);
        EGOODSSTATE goodsState = goods.GoodsState;
        if (goodsState == EGOODSSTATE.Buy)
            DoBuy(goods);
        else
            SelectGoodsError(goods);
    }
    
    #region 商品飞入UI清单
    protected GoodsMotion SpawnFlyToUIGoods() {
        UIShoppingList listUI = UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList)
                        as UIShoppingList;
        // Returns null when the list isn't loaded or nothing is being bought, so callers must
        // check the result.
        if (listUI == null || _curBuyGoods == null)
            return null;

        Transform shoppingListTargetTrans = listUI.GetShoppingListTargetTrans(_curBuyGoods.GoodsName);
        if (shoppingListTargetTrans == null) {
            Debug.LogError("得不到清单位置模型，请检查");
            return null;
        }
        Vector3 uiTrans = shoppingListTargetTrans.position;

        GoodsMotion goodsMotion = GoodsCache.Instance.GetGoodsRes(_curBuyGoods.GoodsName);
        GameObjectTool.ChangeChildrenLayerTo(goodsMotion.gameObject, "UI");
        goodsMotion.transform.SetParent(shoppingListTargetTrans.parent);
        goodsMotion.transform.ResetLocal();
        CommonUtil.GameObjectToUI(uiTrans, _curBuyGoods.LastHideTrans.position, goodsMotion.gameObject, Vector3.one);
        goodsMotion.BeSingle();
        goodsMotion.SetUIShow();
        return goodsMotion;
    }

    protected void ObjFlyToShoppingList(GameObject obj) {
        UIShoppingList listUI = UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList)
                        as UIShoppingList;
        if (listUI == null)
            return;

        float waitTime = listUI.ObjFlyToShoppingList(obj);
        // Nothing is scheduled when the list UI is absent, so BuyAnimOver then never runs.
        StartCoroutine(WaitSomeSecond(waitTime, BuyAnimOver));
    }
    #endregion
}
