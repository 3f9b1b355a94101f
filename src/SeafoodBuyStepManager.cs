/*
 * Runs the seafood shopping step: it builds the seafood shelf and scene, loads the net and the
 * step's sounds, and then lets the player click the net, drag it and release it to scoop up
 * seafood. The `_stage` field gates input. WaitNetClick accepts a click on the net, IsDragControl
 * forwards presses to the net and runs the catch on touch-up, and IsDoAnim gets no handling from
 * this class while tweens play. On release, the item under the net's catch point rides up with the
 * net. An item in Buy state goes through DoBuy to the shopping list, and any other item jumps back
 * into the water. Prepare must finish before BeginStep, because BeginStep and BeginBuy use the
 * loaded scene anchors, camera and net.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using DG.Tweening;
using System;

/// <summary>
/// 海鲜步骤管理
/// </summary>
public class SeafoodBuyStepManager : BuyStepManager
{
    /// <summary>
    /// Instantiated once in LoadNetDone; Prepare only loads the net while this is null, so later
    /// calls reuse it.
    /// </summary>
    private NetMotion _netMotion;
    /// <summary>
    /// Anchor the net is parented to, and the target of its return tween.
    /// </summary>
    private Transform _netInitPos;
    /// <summary>
    /// Its y becomes the net's InitY, and its position is where a wrong catch jumps back to.
    /// </summary>
    private Transform _waterPos;
    /// <summary>
    /// Cached at the end of Prepare and compared each frame of the return tween to detect the net
    /// leaving the water.
    /// </summary>
    private Vector3 _waterSurface;

    /// <summary>
    /// Same object as `_shelves`, kept with its seafood type for the calls only SeafoodShelves has.
    /// </summary>
    private SeafoodShelves _seafoodShelves;

    /// <summary>
    /// Makes the out-of-water sound play once per return tween; it is reset in BeginBuy and
    /// DoCatchUpAnim.
    /// </summary>
    private bool _outWaterPlay;

    /// <summary>
    /// Loaded together in Prepare and later looked up by these names in `_audioEffectDic`.
    /// </summary>
    private string[] _audioEffect = new string[] { "seafood_inwater", "seafood_outwater", "common_click" };

    public override IEnumerator Prepare(object customPar = null)
    {
        // customPar must be a Customer, or this cast throws.
        _curCustomer = (Customer)customPar;

        // The shelf is built only on the first Prepare and reused afterwards.
        if (_shelves == null)
        {
            ShelvesData shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Seafood);
            _seafoodShelves = new SeafoodShelves(shelvesData);
            _shelves = _seafoodShelves;
        }

        ShoppingListData[] shoppingList = _curCustomer.GetShoppingList(ESHELVESTYPE.Seafood);
        _shelves.SetRandomGoodsList(shoppingList);
        _shelves.SetBuyGoodsList(shoppingList);

        yield return LoadShelvesScene("gameobject/seafood", "Seafood");

        //初始化货架
        _shelves.InitMotion(LoadShelves(ESHELVESTYPE.Seafood));
        _seafoodShelves.NarrowGoodsAnchor();

        yield return SetAllGoodsShow();

        if (_netMotion == null)
        {
            AssetItem assetItem = new AssetItem("gameobject/net", "Net")
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadNetDone);
            // `_needLoadResCount` counts outstanding async loads; each finish callback decrements
            // it, and the loop below waits for it to reach zero.
            _needLoadResCount++;
            ResourcesManager.Instance.Load(assetItem);
        }

        //加载步骤音频
        AssetItem effectItem = new AssetItem("sound/effect", _audioEffect)
            .SetHotUpdate(true)
            .SetFinishCallBack(LoadAudioEffectDone);
        _needLoadResCount++;
        ResourcesManager.Instance.Load(effectItem);

        // Polls once per physics step; if a callback never runs, this wait never ends.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        _waterSurface = _seafoodShelves.GetWaterSurface();

        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();

        //设置活动范围
        Transform leftTrans = _shelvesScene.ArchorDic["FishLeftPos"] as Transform;
        Transform rightTrans = _shelvesScene.ArchorDic["FishRightPos"] as Transform;
        Transform frontTrans = _shelvesScene.ArchorDic["FishFrontPos"] as Transform;
        Transform backTrans = _shelvesScene.ArchorDic["FishBackPos"] as Transform;
        _seafoodShelves.SetMoveBoundary(leftTrans.position.z, rightTrans.position.z, frontTrans.position.x, backTrans.position.x);

        //调整相机
        Transform archorTrans = _shelvesScene.ArchorDic["ShelvesCamera"] as Transform;
        // Copies position, rotation and field of view from the scene's camera anchor so the view
        // matches the shelf layout.
        _gameCamera.transform.position = archorTrans.position;
        _gameCamera.transform.rotation = archorTrans.rotation;
        _gameCamera.fieldOfView = archorTrans.GetComponent<Camera>().fieldOfView;

        // Filters the shopping list UI to seafood; QuitStep sets it back to None.
        BroadcastManager.Broadcast<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Seafood);

        BeginBuy();
    }

    protected override void BeginBuy()
    {
        base.BeginBuy();

        _seafoodShelves.SetSeafoodSpeed(1f);
        _seafoodShelves.SeafoodBeginMove();

        _stage = EGAMESTEPSTAGE.WaitNetClick;

        _outWaterPlay = false;

        //显示点击引导
        Vector3 netPos = _netMotion.CenterPos;
        Vector3 netScreenPos = _gameCamera.WorldToScreenPoint(netPos);

        // Until the guide is marked done, it is shown directly with -1; afterwards only the
        // automatic effect is scheduled, with 8f and the net's screen position.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSeafoodNetBuy))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSeafoodNetBuy, EGUIDETYPE.Click, -1, netScreenPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSeafoodNetBuy, EGUIDETYPE.Click,
                8f, netScreenPos);
        }
    }

    public override void QuitStep()
    {
        base.QuitStep();
        BroadcastManager.Broadcast<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    /// <summary>
    /// 结束购物
    /// </summary>
    protected override void EndBuy()
    {
        base.EndBuy();

        // MonoBehaviour.Invoke finds the method by name string, so renaming GotoInsideStep breaks
        // this call without a compile error.
        Invoke("GotoInsideStep", 0.5f);
    }

    /// <summary>
    /// 购买和扔掉东西
    /// </summary>
    /// <param name="goods"></param>
    protected override void DoBuy(Goods goods)
    {
        base.DoBuy(goods);

        //先播放购物特效
        goods.DoBuyAnim();
        //关闭碰撞
        goods.SetCollider(false);

        // The stage moves to IsDoAnim only when a flying copy was spawned; BuyAnimOver then
        // restores WaitNetClick.
        GoodsMotion buyGoods = SpawnFlyToUIGoods();
        if (buyGoods != null)
        {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            ObjFlyToShoppingList(buyGoods.gameObject);
        }

        PlaySound(_audioEffectDic["common_click"], true, 1);
    }

    protected override void BuyAnimOver()
    {
        base.BuyAnimOver();

        _stage = EGAMESTEPSTAGE.WaitNetClick;
        _netMotion.SetCollider(true);

        _curBuyGoods = null;

        ShowClickNetEffect();
    }

    public override void OnClick(Vector2 clickPos)
    {
        // 拖曳的时候，不能进行点击操作
        if (!_handleable)
            return;

        base.OnClick(clickPos);

        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitNetClick:
                {
                    if (_netMotion != null && _netMotion.OnClick(clickPos))
                    {
                        // The net's collider is turned off so it cannot be clicked again while
                        // being dragged.
                        _netMotion.SetCollider(false);
                        _stage = EGAMESTEPSTAGE.IsDragControl;
                        PlaySound(_audioEffectDic["seafood_inwater"], true, 1);

                        // The first successful click closes the guide and records it as done;
                        // later clicks only break the pending auto-show.
                        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSeafoodNetBuy))
                        {
                            GuideManager.Instance.CloseGuide();
                            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSeafoodNetBuy, true);
                        }
                        else
                        {
                            GuideManager.Instance.BreakAutoShow(false);
                        }
                    }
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
                {
                    if (_netMotion != null)
                    {
                        _netMotion.OnPress(clickPos);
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
                {
                    if (_netMotion != null)
                    {
                        //鱼网回收
                        NetCatchUp();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 渔网回收
    /// </summary>
    private void NetCatchUp()
    {
        // The catch is detected before the return tween starts, while the net is still at the
        // release point.
        CheckTouchSeafood();

        DoCatchUpAnim();
    }

    /// <summary>
    /// 检测网里是否有商品
    /// </summary>
    private void CheckTouchSeafood()
    {
        // The catch point is converted to screen space because the shelf's hit test takes screen
        // coordinates.
        Vector3 netPos = _gameCamera.WorldToScreenPoint(_netMotion.CatchPos);

        _curBuyGoods = _seafoodShelves.GetTouchSeafood(netPos);

    }

    private void DoCatchUpAnim()
    {
        // This blocks click and drag handling until CatchUpAnimOver, BuyAnimOver or JumpAnimOver
        // sets WaitNetClick again.
        _stage = EGAMESTEPSTAGE.IsDoAnim;

        //装有商品，往上拉
        if (_curBuyGoods != null)
        {
            (_curBuyGoods as SeafoodGoods).MoveWithNet(_netMotion);
        }
        _outWaterPlay = false;
        //鱼网归位动画
        _netMotion.transform.DOScale(Vector3.one, 0.9f).SetEase(Ease.Linear);

        _netMotion.transform.DOMove(_netInitPos.position, 1f).SetEase(Ease.Linear).OnComplete(CatchUpAnimOver)
            .OnUpdate(NetCatchUpUpdate);

    }

    private void NetCatchUpUpdate()
    {
        // Within 0.1 units counts as the surface: with water at y 0, a net at y 0.05 plays the
        // sound, and the flag stops it repeating on later frames.
        if (!_outWaterPlay && Math.Abs(_netMotion.transform.position.y - _waterSurface.y) < 0.1f)
        {
            PlaySound(_audioEffectDic["seafood_outwater"], true, 1);
            _outWaterPlay = true;
        }
    }

    private void CatchUpAnimOver()
    {
        // An empty net returns straight to waiting for a click.
        if (_curBuyGoods == null)
        {
            _netMotion.SetCollider(true);
            _stage = EGAMESTEPSTAGE.WaitNetClick;
            ShowClickNetEffect();
        }
        else
        {
            SeafoodGoods seafoodGoods = _curBuyGoods as SeafoodGoods;
            // Only goods in Buy state are bought; any other catch is released with the error
            // sound.
            if (_curBuyGoods.GoodsState == EGOODSSTATE.Buy)
            {
                Debug.Log("选择正确，飞向清单");
                DoBuy(seafoodGoods);
            }
            else
            {
                seafoodGoods.JumpToWater(_waterPos.position, JumpAnimOver);
                PlaySelectErrorAudio();
            }
        }
    }

    private void JumpAnimOver()
    {
        _stage = EGAMESTEPSTAGE.WaitNetClick;
        _netMotion.SetCollider(true);

        (_curBuyGoods as SeafoodGoods).ResetParent();
        (_curBuyGoods as SeafoodGoods).BeginMove();

        _curBuyGoods = null;

        ShowClickNetEffect();

    }

    /// <summary>
    /// 展示点击渔网引导
    /// </summary>
    private void ShowClickNetEffect()
    {
        Vector3 netPos = _netMotion.CenterPos;
        Vector3 netScreenPos = _gameCamera.WorldToScreenPoint(netPos);
        GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSeafoodNetBuy, EGUIDETYPE.Click,
            8f, netScreenPos);
    }

    /// <summary>
    /// 加载渔网
    /// </summary>
    /// <param name="loadItem"></param>
    private void LoadNetDone(AssetItem loadItem)
    {
        // On success, the first asset of the item is instantiated and its NetMotion is placed at
        // the NetPos anchor.
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _netMotion =
                GameObject.Instantiate((GameObject)loadItem.AssetObjectDic[loadItem.AssetNameList[0]])
                    .GetComponent<NetMotion>();
            _netInitPos = _shelvesScene.ArchorDic["NetPos"] as Transform;
            _netMotion.transform.SetParent(_netInitPos);
            _netMotion.transform.ResetLocal();

            _waterPos = _shelvesScene.ArchorDic["WaterPos"] as Transform;
            // InitY comes from the underwater anchor's height.
            _netMotion.InitY = _waterPos.position.y;

            Transform leftTrans = _shelvesScene.ArchorDic["NetLeftPos"] as Transform;
            Transform rightTrans = _shelvesScene.ArchorDic["NetRightPos"] as Transform;
            Transform frontTrans = _shelvesScene.ArchorDic["NetFrontPos"] as Transform;
            Transform backTrans = _shelvesScene.ArchorDic["NetBackPos"] as Transform;
            // The net uses the same axis mapping as the fish area: z for left/right and x for
            // front/back.
            _netMotion.SetBoundary(leftTrans.position.z, rightTrans.position.z, frontTrans.position.x,
                backTrans.position.x);


            // The counter is decremented on both branches so Prepare's wait loop can finish; on
            // failure `_netMotion` stays null.
            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载渔网失败");
            _needLoadResCount--;
        }
    }
}
