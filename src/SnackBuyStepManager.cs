/*
 * Runs the snack-buying step, driven by _stage. A cell click in WaitCellClick asks the shelves to
 * fill a jar, and CheckJarFull either returns to waiting for cells or, once the jar is full, moves
 * it to the center, drops its cover and waits for a jar click. That click buys the goods and flies
 * the jar to the shopping-list UI, after which BuyAnimOver resets to WaitCellClick. Each guide is
 * shown once with ShowGuide and later only as an 8 s auto-show hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityFramework;

public class SnackBuyStepManager : BuyStepManager
{
    /// <summary>
    /// The only sound loaded here; it plays on a valid cell click and on a jar click through
    /// _audioEffectDic.
    /// </summary>
    private string[] _audioEffect = new string[]
    {
        "common_click"
    };

    private SnackShelves _snackShelves;

    private BuyBag _currentJar;
    public override IEnumerator Prepare(object customPar = null)
    {
        _curCustomer = (Customer)customPar;

        // The SnackShelves is built once from XML data and kept in both fields; later visits reuse
        // it and only refresh its goods lists.
        if (null == _shelves)
        {
            ShelvesData shelves = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Snack);
            _snackShelves = new SnackShelves(shelves);
            _shelves = _snackShelves;
        }
        ShoppingListData[] shoppingList = _curCustomer.GetShoppingList(ESHELVESTYPE.Snack);
        _snackShelves.SetRandomGoodsList(shoppingList);
        _snackShelves.SetBuyGoodsList(shoppingList);

        yield return LoadShelvesScene("gameobject/snack", new string[] { "SnackBuy" });

        _snackShelves.InitMotion(LoadShelves(ESHELVESTYPE.Snack));
        _snackShelves.ShowAllCellBtns();
        _snackShelves.OnCellBtnClickCallback = OnCellBtnClick;

        yield return SetAllGoodsShow();

        AssetItem loadAudio = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        _needLoadResCount = _needLoadResCount + 1;
        ResourcesManager.Instance.Load(loadAudio);

        // Polls each fixed update until the pending load count, including the audio load added
        // above, is back to zero.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();
        Transform camTrans = (_shelvesScene.ArchorDic["ShelvesCamera"]) as Transform;
        _gameCamera.transform.position = camTrans.position;
        _gameCamera.transform.rotation = camTrans.rotation;
        _gameCamera.fieldOfView = camTrans.GetComponent<Camera>().fieldOfView;
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.Snack);
        BeginBuy();
    }

    public override void QuitStep()
    {
        base.QuitStep();
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, ESHELVESTYPE.None);
    }

    public override void OnClick(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }
        // Only the two waiting stages take input; in IsDoAnim a click falls through and is
        // ignored.
        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitCellClick:
                _snackShelves.CheckCellBtnClick(clickPos);
                break;
            case EGAMESTEPSTAGE.WaitJarClick:
                if (_currentJar.CheckBeClicked(clickPos))
                {
                    OnJarClick(_currentJar);
                }
                break;
        }
    }

    protected override void DoBuy(Goods goods)
    {
        base.DoBuy(goods);
        // The first jar click closes the guide and marks it done; later clicks only break the
        // auto-show hint.
        _stage = EGAMESTEPSTAGE.IsDoAnim;

        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackJar))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSnackJar, true);
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
        MoveJarToUI(_currentJar);
    }

    private void OnCellBtnClick(int index)
    {
        // A cell that is not needed plays the error sound and stays in WaitCellClick.
        if (_snackShelves.CheckNeedBuy(index))
        {
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackBuyBtn))
            {
                GuideManager.Instance.CloseGuide();
                GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSnackBuyBtn, true);
            }
            else
            {
                GuideManager.Instance.BreakAutoShow(false);
            }
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            // The shelves report back through CheckJarFull with the jar being filled.
            _snackShelves.DoBuy(index, CheckJarFull);

            GameStepBase.PlaySound(_audioEffectDic["common_click"]);
        }
        else
        {
            PlaySelectErrorAudio();
        }
    }

    private void CheckJarFull(BuyBag bag)
    {
        _currentJar = bag;
        // A full jar records its goods for the buy and moves to the center; otherwise the step
        // waits for another cell with an 8 s hint.
        if (bag.CheckFull())
        {
            _curBuyGoods = bag.CurrentGoods;
            MoveJarToCenter(bag);
        }
        else
        {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
            Vector3 cellBtnPos = _snackShelves.GetBuyCellBtnPos();
            Vector3 screenPos = _gameCamera.WorldToScreenPoint(cellBtnPos);
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackBuyBtn, EGUIDETYPE.Click, 8f, screenPos);
        }
    }

    private void MoveJarToCenter(BuyBag bag)
    {
        Transform center = (_shelvesScene.ArchorDic["JarCenterPos"]) as Transform;
        bag.PackageGameObj.transform.DOMove(center.position, 0.8f).OnComplete(OnJarMoveOver);
    }

    private void OnJarMoveOver()
    {
        _currentJar.Cover.SetActive(true);
        // The end point is taken in world space before the cover is raised 0.45 in local y, so it
        // drops back to its place over 0.8 s.
        Vector3 endPos = _currentJar.Cover.transform.position;
        Vector3 localPos = _currentJar.Cover.transform.localPosition;
        _currentJar.Cover.transform.localPosition = new Vector3(localPos.x, localPos.y + 0.45f, localPos.z);
        _currentJar.Cover.transform.DOMove(endPos, 0.8f).OnComplete(CoverMoveDone);
    }

    private void CoverMoveDone()
    {
        Vector3 screenPos = _currentJar.PackageGameObj.CenterPos;
        Vector3 pos = _gameCamera.WorldToScreenPoint(screenPos);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackJar))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSnackJar, EGUIDETYPE.Click, -1, pos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackJar, EGUIDETYPE.Click, 8f, pos);
        }
        _stage = EGAMESTEPSTAGE.WaitJarClick;
        // The pulse loops forever; MoveJarToUI kills it with DOKill before the flight.
        _currentJar.PackageGameObj.transform.DOBlendableScaleBy(new Vector3(0.05f, 0.05f, 0.05f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnJarClick(BuyBag bag)
    {
        GameStepBase.PlaySound(_audioEffectDic["common_click"]);
        DoBuy(bag.CurrentGoods);
    }

    private void MoveJarToUI(BuyBag bag)
    {
        UIShoppingList done = UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList) as UIShoppingList;
        // If the shopping-list UI is not loaded, the jar is not moved and BuyAnimOver is not
        // scheduled.
        if (null != done)
        {
            bag.PackageGameObj.transform.DOKill();
            CommonUtil.GameObjectToUI(done.GetShoppingListTargetTrans(bag.CurrentGoods.GoodsName).position, bag.PackageGameObj.transform.position, bag.PackageGameObj.gameObject, new Vector3(600f, 600f, 600f));
            bag.PackageGameObj.transform.eulerAngles = new Vector3(0f, -90f, 0f);
            float time = done.ObjFlyToShoppingList(bag.PackageGameObj.gameObject);
            // Shrinking ends 0.02 s before the flight time, so the scale is final when BuyAnimOver
            // runs at that time.
            bag.PackageGameObj.transform.DOScale(new Vector3(250f, 250f, 250f), time - 0.02f).SetEase(Ease.Linear);
            StartCoroutine(WaitSomeSecond(time, BuyAnimOver));
        }
    }

    protected override void BeginBuy()
    {
        base.BeginBuy();
        _stage = EGAMESTEPSTAGE.WaitCellClick;
        Vector3 cellBtnPos = _snackShelves.GetBuyCellBtnPos();
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(cellBtnPos);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackBuyBtn))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSnackBuyBtn, EGUIDETYPE.Click, -1, screenPos);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackBuyBtn, EGUIDETYPE.Click, 8f, screenPos);
        }
    }

    protected override void BuyAnimOver()
    {
        // The jar is cleared before the base handler runs.
        _stage = EGAMESTEPSTAGE.WaitCellClick;
        _currentJar = null;
        base.BuyAnimOver();
        Vector3 cellBtnPos = _snackShelves.GetBuyCellBtnPos();
        Vector3 screenPos = _gameCamera.WorldToScreenPoint(cellBtnPos);
        GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackBuyBtn, EGUIDETYPE.Click, 8f, screenPos);
    }

    protected override void EndBuy()
    {
        base.EndBuy();
        // Moves to the inside step 0.5 s after buying ends.
        Invoke("GotoInsideStep", 0.5f);
    }
}
