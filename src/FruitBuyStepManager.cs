/*
 * Runs the fruit buying step. Prepare takes the customer from its parameter and builds the fruit
 * shelves once. It then fills them from that customer's fruit shopping list, loads the scene and
 * goods, and loads the click sound, waiting until the shared load counter is back to zero.
 * BeginStep filters the shopping-list UI to fruit, places the camera at the scene's BuyCamera
 * anchor and starts buying. Clicks reach the shelves only while _stage is WaitCellClick. DoBuy and
 * SelectGoodsError switch it to IsDoAnim, and BuyAnimOver or a timed callback switch it back.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class FruitBuyStepManager : BuyStepManager {
    /// <summary>
    /// Clip names loaded in Prepare. DoBuy reads "common_click" from _audioEffectDic by this name,
    /// so the entry has to stay here.
    /// </summary>
    private string[] _audioEffect = { "common_click" };

    public override IEnumerator Prepare (object customPar = null) {
        // customPar has to be a Customer: another type throws at the cast, and null fails at the
        // GetShoppingList call below.
        _curCustomer = (Customer)customPar;

        // Shelves are created only on the first Prepare. Later calls reuse the same object and
        // only replace its goods lists.
        if (_shelves == null) {
            ShelvesData data = XmlManager.Instance.ShelvesData.GetShelvesData (ESHELVESTYPE.Fruit);
            _shelves = new FruitShelves (data);
        }
        ShoppingListData[] shoppingListData = _curCustomer.GetShoppingList (ESHELVESTYPE.Fruit);
        _shelves.SetRandomGoodsList (shoppingListData);
        _shelves.SetBuyGoodsList (shoppingListData);
        // Shelves are set up from the loaded scene, so LoadShelves and InitMotion run only after
        // this load has finished.
        yield return LoadShelvesScene ("gameobject/fruit", "Fruit");

        _shelves.InitMotion (LoadShelves (ESHELVESTYPE.Fruit));
        _shelves.SetCellClickCallback (OnCellClick);
        yield return SetAllGoodsShow ();

        AssetItem audioEffectAsset = new AssetItem ("sound/effect", _audioEffect);
        audioEffectAsset.SetHotUpdate (true).SetFinishCallBack (LoadAudioEffectDone);
        // LoadAudioEffectDone decrements the counter on success and on failure, so the wait loop
        // below ends either way.
        _needLoadResCount++;
        ResourcesManager.Instance.Load (audioEffectAsset);

        while (_needLoadResCount != 0) {
            yield return new WaitForFixedUpdate ();
        }
    }

    public override void BeginStep () {
        base.BeginStep ();

        BroadcastManager.Broadcast ((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Fruit);

        // The BuyCamera anchor must exist in ArchorDic and carry a Camera. The game camera copies
        // its position, rotation and field of view.
        Transform cameraArchor = _shelvesScene.ArchorDic["BuyCamera"] as Transform;
        _gameCamera.transform.position = cameraArchor.position;
        _gameCamera.transform.rotation = cameraArchor.rotation;
        _gameCamera.fieldOfView = cameraArchor.GetComponent<Camera> ().fieldOfView;

        BeginBuy ();
    }

    protected override void BeginBuy () {
        base.BeginBuy ();

        // Clicks are accepted from here on. The guide points at the next cell still in the Buy
        // state.
        _stage = EGAMESTEPSTAGE.WaitCellClick;
        Vector3 pos = _shelves.GetShowGuideCell (EGOODSSTATE.Buy);
        Vector3 screenPos = _gameCamera.WorldToScreenPoint (pos);
        // Until DoBuy marks this guide as done, the full click guide is shown. After that, only
        // the auto-show effect is used, with the 8.0f argument.
        if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_ClickFruitBuy)) {
            GuideManager.Instance.ShowGuide (EGUIDENAME.Guide_ClickFruitBuy, EGUIDETYPE.Click, -1, screenPos);
        } else {
            GuideManager.Instance.SetAutoShowEffect (EGUIDENAME.Guide_ClickFruitBuy, EGUIDETYPE.Click, 8.0f, screenPos);
        }
    }

    public override void QuitStep () {
        base.QuitStep ();

        // Resets the shopping-list filter to None when leaving, so the list is no longer limited
        // to fruit.
        BroadcastManager.Broadcast ((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    public override void OnClick (Vector2 clickPos) {
        // _handleable becomes true in the base BeginStep, so clicks that arrive before the step
        // begins are dropped.
        if (!_handleable) {
            return;
        }

        base.OnClick (clickPos);
        // In every other stage, such as IsDoAnim, the click is dropped, so a second buy cannot
        // start while an animation runs.
        switch (_stage) {
            case EGAMESTEPSTAGE.WaitCellClick:
                _shelves.OnClick (clickPos);
                break;
        }
    }

    protected override void DoBuy (Goods goods) {
        base.DoBuy (goods);
        goods.DoBuyAnim ();
        GoodsMotion movedGoods = SpawnFlyToUIGoods ();

        // If no flying copy is spawned, the stage is not switched to IsDoAnim.
        if (movedGoods != null) {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            ObjFlyToShoppingList (movedGoods.gameObject);
        }

        // The first successful buy closes the guide and stores its state, so later BeginBuy and
        // BuyAnimOver calls use only the auto-show hint.
        if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_ClickFruitBuy)) {
            GuideManager.Instance.CloseGuide ();
            GuideManager.Instance.SetGuideState (EGUIDENAME.Guide_ClickFruitBuy, true);
        } else {
            GuideManager.Instance.BreakAutoShow ();
        }

        GameStepBase.PlaySound (_audioEffectDic["common_click"], true);
    }

    protected override void BuyAnimOver () {
        // Stage is reopened before the base call, and the hint then moves to the next cell still
        // to buy.
        _stage = EGAMESTEPSTAGE.WaitCellClick;

        base.BuyAnimOver ();

        // guide
        Vector3 pos = _shelves.GetShowGuideCell (EGOODSSTATE.Buy);
        Vector3 screenPos = _gameCamera.WorldToScreenPoint (pos);
        GuideManager.Instance.SetAutoShowEffect (EGUIDENAME.Guide_ClickFruitBuy, EGUIDETYPE.Click, 8.0f, screenPos);
    }

    protected override void EndBuy () {
        base.EndBuy ();

        // Invoke works by method name, so GotoInsideStep must keep that exact name. QuitStep's
        // CancelInvoke drops the call if the step quits within the 0.5s.
        Invoke ("GotoInsideStep", 0.5f);
    }

    protected override void SelectGoodsError (Goods goods) {
        base.SelectGoodsError (goods);
        // Input is blocked for the length returned by the error animation. The timed callback then
        // reopens it, unless QuitStep's StopAllCoroutines stops it first.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        float duration = goods.DoSelectErrorAnim ();

        StartCoroutine (WaitSomeSecond (duration, () => {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
        }));
        PlaySelectErrorAudio ();
        if (GuideManager.Instance.AutoShow) {
            GuideManager.Instance.BreakAutoShow (true);
        }
    }
}
