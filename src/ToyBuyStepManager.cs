/*
 * Runs the toy purchase step. Prepare takes the customer, builds the goods lists from that
 * customer's toy shopping list, loads the scene and audio, and then waits for the pending-resource
 * counter to reach zero. BeginBuy fills and starts the turntable, animates the button and waits in
 * WaitPushBtnClick. A ray hit on a ThreeDBtnMotion plays the hand and button animations and then
 * invokes Check after a delay. Check either buys the pushed-out goods or resets the turntable, the
 * button and the hint for another try.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

//玩具 购买
public class ToyBuyStepManager : BuyStepManager
{
    string[] _audioEffect = new string[]
    {
        "common_click","bad_drop"
    };

    ToyShelves _toyShelves;
    Transform _centerPos;

    public override IEnumerator Prepare(object customPar = null)
    {
        // customPar is cast straight to Customer, so Prepare expects a Customer argument.
        _curCustomer = (Customer)customPar;

        if (_shelves == null)
        {
            var shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Toy);
            _toyShelves = new ToyShelves(shelvesData);
            _shelves = _toyShelves;
        }
        var shoppiingList = _curCustomer.GetShoppingList(ESHELVESTYPE.Toy);
        _toyShelves.SetRandomGoodsList(shoppiingList);
        _toyShelves.SetBuyGoodsList(shoppiingList);
        yield return LoadShelvesScene("gameobject/toy", new string[] { "Toy" });
        _toyShelves.InitMotion(LoadShelves(ESHELVESTYPE.Toy));
        yield return SetAllGoodsShow();


        AssetItem audioAssetItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter is raised before Load starts, so the loop below waits for the audio
        // callback.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(audioAssetItem);

        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();
        //摄像机
        Transform planeCamera = _shelvesScene.ArchorDic["BuyCamera"] as Transform;
        _gameCamera.transform.position = planeCamera.position;
        _gameCamera.transform.rotation = planeCamera.rotation;
        Camera pc = planeCamera.GetComponent<Camera>();
        _gameCamera.fieldOfView = pc.fieldOfView;

        // Filters the shopping list UI to toys for the length of the step. QuitStep resets the
        // filter to None.
        BroadcastManager.Broadcast<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Toy);
        BeginBuy();
    }

    public override void QuitStep()
    {
        base.QuitStep();
        BroadcastManager.Broadcast<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    protected override void BeginBuy()
    {
        base.BeginBuy();

        // Cell colliders are switched off, so during this step goods are reached through the
        // turntable and not by clicking cells.
        _toyShelves.SetCellCollider(false);
        //玩具零食 一次性生成所有
        _toyShelves.PutGoodsToTurntable();
        _toyShelves.AddRigdbodyToGoods();

        //播放转台动画
        _toyShelves.StartTurntable();

        //转台开始动画
        _toyShelves.PlayBtnBreathAni();

        _stage = EGAMESTEPSTAGE.WaitPushBtnClick;

        Vector3 gesturePos = _toyShelves.GetBtnGuidePos();
        Vector3 gesturePosSP = _gameCamera.WorldToScreenPoint(gesturePos);
        // The first time, the click guide is shown with no timeout. After it has been completed,
        // only an 8-second hint is set.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickToyBtn))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickToyBtn, EGUIDETYPE.Click, -1, gesturePosSP);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickToyBtn, EGUIDETYPE.Click, 8f, gesturePosSP);
        }
    }

    //点击 按钮
    public override void OnClick(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }

        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitPushBtnClick:
                Vector3 hitpos = Vector3.zero;
                // Only a ray hit whose Transform carries a ThreeDBtnMotion counts as a button
                // press. Other hits are ignored.
                Transform hitTransform = CommonUtil.RayHitTransform(clickPos, ref hitpos);
                if (hitTransform != null)
                {
                    if (hitTransform.GetComponent<ThreeDBtnMotion>() != null)
                    {
                        OnBtnYesClick();
                    }
                }
                break;
        }
    }

    void OnBtnYesClick()
    {
        CloseClickGuide();

        // IsDoAnim blocks further button clicks until Check has run.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        var touchObj = _toyShelves.PlayHandAni();
        // The button animation gets half the hand time per leg. If PlayHandAni returned 1.2, the
        // button would move for 0.6 seconds each way and Check would fire at 1.7 seconds.
        _toyShelves.PlayBtnClickAni(touchObj/2);
        touchObj += 0.5f;
        // Calls Check by name, so that method name must stay as it is.
        this.Invoke("Check", touchObj);
        GameStepBase.PlaySound(_audioEffectDic["common_click"]);
    }

    void Check()
    {
        Goods goods = _toyShelves.GetPushOutGoods();
        // Null goods or goods not in the Buy state count as a miss. The turntable, the breathing
        // button and an 8-second click hint are then restored.
        if (goods!=null&&goods.GoodsState == EGOODSSTATE.Buy)
        {
            GameStepBase.PlaySound(_audioEffectDic["bad_drop"]);
            DoBuy(goods);
        }
        else
        {
            PlaySelectErrorAudio();
            _curBuyGoods = null;
            _toyShelves.ResetGoodsPos();
            _toyShelves.PlayBtnBreathAni();

            _stage = EGAMESTEPSTAGE.WaitPushBtnClick;
            Vector3 gesturePos = _toyShelves.GetBtnGuidePos();
            Vector3 gesturePosSP = _gameCamera.WorldToScreenPoint(gesturePos);

            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickToyBtn, EGUIDETYPE.Click, 8f, gesturePosSP);
        }
    }

    protected override void DoBuy(Goods goods)
    {
        base.DoBuy(goods);
        goods.DoBuyAnim();

        //飞向购物单
        GoodsMotion flyGoods = SpawnFlyToUIGoods();
        // The stage is set to IsDoAnim only when a flying copy was spawned. Otherwise the stage is
        // left as it was.
        if (flyGoods != null)
        {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            ObjFlyToShoppingList(flyGoods.gameObject);
        }
    }


    protected override void EndBuy()
    {
        base.EndBuy();
        this.Invoke("GotoInsideStep", 0.5f);
    }

    private void CloseClickGuide()
    {
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickToyBtn))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickToyBtn, true);
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
    }
}
