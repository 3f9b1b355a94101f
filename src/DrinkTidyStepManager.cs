/*
 * Runs the drink-shelf tidy step in two phases. First the player drags a scanner over shelf cells.
 * Each scanned cell that holds discard-state goods throws those goods to the trash and puts copies
 * into the barrow. When every discard cell has been scanned and every throw has landed, the
 * scanner is destroyed, the trash moves out and the barrow moves in, and the player drags the
 * barrow goods back onto the shelf. Prepare must complete before BeginStep, because it loads the
 * scanner, trash, barrow and sounds through callbacks and waits on _needLoadResCount. Input is
 * routed by _stage either to the scanner or to the picked goods in _curGoods.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

//饮料整理环节
public class DrinkTidyStepManager : TidyStepManager
{
    /// <summary>
    /// Set by DoGrounding and cleared in GroundingGoodsUp; while it is non-null, drag input in
    /// IsDragControl goes to this goods instead of the scanner.
    /// </summary>
    private DrinkGoods _curGoods;                                           //当前选择的货物

    /// <summary>
    /// Loaded from sound/effect in Prepare; DiscardAnimOver and GroundingGoodsUp read
    /// _audioEffectDic using these same names.
    /// </summary>
    private string[] _audioEffect = new string[] { "bad_drop", "common_click" };

    /// <summary>
    /// Captured in LoadTrashDone from the trash's first child after it is placed; thrown goods
    /// slide to one unit past its x, then jump onto it.
    /// </summary>
    private Vector3 _discardPos;                               //垃圾桶位置
    private Transform _trash;                                           //垃圾桶，最终放置废品的地方
    private Transform _barrow;                                          //购物车

    private ScannerMotion _scanner;                                     //扫描
    private DrinkShelves _drinkShelves;                                 //货架
    /// <summary>
    /// Meshes still flying to the trash: raised by GroupMeshCnt when DiscardOneGoods starts, and
    /// lowered by one per landing in DiscardAnimOver.
    /// </summary>
    private int _discardGoodsCnt;                                       //扔出去的货物数量
    /// <summary>
    /// Filled in BeginStep and shrunk by ScannerTouchCell; its first entry is the target of the
    /// scanner drag guide.
    /// </summary>
    private List<int> _noScannerCell;                                   //没扫描的货架位置

    private Transform _doneEffect;
    /// <summary>
    /// Local position of barrow slot 0; GetGoodsPosInBarrow offsets from it.
    /// </summary>
    private Vector3 _goodsPosInBarrow;                                  //货物在购物车的位置
    private int _goodsPosInBarrowIndex;                                 //货物在购物车的格子下标
    #region Override methods
    /// <summary>
    /// Builds the shelves once and reshuffles their goods on every call. It then loads the shelf
    /// scene and starts loading any scanner, trash or barrow that does not exist yet, plus the
    /// sounds on every call, and returns only when all load callbacks have run.
    /// </summary>
    public override IEnumerator Prepare(object customPar = null)
    {
        // _shelves and _drinkShelves hold the same object, one typed as the base shelves and one
        // as DrinkShelves.
        if (_shelves == null)
        {
            ShelvesData data = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Drink);
            _drinkShelves = new DrinkShelves(data);
            _shelves = _drinkShelves;
        }

        _drinkShelves.SetRandomGoodsList();
        _drinkShelves.SetTidyGoodsList();

        yield return LoadShelvesScene("gameobject/drink", new string[] { "Drink" });

        _drinkShelves.InitMotion(LoadShelves(ESHELVESTYPE.Drink));     //初始化货物的表现（创建，隐藏），适配不同的场景初始化
        _drinkShelves.HideDoor();                                      //隐藏所有货位的门
        _drinkShelves.ShowStepIceFog();                                //显示雾气
        yield return SetAllGoodsShow();                                //显示要整理的货位上的货物

        if (_scanner == null)
        {
            AssetItem asset = new AssetItem("gameobject/scanner", new string[] { "Scanner" })
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadScannerDone);

            // Each load raises the counter before it starts, and its Load*Done callback lowers it
            // on both success and failure, so the wait loop below still ends when a load fails.
            _needLoadResCount++;
            ResourcesManager.Instance.Load(asset);
        }

        if (_trash == null)
        {
            AssetItem asset = new AssetItem("gameobject/trash", new string[] { "trash" })
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadTrashDone);

            _needLoadResCount++;
            ResourcesManager.Instance.Load(asset);
        }

        if (_barrow == null)
        {
            AssetItem asset = new AssetItem("gameobject/flatcar", new string[] { "Flatcar" })
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadBarrowDone);

            _needLoadResCount++;
            ResourcesManager.Instance.Load(asset);
        }

        AssetItem assetAudio = new AssetItem("sound/effect", _audioEffect)
                .SetHotUpdate(true)
                .SetFinishCallBack(LoadAudioEffectDone);

        _needLoadResCount++;
        ResourcesManager.Instance.Load(assetAudio);


        // Anchors in ArchorDic come from the scene loaded above, so this lookup must come after
        // LoadShelvesScene.
        Transform sPostion = _shelvesScene.ArchorDic["CharacterPos"] as Transform;
        _shopowner = CharacterCache.Instance.GetShopowner(sPostion);

        // Polls once per fixed update until every load callback has lowered the counter back to
        // zero.
        while (_needLoadResCount != 0)                                 //若从场景加载了商店或者货架，但是还没加载完，则等待加载完成
        {
            yield return new WaitForFixedUpdate();
        }

        // The Recover anchor object is switched on in GroundingGoodsUp once all goods are back on
        // the shelf.
        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();

        _discardGoodsCnt = 0;
        // The list is copied, so removing scanned cells in ScannerTouchCell does not change what
        // the shelves return.
        _noScannerCell = new List<int>(_drinkShelves.GetDiscardIndex());

        Transform cameraPos = _shelvesScene.ArchorDic["TidyCamera"] as Transform;
        _gameCamera.transform.position = cameraPos.position;                            //设置步骤的相机参数
        _gameCamera.transform.rotation = cameraPos.rotation;
        // Position, rotation and field of view all come from the TidyCamera anchor and its Camera
        // component.
        _gameCamera.fieldOfView = cameraPos.GetComponent<Camera>().fieldOfView;

        // BeginTidy reads _noScannerCell[0], so the list must be filled before this call.
        BeginTidy();                                                                    //开始整理的方法，若是初次进游戏，可以在这儿展示整理步骤中的引导动画。
    }

    public override void OnClick(Vector2 clickPos)
    {
        // While input is disabled, the click is dropped entirely, including base.OnClick.
        if (!_handleable)
        {
            return;
        }

        base.OnClick(clickPos);
        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitGroundingObjClick:                          //等待点击可以归位的货物
                _shelves.OnGroundingGoodsClick(clickPos);
                break;

            case EGAMESTEPSTAGE.WaitScannerClick:
                // True only when the ray hits this scanner; the scanner also records its start
                // position and screen depth at that moment.
                if (_scanner.OnClick(clickPos))
                {
                    _scanner.SetCollider(false);                        //手指开始拖动扫描仪时，关闭扫描仪的碰撞，不会阻挡当前拖动的扫描仪焦点。
                    _stage = EGAMESTEPSTAGE.IsDragControl;

                    // On the first drag the guide is closed and marked done; after that, only the
                    // repeating hint is interrupted.
                    if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragDrinkScanner))
                    {
                        GuideManager.Instance.CloseGuide();
                        GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragDrinkScanner, true);
                    }
                    else
                    {
                        GuideManager.Instance.BreakAutoShow(false);      //打破引导手指的自动随机指引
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
                // _curGoods is only set during the grounding phase, so during scanning every press
                // moves the scanner.
                if (_curGoods != null)
                {
                    _curGoods.OnPress(clickPos);
                }
                else
                {
                    if (_scanner != null)
                    {
                        _scanner.OnPress(clickPos);
                        // Checked on every press update, so a cell counts as scanned as soon as
                        // the scanner passes over it mid-drag.
                        ScannerTouchCell();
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
                if (_curGoods != null)                  //首先判断是否有选中货物
                {
                    _curGoods.OnUp(clickPos);
                    // GroundingGoodsUp also sets this stage and clears _curGoods.
                    _stage = EGAMESTEPSTAGE.WaitGroundingObjClick;
                }
                else
                {
                    if (_scanner != null)                   //点击了扫描仪了。
                    {
                        // Turns the collider back on after OnClick disabled it, so the scanner can
                        // be grabbed again; OnUp snaps it back to its start position.
                        _scanner.SetCollider(true);
                        _scanner.OnUp(clickPos);
                        _stage = EGAMESTEPSTAGE.WaitScannerClick;

                        // Restarts the repeating drag hint from the scanner to the next unscanned
                        // cell; when every cell is scanned, no hint is set.
                        if (_noScannerCell.Count > 0)
                        {
                            Vector3 scannerPos = _scanner.CenterPos;
                            Vector3 noScannerPos = _drinkShelves.GetCell(_noScannerCell[0]);           //取出第一个未扫描的cell位置，显示引导手指用。

                            Vector3 screenScannerPos = _gameCamera.WorldToScreenPoint(scannerPos);
                            Vector3 screenNotScannerPos = _gameCamera.WorldToScreenPoint(noScannerPos);
                            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragDrinkScanner, EGUIDETYPE.Drag, 8, screenScannerPos, screenNotScannerPos, 1f);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Resets the barrow slots and opens the scan phase. It indexes _noScannerCell[0] without a
    /// check, so it needs at least one discard cell.
    /// </summary>
    protected override void BeginTidy()
    {
        base.BeginTidy();

        _goodsPosInBarrowIndex = 0;
        _goodsPosInBarrow = new Vector3(0.6f, 2f, 1f);

        _scanner.SetBreath(true);
        _stage = EGAMESTEPSTAGE.WaitScannerClick;
        _shopowner.PlayTalk(ETALKINDEX.One);
        PlaySound("sound/maoxiaoshuai", "tidy_drink_d");

        Vector3 scannerPos = _scanner.CenterPos;
        Vector3 noScannerPos = _drinkShelves.GetCell(_noScannerCell[0]);           //取出第一个未扫描的cell位置，显示引导手指用。

        Vector3 screenScannerPos = _gameCamera.WorldToScreenPoint(scannerPos);
        Vector3 screenNotScannerPos = _gameCamera.WorldToScreenPoint(noScannerPos);

        // A false state means this guide has not been completed yet, so the full guide is shown;
        // otherwise only the repeating hint is set.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragDrinkScanner))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragDrinkScanner, EGUIDETYPE.Drag, -1, screenScannerPos, screenNotScannerPos, EGESTURESHOWTYPE.Normal);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragDrinkScanner, EGUIDETYPE.Drag, 8, screenScannerPos, screenNotScannerPos, 1f);
        }

        UIManager.Instance.OpenUI(EUITYPE.BtnReturn, OnUIBtnReturnOpen);
    }

    protected override void EndTidy()
    {
        base.EndTidy();

        UIManager.Instance.CloseUI(EUITYPE.BtnReturn);
        // Invoke looks GotoInsideStep up by name after one second, so renaming that method breaks
        // this call without a compile error.
        Invoke("GotoInsideStep", 1f);
    }
    #endregion

    /// <summary> 扔出去的货物，先在购物车添加一份新货物 </summary>
    protected override void DoDiscard(Goods goods)
    {
        // For each mesh in the goods group, it creates a copy with the same data and shelf index
        // in the next barrow slot. Each copy has a rigidbody, is wired to the grounding click and
        // release handlers, and is registered with the shelves. The original goods is then thrown
        // to the trash.
        base.DoDiscard(goods);

        for (int i = 0; i < goods.GroupMeshCnt; i++)
        {
            DrinkGoods anotherGoods = new DrinkGoods(goods.Data);
            anotherGoods.InShelvesIndex = goods.InShelvesIndex;

            SpawnGroundingGoods(anotherGoods);
            anotherGoods.AddRigidbody();
            anotherGoods.SetGroundingPos(_barrow.transform, GetGoodsPosInBarrow());
            // Moves to the next slot after each copy; GetGoodsPosInBarrow wraps the index at 12.
            _goodsPosInBarrowIndex++;
            anotherGoods.GoodsOnClick = DoGrounding;
            anotherGoods.GoodsOnUp = GroundingGoodsUp;
            _shelves.AddNewGroundingGoods(anotherGoods);
        }

        StartCoroutine(DiscardOneGoods(goods));
    }

    /// <summary> 获取货物在购物车的位置 </summary>
    private Vector3 GetGoodsPosInBarrow()
    {
        // Twelve slots in three rows of four; a 13th copy reuses slot 0.
        if (_goodsPosInBarrowIndex >= 12)
        {
            _goodsPosInBarrowIndex = 0;
        }

        // Example: index 6 gives 6/4=1, so x moves by -0.6, and 6%4=2, so z moves by -1.2; the
        // result is (0, 2, -0.2).
        float offsetX = -0.6f * (_goodsPosInBarrowIndex / 4);
        float offsetZ = -0.6f * (_goodsPosInBarrowIndex % 4);
        return _goodsPosInBarrow + new Vector3(offsetX, 0, offsetZ);
    }

    /// <summary> 扫描仪碰到货架上的cell时 </summary>
    private void ScannerTouchCell()
    {
        // A negative index means no cell was hit. Cells not in the list are ignored, so each
        // discard cell is handled once.
        int cellIndex = _drinkShelves.ScannerPosTouchCell(_scanner.ScannerPos, _scanner.ScannerFowardPos);
        if (cellIndex < 0 || !_noScannerCell.Contains(cellIndex))
        {
            return;
        }

        // The cell is marked scanned before its goods are checked, so a cell whose goods are not
        // in Discard state is still counted as done.
        _noScannerCell.Remove(cellIndex);
        Goods needDrop = _drinkShelves.GetGoodsFromCellIndex(cellIndex);
        if (needDrop != null && needDrop.GoodsState == EGOODSSTATE.Discard)
        {
            DoDiscard(needDrop);
        }
    }

    private IEnumerator DiscardOneGoods(Goods goods)
    {
        // The whole group is counted up front, so CheckDiscardGoodsDone cannot see zero while
        // later meshes of this group are still to be spawned.
        _discardGoodsCnt += goods.GroupMeshCnt;
        for (int i = 0; i < goods.GroupMeshCnt; i++)
        {
            goods.DoDiscardAnim();
            GoodsMotion motion = SpwanDiscardGoods(goods);
            // Moves the Single child's local offset onto the spawned root and zeroes the child, so
            // the root starts where the mesh appeared.
            Transform singleMesh = motion.transform.Find("Single");
            motion.transform.localPosition = singleMesh.transform.localPosition;
            singleMesh.transform.localPosition = Vector3.zero;
            // Slides for 0.5 s to one unit past the trash's x, then jumps onto _discardPos;
            // DiscardAnimOver runs on landing.
            motion.transform.DOMoveX(_discardPos.x + 1f, 0.5f).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    DiscardGoodsJumpAnim(motion.transform, _discardPos, 1, 1, DiscardAnimOver);
                });

            yield return new WaitForSeconds(0.3f); //扔的货架，新创建物体有延迟。
        }
    }

    /// <summary> 扔一个货物动画结束 </summary>
    private void DiscardAnimOver()
    {
        // Called once per landed mesh, matching the per-mesh increase in DiscardOneGoods.
        _discardGoodsCnt--;
        PlaySound(_audioEffectDic["bad_drop"], true, 1);
        CheckDiscardGoodsDone();
    }

    /// <summary> 点击货物 </summary>
    protected override void DoGrounding(Goods goods)
    {
        base.DoGrounding(goods);

        // Picking goods switches input to drag mode, with presses and releases going to this
        // goods.
        _stage = EGAMESTEPSTAGE.IsDragControl;
        _curGoods = goods as DrinkGoods;
        _drinkShelves.ShowFlashGoods(_curGoods.GoodsName);
        // Turned on while dragging and back off in GroundingGoodsUp.
        _drinkShelves.SetRigidbody(true);

        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragDrinkGrounding))
        {
            GuideManager.Instance.CloseGuide();
        }
        else
        {
            GuideManager.Instance.BreakAutoShow(false);
        }
    }

    private void GroundingGoodsUp(Vector3 goodsPos)
    {
        // The stage is reset even when no goods is picked.
        _stage = EGAMESTEPSTAGE.WaitGroundingObjClick;
        if (_curGoods == null)
        {
            return;
        }

        _drinkShelves.RemoveFlashGoods();
        // The collider stays off when the goods is placed, and is turned back on only when it
        // returns to the barrow.
        _curGoods.SetCollider(false);
        bool checkSameGoods = false;
        bool result = _shelves.GroundingOneGoods(goodsPos, _curGoods.InShelvesIndex, ref checkSameGoods);  //首先尝试放在原来的位置
        if (!result)
        {
            // Fallback target: a cell holding goods with the same name, other than the goods' own
            // shelf index.
            int newCellIndex = _drinkShelves.GetSameNameGoodsCellIndex(_curGoods.GoodsName, _curGoods.InShelvesIndex);
            result = _shelves.GroundingOneGoods(goodsPos, newCellIndex, ref checkSameGoods);       //第一次未找到时，继续判断货架上是否有对应的商品，放置到同类货物的位置上
        }

        if (result)
        {
            _curGoods.GoodsState = EGOODSSTATE.Normal;
            _curGoods.DestroyGoodsMotion();
            PlaySound(_audioEffectDic["common_click"], true, 1);

            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragDrinkGrounding))
            {
                GuideManager.Instance.CloseGuide();
                GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragDrinkGrounding, true);
            }
        }
        else
        {
            _curGoods.SetCollider(true);
            _curGoods.ResetGroundingPos();
            // GroundingOneGoods sets checkSameGoods; only then does a failed drop play the error
            // sound and the head shake.
            if (checkSameGoods)
            {
                PlaySelectErrorAudio();
                _shopowner.PlayShakeHead();
            }

            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragDrinkGrounding))
            {
                GuideManager.Instance.ResumeDragGuide();
            }
        }

        // Cleared on both success and failure, so the next press cannot move this goods.
        _curGoods = null;
        _drinkShelves.SetRigidbody(false);
        // When every goods is back, input stops for the ending; otherwise the drag hint is
        // scheduled through WaitSomeSecond with 5.
        if (_shelves.CheckGroundingAllDone())
        {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            _doneEffect.gameObject.SetActive(true);
            ShopownerPlayEndingAnim();
            PlayTidyDoneShopownerAudio();
            PlayTidyDoneEffectAudio();
        }
        else
        {
            StartCoroutine(WaitSomeSecond(5, ShowAutoDrag));
        }
    }

    /// <summary> 展示货物拖动的引导</summary>
    private void ShowAutoDrag()
    {
        // The hint runs from the shelves' grounding start position to its end position, both
        // converted to screen points.
        Vector3 startPos = _drinkShelves.GetGroundingStartPos();
        Vector3 endPos = _drinkShelves.GetGroundingEndPos();

        Vector3 screenStartPos = _gameCamera.WorldToScreenPoint(startPos);
        Vector3 screenEndPos = _gameCamera.WorldToScreenPoint(endPos);
        GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragDrinkGrounding, EGUIDETYPE.Drag, 8, screenStartPos, screenEndPos, 1f);
    }

    /// <summary> 检查扔的货物是否扔完了 </summary>
    private void CheckDiscardGoodsDone()
    {
        // Both conditions must hold: every throw has landed and every discard cell has been
        // scanned. This check runs only after a landing.
        if (_discardGoodsCnt <= 0 && _noScannerCell.Count <= 0)            //扔的货物，都扔出去了，将扫描仪回收
        {
            Destroy(_scanner.gameObject);
            // IsDoAnim has no case in the input handlers, so clicks and drags do nothing until
            // BarrowInOver opens the grounding phase.
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            // Starts the chain TrashOut, TrashOutOver, BarrowInOver, with each step run from the
            // previous tween's OnComplete.
            TrashOut();
        }
    }

    /// <summary> 垃圾桶出去，小车进入 </summary>
    private void TrashOut()
    {
        Transform outPos = _shelvesScene.ArchorDic["OutPos"] as Transform;
        // Moves the trash linearly over 2 s to the OutPos anchor.
        _trash.DOMove(outPos.position, 2f).SetEase(Ease.Linear).OnComplete(TrashOutOver);
    }

    private void TrashOutOver()
    {
        Transform barrowPos = _shelvesScene.ArchorDic["InPos"] as Transform;
        // Moves the barrow, with the copies made in DoDiscard, linearly over 1 s to the InPos
        // anchor.
        _barrow.transform.DOMove(barrowPos.position, 1f).SetEase(Ease.Linear).OnComplete(BarrowInOver);
    }

    private void BarrowInOver()
    {
        // Opens the grounding phase; goods clicks now reach OnGroundingGoodsClick.
        _stage = EGAMESTEPSTAGE.WaitGroundingObjClick;
        _shopowner.PlayTalk(ETALKINDEX.One);
        PlaySound("sound/maoxiaoshuai", "tidy_drink_g");

        Vector3 startPos = _drinkShelves.GetGroundingStartPos();
        Vector3 endPos = _drinkShelves.GetGroundingEndPos();

        Vector3 screenStartPos = _gameCamera.WorldToScreenPoint(startPos);
        Vector3 screenEndPos = _gameCamera.WorldToScreenPoint(endPos);

        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragDrinkGrounding))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragDrinkGrounding, EGUIDETYPE.Drag, -1, screenStartPos, screenEndPos, EGESTURESHOWTYPE.Normal);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragDrinkGrounding, EGUIDETYPE.Drag, 8, screenStartPos, screenEndPos, 1f);
        }
    }

    private void LoadTrashDone(AssetItem loadItem)
    {
        // On success it instantiates the first asset, parents it at its anchor, resets its local
        // transform and unloads the item. On failure it only logs, so _trash stays null, but the
        // counter is still lowered.
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _trash = GameObject.Instantiate((GameObject)loadItem.AssetObjectDic[loadItem.AssetNameList[0]]).transform;
            Transform parent = _shelvesScene.ArchorDic["TrashPos"] as Transform;
            _trash.SetParent(parent);
            _trash.ResetLocal();
            // Read after parenting and reset, so this is the trash's placed world position.
            _discardPos = _trash.GetChild(0).position;

            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载垃圾桶失败");
            _needLoadResCount--;
        }
    }

    private void LoadBarrowDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _barrow = GameObject.Instantiate((GameObject)loadItem.AssetObjectDic[loadItem.AssetNameList[0]]).GetComponent<Transform>();
            Transform parent = _shelvesScene.ArchorDic["BarrowPos"] as Transform;
            _barrow.transform.SetParent(parent);
            _barrow.ResetLocal();

            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载购物车失败");
            _needLoadResCount--;
        }
    }

    private void LoadScannerDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _scanner = GameObject.Instantiate((GameObject)loadItem.AssetObjectDic[loadItem.AssetNameList[0]]).GetComponent<ScannerMotion>();
            Transform parent = _shelvesScene.ArchorDic["ScannerPos"] as Transform;
            // worldPositionStays is false, so the prefab's own local transform is kept under the
            // anchor; the trash and barrow are reset instead.
            _scanner.transform.SetParent(parent, false);

            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("加载扫描仪失败");
            _needLoadResCount--;
        }
    }
}
