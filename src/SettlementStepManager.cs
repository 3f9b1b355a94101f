/*
 * Runs the checkout step. It loads a settlement scene prefab and sends each clicked barrow package
 * along a tween path: landing point, then scanning point, then end point. It then moves on to cash
 * payment, bill printing and bill cutting. Prepare must finish before BeginStep, because BeginStep
 * reads the scene anchors, cashier and shopowner that loading and Prepare fill in. Clicks are
 * gated by _handleable and by _stage, which tween and animation callbacks advance.
 * _movingGoodsList, _waitingMovingGoodsList and _canMove are shared by the tween callbacks and the
 * resume coroutine, so that every moving package pauses while one is scanned.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using Random = UnityEngine.Random;

public class SettlementStepManager : GameStepBase
{
    private StepScreenArchor _settlementScene;//结算场景
    private AssetItem _loadSettlement;//结算场景资源

    private Transform _landingPoint;//下落点
    private Transform _scanningPoint;//扫描点
    private Transform _endPoint;//结束点

    private CashierMotion _cashier;//收银员
    private CustomerMotion _customer;//顾客
    private ShopownerMotion _shopowner;//店主

    /// <summary>
    /// Packages not yet clicked. It is set from the barrow count in BeginStep and decremented on
    /// each click, so it reaches 0 once every package has left the barrow, not when they finish
    /// moving.
    /// </summary>
    private int _packageCnt;//商品包数量

    /// <summary>
    /// Non-null only between PackageClick and ArrivaLandingPoint; CheckSettlementOver will not
    /// finish while a package is still in its jump.
    /// </summary>
    private PackageGameObj _curJumpPackage;//当前跳动的商品

    /// <summary>
    /// Transforms whose DOTween moves are paused and replayed together; a package is added on
    /// reaching the landing point and removed at the end point.
    /// </summary>
    private List<Transform> _movingGoodsList;//待移动和正在移动的商品

    /// <summary>
    /// Packages that reached the landing point while _canMove was false; their move to the scanning
    /// point starts only in GoodsResumeMoving.
    /// </summary>
    private List<PackageGameObj> _waitingMovingGoodsList;//等待移动的商品
    /// <summary>
    /// False during the 0.5 s scan pause, so new arrivals queue instead of starting a tween after
    /// the pause loop has already run, which that loop would not have paused.
    /// </summary>
    private bool _canMove;

    public override void Init()
    {
        base.Init();
        _movingGoodsList = new List<Transform>();
        _waitingMovingGoodsList = new List<PackageGameObj>();
    }

    public override IEnumerator Prepare(object customPar = null)
    {
        if (_settlementScene == null)
        {
            //加载场景
            if (_loadSettlement == null)
            {
                // Built only while no request is pending; the finish callback LoadSettlementDone
                // decrements _needLoadResCount, and the wait loop below blocks on that count.
                _loadSettlement = new AssetItem("gameobject/settlement", new string[] { "settlement" }).SetHotUpdate(true).
                    SetFinishCallBack(LoadSettlementDone, null, null);
                _needLoadResCount++;
            }
            ResourcesManager.Instance.Load(_loadSettlement);
        }

        // Polls once per physics step until every counted load has reported back through
        // LoadSettlementDone.
        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }

        //获取角色
        Transform point = _settlementScene.ArchorDic["CharacterPos"] as Transform;
        _shopowner = CharacterCache.Instance.GetShopowner(point);

        // The previous step passes its CustomerMotion here; any other type becomes null through
        // the as cast, and BeginStep then skips all package handling.
        _customer = customPar != null ? customPar as CustomerMotion : null;
        Debug.Log("Settlement prepare done");
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Reset);
        UIManager.Instance.CloseUI(EUITYPE.ShoppingList);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.DeactiveInsideScene);
        yield return null;
    }

    /// <summary>
    /// 开始步骤
    /// </summary>
    public override void BeginStep()
    {
        base.BeginStep();
        //添加监听
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.SelectCashPayment, SelectCashPayment);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.SelectMobilePayment, SelectMobilePayment);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.PayCashDone, PayCashDone);
        // Unlike the other three listeners, this one is removed by DestroyScene itself, not by
        // QuitStep.
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.DestorySettlementScene, DestroyScene);//打开结算UI 销毁场景

        // Starts unpaused so the first package that lands moves straight on to the scanning point.
        _canMove = true;
        //相机、结算场景和角色的初始化
        Transform run = _settlementScene.ArchorDic["SettlementCamera"] as Transform;
        Camera cam = run.GetComponent<Camera>();
        // The game camera copies position and field of view from the camera at the
        // SettlementCamera anchor, and takes its rotation from the anchor's localRotation.
        _gameCamera.transform.position = run.position;
        _gameCamera.transform.rotation = run.localRotation;
        _gameCamera.fieldOfView = cam.fieldOfView;
        if (_customer != null)
        {
            _customer.SetMeshActive(true);
            _customer.PlayCustomerAnim(ECUSTOMERANIMTYPE.Idle);
        }

        //ui打开
        UIManager.Instance.OpenUI(EUITYPE.Settlement, UISettlementOpen);

        // With no customer there are no packages, so only the camera, UI and listeners are set up.
        if (_customer == null)
        {
            return;
        }

        //商品包准备
        _packageCnt = _customer.Barrow.Packages.Count;

        // Each package records its start pose so QuitStep can restore it with ResetPos.
        for (int i = 0; i < _customer.Barrow.Packages.Count; i++)
        {
            _customer.Barrow.Packages[i].gameObject.SetActive(true);
            _customer.Barrow.Packages[i].SaveInitPos();
        }

        //手推车移动
        Transform barrowRun = _settlementScene.ArchorDic["BarrowPos"] as Transform;
        _customer.Barrow.SetPos(barrowRun);
        _customer.Barrow.StopAnima();

        //店主讲话
        _shopowner.PlayTalk(ETALKINDEX.One);
        PlaySound("sound/maoxiaoshuai", "settlement_put_goods");

        // OnClick tests packages only in this stage.
        _stage = EGAMESTEPSTAGE.WaitPackageClick;

        // Index 0 is read without a check, so the barrow must hold at least one package here.
        Vector3 pos = _customer.Barrow.Packages[0].CenterPos;
        Vector3 showPos = _gameCamera.WorldToScreenPoint(pos);
        // On first play the full click guide is shown; once PackageClick has recorded the guide
        // state, only an auto-show hint is set up.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickBarrowGoods))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickBarrowGoods, EGUIDETYPE.Click, -1, showPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickBarrowGoods, EGUIDETYPE.Click, 8f, showPos);
        }
    }

    /// <summary>
    /// 退出步骤
    /// </summary>
    public override void QuitStep()
    {
        base.QuitStep();
        //取消监听
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.SelectCashPayment, SelectCashPayment);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.SelectMobilePayment, SelectMobilePayment);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.PayCashDone, PayCashDone);

        UIManager.Instance.CloseUI(EUITYPE.Settlement);

        _movingGoodsList.Clear();
        _waitingMovingGoodsList.Clear();
        if (_customer != null)
        {
            for (int i = 0; i < _customer.Barrow.Packages.Count; i++)
            {
                _customer.Barrow.Packages[i].ResetPos();
            }
        }

        Resources.UnloadUnusedAssets();
    }

    public override void OnClick(Vector2 clickPos)
    {
        // Clicks are ignored until _handleable is true; SelectCashPayment and SelectMobilePayment
        // set it.
        if (!_handleable)
        {
            return;
        }
        base.OnClick(clickPos);

        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitPackageClick:
                // Takes the first package in list order that is still in the barrow and was hit by
                // the click.
                for (int j = 0; j < _customer.Barrow.Packages.Count; j++)
                {
                    if (!_customer.Barrow.Packages[j].BeginMove && _customer.Barrow.Packages[j].CheckBeClicked(clickPos))//当前商品在移动过程中，无法继续操作
                    {
                        PackageClick(_customer.Barrow.Packages[j]);
                        break;
                    }
                }
                break;

            case EGAMESTEPSTAGE.WaitBillClick:
                // Reachable only after SpawnBillDone; CompleteShopping runs when the cut animation
                // calls back.
                if (_cashier.OnClick(clickPos))
                {
                    Debug.Log("剪切小票");
                    _cashier.CutBill(CompleteShopping);
                    PlaySound("sound/effect", "cut_bill", true);
                }
                break;
        }
    }

    /// <summary>
    /// 点击购物包
    /// >设置成operate jump landing state
    /// >destinationPos==landing point pos
    /// </summary>
    /// <param name="pack"></param>
    private void PackageClick(PackageGameObj pack)
    {
        // OnClick handles no case for IsDoAnim, so only one package can be jumping at a time,
        // until ArrivaLandingPoint restores WaitPackageClick.
        _stage = EGAMESTEPSTAGE.IsDoAnim;//将当前阶段设置为正在进行动画
        _curJumpPackage = pack;
        // Physics and the collider are switched off so only the tweens move the package.
        // Reparenting to the scene root detaches it from the barrow, which later drives away.
        pack.SetRigidbodyKinematic(true);
        pack.SetCollider(false);
        pack.transform.SetParent(_settlementScene.transform);

        //动画  无视击打过程中，moveToDestination中其他情况
        pack.BeginMove = true;
        pack.transform.DORotate(Vector3.zero, 0.5f);
        pack.transform.DOScale(new Vector3(pack.CashierScale, pack.CashierScale, pack.CashierScale), 0.4f).SetEase(Ease.Linear);
        // One jump of height 0.5 over 1 s to the landing point; the rotation (0.5 s) and scale
        // (0.4 s) finish during it.
        pack.transform.DOJump(_landingPoint.position, 0.5f, 1, 1).SetEase(Ease.Linear).
            OnComplete(() => { ArrivaLandingPoint(pack); });

        PlaySound("sound/effect", "common_click", true);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickBarrowGoods))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickBarrowGoods, true);
        }
        else
        {
            GuideManager.Instance.BreakAutoShow();
        }

        // Counted down at click time. With 3 packages, the third click sends the barrow to OutPos
        // over 1 s while that package is still jumping.
        _packageCnt--;
        if (_packageCnt <= 0)
        {
            Transform outPos = _settlementScene.ArchorDic["OutPos"] as Transform;
            _customer.Barrow.MoveToPoint(outPos.position, 1f);
        }
    }

    /// <summary>
    /// 到达下落点
    /// >is moving
    /// </summary>
    private void ArrivaLandingPoint(PackageGameObj package)
    {
        _stage = EGAMESTEPSTAGE.WaitPackageClick;
        _curJumpPackage = null;

        _movingGoodsList.Add(package.transform);

        if (!_canMove)
        {
            _waitingMovingGoodsList.Add(package);
        }
        else
        {
            // Duration is distance / 1.2, a constant speed of 1.2 units per second; for example,
            // 3.6 units takes 3 s.
            float time = Vector3.Distance(_scanningPoint.position, package.transform.position);
            package.transform.DOMove(_scanningPoint.position, time / 1.2f).SetEase(Ease.Linear).
                OnComplete(() => { ArriveScanningPoint(package); });
        }

        // Points the delayed hint at the first package still in the barrow. _packageCnt > 0 means
        // one is left, so the loop finds it.
        if (_packageCnt > 0)
        {
            int index = -1;
            for (int i = 0; i < _customer.Barrow.Packages.Count; i++)
            {
                if (!_customer.Barrow.Packages[i].BeginMove)
                {
                    index = i;
                    break;
                }
            }
            Vector3 pos = _customer.Barrow.Packages[index].CenterPos;
            Vector3 showPos = _gameCamera.WorldToScreenPoint(pos);
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickBarrowGoods, EGUIDETYPE.Click, 8f, showPos);
        }
    }

    /// <summary>
    /// 到达扫描点
    /// >pause others moving packages
    /// </summary>
    private void ArriveScanningPoint(PackageGameObj package)
    {
        // These three cashier calls are reversed by GoodsResumeMoving 0.5 s later.
        _cashier.SetFaceImage(true);
        _cashier.SetOutlineImage(false);
        _cashier.SetLaser(true);

        package.SetCollider(true);
        float time = Vector3.Distance(_endPoint.position, package.transform.position);
        package.transform.DOMove(_endPoint.position, time / 1.2f).SetEase(Ease.Linear).
            OnComplete(() => { ArriveEndPoint(package); });

        // This package has been in _movingGoodsList since it landed, so its new end-point tween is
        // paused along with the others.
        GoodsPauseMoving();
    }

    /// <summary>
    /// 到达结束点
    /// </summary>
    private void ArriveEndPoint(PackageGameObj package)
    {
        // Removing the transform before CheckSettlementOver lets the last package end the
        // settlement; turning off kinematic hands the package back to physics.
        _movingGoodsList.Remove(package.transform);
        package.SetRigidbodyKinematic(false);

        CheckSettlementOver();
    }

    /// <summary>
    /// 商品暂停移动  开启协程 延迟暂停 几秒后继续移动
    /// </summary>
    private void GoodsPauseMoving()
    {
        // DOPause on a transform pauses the tweens targeting it, freezing every package between
        // the landing point and the end point.
        for (int i = 0; i < _movingGoodsList.Count; i++)
        {
            _movingGoodsList[i].DOPause();
        }
        _canMove = false;
        _cashier.SetMovingState(false);
        StartCoroutine(GoodsResumeMoving());
    }

    /// <summary>
    /// 商品继续移动
    /// </summary>
    private IEnumerator GoodsResumeMoving()
    {
        // After 0.5 s the paused tweens resume, and queued packages start toward the scanning
        // point with the same distance / 1.2 timing.
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < _movingGoodsList.Count; i++)
        {
            _movingGoodsList[i].DOPlay();
        }

        for (int i = 0; i < _waitingMovingGoodsList.Count; i++)
        {
            PackageGameObj package = _waitingMovingGoodsList[i];
            float time = Vector3.Distance(_scanningPoint.position, package.transform.position);
            package.transform.DOMove(_scanningPoint.position, time / 1.2f).SetEase(Ease.Linear).
                OnComplete(() => { ArriveScanningPoint(package); });
        }
        // Cleared only after all queued tweens are created, because the loop above reads the list
        // by index.
        _waitingMovingGoodsList.Clear();
        _cashier.SetMovingState(true);
        _cashier.SetFaceImage(false);
        _cashier.SetOutlineImage(true);
        _cashier.SetLaser(false);
        _canMove = true;
    }

    /// <summary>
    /// UI结算界面打开
    /// </summary>
    /// <param name="ui"></param>
    private void UISettlementOpen(UIBase ui)
    {
        UISettlement settlement = ui as UISettlement;

        // The money target and the screen position of the shopowner's money effect point are
        // handed to the UI, which places its effect in screen space.
        if (settlement != null)
        {
            settlement.SetTargetPoint(_shopowner.MoneyTargetPos);

            //钱币喷洒点--UI进行定位
            Vector3 screenPos = _gameCamera.WorldToScreenPoint(_shopowner.MoneyEffPos.position);//世界坐标转屏幕坐标
            settlement.SetMoneyPosEffPosition(screenPos);
        }

    }

    /// <summary>
    /// 检查结算是否结束
    /// >当前商品的数量为0 并没有商品在移动&没有正在放下的商品
    /// </summary>
    private void CheckSettlementOver()
    {
        // All three must hold: no unclicked package, no package mid-jump, and none still
        // travelling. The last package finishing its end leg is what normally meets them.
        if (_movingGoodsList.Count <= 0 && _packageCnt <= 0 && _curJumpPackage == null)
        {
            _stage = EGAMESTEPSTAGE.None;
            _cashier.SetMovingState(false);
            _shopowner.PlayGettingCash(ShowMoneyPosEff);

            // Cash payment starts directly here, enabling input and broadcasting the money spawn,
            // without waiting for a SelectCashPayment event.
            SelectCashPayment();
        }
    }

    /// <summary>
    /// 显示金钱喷洒点特效
    /// </summary>
    private void ShowMoneyPosEff()
    {
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISettlement_SetMoneyPosEff, true);
    }

    private void SetPackageRigidbodyKinematic()
    {
        // Freezes every package's physics before WaitQuitStep moves the barrow back.
        for (int i = 0; i < _customer.Barrow.Packages.Count; i++)
        {
            _customer.Barrow.Packages[i].SetRigidbodyKinematic(true);
        }
    }

    /// <summary>
    /// 选择现金支付
    /// </summary>
    private void SelectCashPayment()
    {
        Debug.Log("现金支付");
        _handleable = true;
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISettlement_SpawnMoney);
    }

    /// <summary>
    /// 选择手机支付
    /// </summary>
    private void SelectMobilePayment()
    {
        Debug.Log("手机支付");
        _handleable = true;
    }

    /// <summary>
    /// 现金支付完成
    /// >结算面板关闭，钱币特效关闭，店主动作播放
    /// </summary>
    private void PayCashDone()
    {
        Debug.Log("现金支付完毕");

        // Input stays blocked until SpawnBillDone sets WaitBillClick, after both the shopowner
        // animation and bill printing have called back.
        _stage = EGAMESTEPSTAGE.IsDoAnim;

        BroadcastManager.Broadcast<bool>((ushort)EBROADCASTEVENT_UI.UISettlement_SetMoneyPosEff, false);

        _shopowner.PlayGotCash(SpawnBill);
    }

    /// <summary>
    /// 销毁结算场景
    /// </summary>
    private void DestroyScene()
    {
        // The listener removes itself, so a repeated broadcast does not call Destroy on the scene
        // again.
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.DestorySettlementScene, DestroyScene);
        Destroy(_settlementScene.gameObject);
    }

    /// <summary>
    /// 生成小票－－UI小票面板播放动画
    /// </summary>
    private void SpawnBill()
    {
        Debug.Log("生成小票");

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISettlement_DestroyMoney);

        _cashier.SpawnBill(SpawnBillDone);
        //音频
        PlaySound("sound/effect", "spawn_bill", true);
    }

    /// <summary>
    /// 小票生成动画执行完毕
    /// >播放店主动作，开启提示
    /// </summary>
    private void SpawnBillDone()
    {
        // Opens bill clicks; the guide choice mirrors the package guide in BeginStep, keyed on
        // Guide_ClickBill.
        _stage = EGAMESTEPSTAGE.WaitBillClick;

        PlaySound("sound/maoxiaoshuai", "settlement_get_bill");
        _shopowner.PlayTalk(ETALKINDEX.Three);

        Vector3 pos = _cashier.GetBillPos();
        Vector3 showPos = _gameCamera.WorldToScreenPoint(pos);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickBill))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickBill, EGUIDETYPE.Click, -1, showPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickBill, EGUIDETYPE.Click, 8f, showPos);
        }
    }

    /// <summary>
    /// 完成购物
    /// </summary>
    private void CompleteShopping()
    {
        _stage = EGAMESTEPSTAGE.StepFinish;
        // Invoke by method name runs WaitQuitStep 1 s after the cut callback.
        Invoke(nameof(WaitQuitStep), 1.0f);
    }

    /// <summary>
    /// 等待退出步骤
    /// </summary>
    private void WaitQuitStep()
    {
        SetPackageRigidbodyKinematic();
        // The barrow is put back under the customer's transform, and the customer is passed to the
        // ShoppingDone step as its parameter.
        _customer.Barrow.SetPos(_customer.transform);
        BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.ShoppingDone, _customer);
    }

    #region 资源加载

    /// <summary>
    /// 加载场景
    /// </summary>
    /// <param name="loadItem"></param>
    private void LoadSettlementDone(AssetItem loadItem)
    {
        // Both branches clear the pending request and decrement _needLoadResCount, so Prepare's
        // wait loop ends whether or not loading succeeded.
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            // Instantiates the asset under the first listed name and then unloads the item; every
            // anchor read below comes from this instance.
            GameObject managerObj = Instantiate(loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject);
            managerObj.name = "Settlement";
            managerObj.transform.SetParent(transform);
            managerObj.transform.position = new Vector3(6000, 0.0f, 0.0f);

            _settlementScene = managerObj.GetComponent<StepScreenArchor>();
            ResourcesManager.Instance.UnLoad(loadItem);
            _loadSettlement = null;
            _needLoadResCount--;

            // The tween path anchors are read once here and reused for every package.
            _landingPoint = _settlementScene.ArchorDic["LandingPoint"] as Transform;
            _scanningPoint = _settlementScene.ArchorDic["ScanningPoint"] as Transform;
            _endPoint = _settlementScene.ArchorDic["EndPoint"] as Transform;
            _cashier = _settlementScene.GetComponentInChildren<CashierMotion>(true);//由于cashier开始时隐藏了，导致GetComponent无法获取他的脚本组件，需要开启：true
            _cashier.enabled = true;
            _cashier.SetMovingState(true);
        }
        else
        {
            Debug.LogError("加载结算场景失败");
            _loadSettlement = null;
            _needLoadResCount--;
        }
    }
    #endregion
}
