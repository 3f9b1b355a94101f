/*
 * Runs the fruit tidying step in two phases. First the player clicks shelf goods to discard them
 * into a trash can. Then the player drags each discarded fruit, respawned above a flatcar, back
 * onto the shelves. Prepare builds the FruitShelves once and loads the scene, shelves, trash,
 * flatcar and sounds. It counts each pending load in _needLoadResCount and waits for zero before
 * reading the character and effect anchors. _stage gates input: WaitCellClick sends clicks to
 * shelf cells, WaitGroundingObjClick sends them to grounding goods, IsDragControl passes press and
 * release to the held fruit, and IsDoAnim blocks everything. Finished discards chain the trash-out
 * and flatcar-in tweens, and finished grounding plays the ending.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityFramework;

public class FruitTidyStepManager : TidyStepManager {
    /// <summary>
    /// DiscardAnimOver reads "bad_drop" and GroundingGoodsUp reads "common_click" from
    /// _audioEffectDic by these names.
    /// </summary>
    private string[] _audioEffect = { "bad_drop", "common_click" };

    /// <summary>
    /// The fruit being dragged. DoGrounding sets it, and GroundingGoodsUp clears it whether or not
    /// the drop succeeds.
    /// </summary>
    private FruitGoods _curGoods = null;
    /// <summary>
    /// World position of the trash's first child, set in LoadTrashDone. It is the target of the
    /// discard jump.
    /// </summary>
    private Vector3 _discardPos;

    private Transform _trash;
    private Transform _barrow;
    // fruit special
    private FruitShelves _fruitShelves;
    /// <summary>
    /// The scene's Recover anchor, activated once every fruit is back on the shelves.
    /// </summary>
    private Transform _doneEffect;

    public override IEnumerator Prepare (object customPar = null) {
        // Both fields are assigned together, and only on the first Prepare.
        if (_shelves == null) {
            ShelvesData data = XmlManager.Instance.ShelvesData.GetShelvesData (ESHELVESTYPE.Fruit);
            _fruitShelves = new FruitShelves (data);
            _shelves = _fruitShelves;
        }

        // Null is passed because no customer list applies here. The tidy goods list is built by
        // SetTidyGoodsList instead.
        _fruitShelves.SetRandomGoodsList (null);
        _fruitShelves.SetTidyGoodsList ();
        yield return LoadShelvesScene ("gameobject/fruit", "Fruit");

        _fruitShelves.InitMotion (LoadShelves (ESHELVESTYPE.Fruit));
        _fruitShelves.SetCellClickCallback (OnCellClick);
        yield return SetAllGoodsShow ();

        // The trash and flatcar are loaded only while their fields are null, so the instances are
        // kept across later Prepare calls.
        if (_trash == null) {
            AssetItem trashAsset = new AssetItem ("gameobject/trash", "trash");
            trashAsset.SetHotUpdate (true).SetFinishCallBack (LoadTrashDone);
            _needLoadResCount++;
            ResourcesManager.Instance.Load (trashAsset);
        }

        if (_barrow == null) {
            AssetItem barrowAsset = new AssetItem ("gameobject/flatcar", "Flatcar");
            barrowAsset.SetHotUpdate (true).SetFinishCallBack (LoadBarrowDone);
            _needLoadResCount++;
            ResourcesManager.Instance.Load (barrowAsset);
        }

        AssetItem audioEffectAsset = new AssetItem ("sound/effect", _audioEffect);
        audioEffectAsset.SetHotUpdate (true).SetFinishCallBack (LoadAudioEffectDone);
        _needLoadResCount++;
        ResourcesManager.Instance.Load (audioEffectAsset);

        // Each finish callback decrements the counter on success and failure, so this loop ends
        // even when a load fails.
        while (_needLoadResCount != 0) {
            yield return new WaitForFixedUpdate ();
        }

        // The shopowner is placed at the CharacterPos anchor. Later stages call PlayTalk,
        // PlayShakeHead and the ending animation on it.
        Transform characterArchor = _shelvesScene.ArchorDic["CharacterPos"] as Transform;
        _shopowner = CharacterCache.Instance.GetShopowner (characterArchor);
        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;
    }

    public override void BeginStep () {
        base.BeginStep ();

        // Same camera setup as the buy step, but from the TidyCamera anchor.
        Transform cameraArchor = _shelvesScene.ArchorDic["TidyCamera"] as Transform;
        _gameCamera.transform.position = cameraArchor.position;
        _gameCamera.transform.rotation = cameraArchor.rotation;
        _gameCamera.fieldOfView = cameraArchor.GetComponent<Camera> ().fieldOfView;

        BeginTidy ();
    }

    public override void OnClick (Vector2 clickPos) {
        if (!_handleable) {
            return;
        }

        base.OnClick (clickPos);
        switch (_stage) {
            case EGAMESTEPSTAGE.WaitCellClick:
                _shelves.OnClick (clickPos);
                break;
            // In DoDiscard each grounding fruit gets DoGrounding as its GoodsOnClick and
            // GroundingGoodsUp as its GoodsOnUp.
            case EGAMESTEPSTAGE.WaitGroundingObjClick:
                _shelves.OnGroundingGoodsClick (clickPos);
                break;
        }
    }
    public override void OnPress (Vector2 clickPos) {
        base.OnPress (clickPos);
        // Press and release matter only while dragging a held fruit. Both are ignored before
        // DoGrounding picks one.
        if (_stage == EGAMESTEPSTAGE.IsDragControl && _curGoods != null) {
            _curGoods.OnPress (clickPos);
        }
    }
    public override void OnTouchUp (Vector2 clickPos) {
        base.OnTouchUp (clickPos);
        if (_stage == EGAMESTEPSTAGE.IsDragControl && _curGoods != null) {
            // The collider is turned off on release. GroundingGoodsUp turns it back on only when
            // the drop fails.
            _curGoods.SetCollider (false);
            _curGoods.OnUp (clickPos);
        }
    }

    protected override void BeginTidy () {
        base.BeginTidy ();

        _stage = EGAMESTEPSTAGE.WaitCellClick;
        _shopowner.PlayTalk (ETALKINDEX.Two);
        PlaySound ("sound/maoxiaoshuai", "tidy_fruit_d", false);

        // The guide points at the next shelf cell still in the Discard state.
        Vector3 pos = _fruitShelves.GetShowGuideCell (EGOODSSTATE.Discard);
        Vector3 screenPos = _gameCamera.WorldToScreenPoint (pos);
        if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_ClickFruitDiscard)) {
            GuideManager.Instance.ShowGuide (EGUIDENAME.Guide_ClickFruitDiscard, EGUIDETYPE.Click, -1, screenPos);
        } else {
            GuideManager.Instance.SetAutoShowEffect (EGUIDENAME.Guide_ClickFruitDiscard, EGUIDETYPE.Click, 8.0f, screenPos);
        }

        // The return button is open for the whole tidy phase, and EndTidy closes it again.
        UIManager.Instance.OpenUI (EUITYPE.BtnReturn, OnUIBtnReturnOpen);
    }

    protected override void EndTidy () {
        base.EndTidy ();

        UIManager.Instance.CloseUI (EUITYPE.BtnReturn);
        // Called by name after 1.0s. QuitStep's CancelInvoke drops the call if the step quits
        // first.
        Invoke ("GotoInsideStep", 1.0f);
    }

    protected override void DoDiscard (Goods goods) {
        base.DoDiscard (goods);

        // create new groundingGoods
        FruitGoods groundingGoods = new FruitGoods (goods.Data);
        groundingGoods.InShelvesIndex = goods.InShelvesIndex;
        SpawnGroundingGoods (groundingGoods);
        groundingGoods.AddRigidbody ();
        // Its grounding position is 2 units above the flatcar, which is where ResetGroundingPos
        // returns it after a failed drop.
        groundingGoods.SetGroundingPos (_barrow.transform, _barrow.position + new Vector3 (0, 2.0f, 0));
        groundingGoods.GoodsOnClick = DoGrounding;
        groundingGoods.GoodsOnUp = GroundingGoodsUp;
        _shelves.AddNewGroundingGoods (groundingGoods);

        // Input is blocked until DiscardAnimOver runs at the end of the jump.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        goods.DoDiscardAnim ();

        // spwan goodsMontion
        Material grayMat = new Material (Shader.Find ("Unlit/GoodsGrayMask"));
        Color grayColor = new Color (0.5f, 0.5f, 0.5f, 1.0f);
        grayMat.SetColor ("_Color", grayColor);
        GoodsMotion goodsMotion = SpwanDiscardGoods (goods, grayMat);

        // Jumps the copy to _discardPos with the arguments 1.8f and 1.0f, then calls
        // DiscardAnimOver.
        DiscardGoodsJumpAnim (goodsMotion.transform, _discardPos, 1.8f, 1.0f, DiscardAnimOver);
        if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_ClickFruitDiscard)) {
            GuideManager.Instance.CloseGuide ();
            GuideManager.Instance.SetGuideState (EGUIDENAME.Guide_ClickFruitDiscard, true);
        } else {
            GuideManager.Instance.BreakAutoShow ();
        }
    }

    private void DiscardAnimOver () {
        // Stage is reopened first, then closed again if this was the last discard, so the trash
        // and flatcar tweens run without input.
        _stage = EGAMESTEPSTAGE.WaitCellClick;
        GameStepBase.PlaySound (_audioEffectDic["bad_drop"], true);

        // If goods still need discarding, the hint moves to the next Discard cell.
        if (_shelves.CheckDiscardGoodsDone ()) {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            TrashOut ();
            GuideManager.Instance.BreakAutoShow ();
        } else {
            Vector3 pos = _fruitShelves.GetShowGuideCell (EGOODSSTATE.Discard);
            Vector3 screenPos = _gameCamera.WorldToScreenPoint (pos);
            GuideManager.Instance.SetAutoShowEffect (EGUIDENAME.Guide_ClickFruitDiscard, EGUIDETYPE.Click, 8.0f, screenPos);
        }
    }

    protected override void SelectGoodsError (Goods goods) {
        base.SelectGoodsError (goods);

        // Same error handling as the buy step, plus the shopowner shaking its head.
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        float duration = goods.DoSelectErrorAnim ();
        PlaySelectErrorAudio ();
        _shopowner.PlayShakeHead ();
        StartCoroutine (WaitSomeSecond (duration, () => {
            _stage = EGAMESTEPSTAGE.WaitCellClick;
        }));
        if (GuideManager.Instance.AutoShow) {
            GuideManager.Instance.BreakAutoShow (true);
        }
    }

    protected override void DoGrounding (Goods goods) {
        base.DoGrounding (goods);

        // The shelves' rigidbodies are on only while a fruit is held. GroundingGoodsUp turns them
        // off again.
        _stage = EGAMESTEPSTAGE.IsDragControl;
        _curGoods = goods as FruitGoods;
        _fruitShelves.SetRigidbody (true);
        // Before the drag guide is done, its guide is closed while the player drags. After that,
        // only the auto-show is broken.
        if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_DragFruitGrounding)) {
            GuideManager.Instance.CloseGuide ();
        } else {
            GuideManager.Instance.BreakAutoShow ();
        }
    }

    private void GroundingGoodsUp (Vector3 goodsPos) {
        // Stage is reopened before the null check, so grounding clicks are accepted again even
        // when no fruit was held.
        _stage = EGAMESTEPSTAGE.WaitGroundingObjClick;
        if (_curGoods == null) {
            return;
        }

        bool tryError = false;
        // True means the fruit was placed. On false, tryError decides whether error feedback plays
        // or the fruit just goes back quietly.
        if (_shelves.GroundingOneGoods (goodsPos, _curGoods.InShelvesIndex, ref tryError)) {
            // A placed fruit returns to Normal and its motion object is destroyed.
            _curGoods.GoodsState = EGOODSSTATE.Normal;
            _curGoods.DestroyGoodsMotion ();

            GameStepBase.PlaySound (_audioEffectDic["common_click"], true);
            if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_DragFruitGrounding)) {
                GuideManager.Instance.CloseGuide ();
                GuideManager.Instance.SetGuideState (EGUIDENAME.Guide_DragFruitGrounding, true);
            }
        } else {
            if (tryError) {
                PlaySelectErrorAudio ();
                _shopowner.PlayShakeHead ();
            }

            // The fruit returns to its spot above the flatcar, and its collider is re-enabled so
            // it can be picked again.
            _curGoods.ResetGroundingPos ();
            _curGoods.SetCollider (true);
            // While the drag guide is not yet done, the drag guide resumes after a failed drop.
            if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_DragFruitGrounding)) {
                GuideManager.Instance.ResumeDragGuide ();
            }
        }

        // Cleared and rigidbodies switched off on both outcomes, before the completion check.
        _curGoods = null;
        _fruitShelves.SetRigidbody (false);

        // When all goods are grounded, input is blocked and the done sounds, the Recover effect
        // and the shopowner's ending play.
        if (_shelves.CheckGroundingAllDone ()) {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            PlayTidyDoneShopownerAudio ();
            PlayTidyDoneEffectAudio ();
            _doneEffect.gameObject.SetActive (true);
            ShopownerPlayEndingAnim ();
        } else {
            // Once the drag guide is done, an auto drag hint follows after 5.0s. QuitStep's
            // StopAllCoroutines cancels the wait.
            if (GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_DragFruitGrounding)) {
                StartCoroutine (WaitSomeSecond (5.0f, ShowAutoDrag));
            }
        }
    }

    private void TrashOut () {
        Transform outPos = _shelvesScene.ArchorDic["OutPos"] as Transform;
        // This is the first link of a tween chain. The trash moves to OutPos over 2.0s, then
        // TrashOutOver moves the flatcar to InPos over 1.0s, then BarrowInOver opens the grounding
        // stage.
        _trash.DOMove (outPos.position, 2.0f).SetEase (Ease.Linear).OnComplete (TrashOutOver);
    }

    private void TrashOutOver () {
        Transform inPos = _shelvesScene.ArchorDic["InPos"] as Transform;
        _barrow.transform.DOMove (inPos.position, 1.0f).SetEase (Ease.Linear).OnComplete (BarrowInOver);
    }

    private void BarrowInOver () {
        // Grounding clicks are accepted only after the flatcar has arrived.
        _stage = EGAMESTEPSTAGE.WaitGroundingObjClick;
        _shopowner.PlayTalk (ETALKINDEX.Two);
        PlaySound ("sound/maoxiaoshuai", "tidy_fruit_g", false);

        Vector3 startPos = _fruitShelves.GetGroundingStartPos ();
        Vector3 endPos = _fruitShelves.GetGroundingEndPos ();
        Vector3 screenStartPos = _gameCamera.WorldToScreenPoint (startPos);
        Vector3 screenEndPos = _gameCamera.WorldToScreenPoint (endPos);
        if (!GuideManager.Instance.GetGuideState (EGUIDENAME.Guide_DragFruitGrounding)) {
            GuideManager.Instance.ShowGuide (EGUIDENAME.Guide_DragFruitGrounding, EGUIDETYPE.Drag, -1, screenStartPos, screenEndPos);
        } else {
            GuideManager.Instance.SetAutoShowEffect (EGUIDENAME.Guide_DragFruitGrounding, EGUIDETYPE.Drag, 8.0f, screenStartPos, screenEndPos);
        }
    }

    /// <summary>
    /// Repeats the auto-show branch of BarrowInOver, with the hint running from the grounding start
    /// to the end position.
    /// </summary>
    private void ShowAutoDrag () {
        Vector3 startPos = _fruitShelves.GetGroundingStartPos ();
        Vector3 endPos = _fruitShelves.GetGroundingEndPos ();
        Vector3 screenStartPos = _gameCamera.WorldToScreenPoint (startPos);
        Vector3 screenEndPos = _gameCamera.WorldToScreenPoint (endPos);
        GuideManager.Instance.SetAutoShowEffect (EGUIDENAME.Guide_DragFruitGrounding, EGUIDETYPE.Drag, 8.0f, screenStartPos, screenEndPos);
    }

    private void LoadTrashDone (AssetItem loadItem) {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded) {
            // Instantiates the first listed asset, parents it to the TrashPos anchor and resets
            // its local transform. _discardPos is read only after that, so it holds the final
            // world position.
            _trash = Object.Instantiate<GameObject> (loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject).transform;
            Transform trashPos = _shelvesScene.ArchorDic["TrashPos"] as Transform;
            _trash.SetParent (trashPos);
            _trash.ResetLocal ();
            _discardPos = _trash.GetChild (0).position;

            // The counter is decremented on both branches so Prepare's wait ends. The asset item
            // is unloaded after the instance exists.
            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad (loadItem);
        } else {
            Debug.LogError ("加载垃圾桶失败");
            _needLoadResCount--;
        }
    }

    private void LoadBarrowDone (AssetItem loadItem) {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded) {
            // Same pattern as LoadTrashDone, with the flatcar placed at the BarrowPos anchor.
            _barrow = (Object.Instantiate<GameObject> (loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject)).GetComponent<Transform> ();
            Transform barrowPos = _shelvesScene.ArchorDic["BarrowPos"] as Transform;
            _barrow.transform.SetParent (barrowPos);
            _barrow.transform.ResetLocal ();

            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad (loadItem);
        } else {
            Debug.LogError ("加载购物车失败");
            _needLoadResCount--;
        }
    }
}
