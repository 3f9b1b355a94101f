/*
 * Runs the snack tidying step, in which the player opens a cell cover and then drags the matching
 * bag onto it. Prepare builds or reuses the shelves, loads the scene, goods, bags and audio,
 * places the shopowner, and then waits until the pending-resource counter reaches zero. OnClick,
 * OnPress and OnTouchUp route input through the shared _stage value: WaitClick picks a bag,
 * IsDragControl moves and drops it, and IsDoAnim blocks input while grounding plays. After each
 * grounding, CheckAllDone either starts the finish sequence or returns to WaitClick. Guide state
 * decides whether a first-time guide is shown or only an 8-second auto-show hint is set.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

//零食/饼干 整理
public class SnackTidyStepManager : TidyStepManager
{
    /// <summary>
    /// Keys into _audioEffectDic once loading finishes; PlayCoverAudio and CheckTouchCell read
    /// "cover_open", "cover_close" and "candy_drop" by these exact names.
    /// </summary>
    string[] _audioEffect = new string[]
    {
        "candy_drop","cover_close","cover_open","common_click"
    };

    SnackShelves _snackShelves;
    SnackGroundingBagMotion[] _bags;
    SnackGroundingBagMotion _currentBag;
    /// <summary>
    /// Screen-space depth of the dragged bag, captured on pickup so MoveBag can keep the bag at the
    /// same camera distance while it follows the finger.
    /// </summary>
    float _bagZ;

    /// <summary>
    /// Scene object under the "Recover" anchor, switched on at the end of DoFinishAnima.
    /// </summary>
    Transform _doneEffect;

    public override IEnumerator Prepare(object customPar = null)
    {
        // The shelves object is built only on the first Prepare. Later calls reuse it through
        // _snackShelves, so that field must stay set alongside _shelves.
        if (_shelves == null)
        {
            var shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.Snack);
            _snackShelves = new SnackShelves(shelvesData);
            _shelves = _snackShelves;
        }

        // The goods lists are rebuilt on every Prepare, even when the shelves object is reused.
        _snackShelves.SetRandomGoodsList();
        _snackShelves.SetTidyGoodsList();

        yield return LoadShelvesScene("gameobject/snack", new string[] { "SnackTidy" });
        //创建并显示物品
        _snackShelves.InitMotion(LoadShelves(ESHELVESTYPE.Snack));
        _snackShelves.HideAllCellBtns();
        _snackShelves.SetCellClickCallback(OnCellClick);
        yield return SetAllGoodsShow();

        // This must follow LoadShelvesScene, because it reads the "GroundingBags" anchor from
        // _shelvesScene.
        InitGroundingBags();

        AssetItem audioAssetItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // The counter goes up before Load starts, so the wait loop below cannot finish until the
        // audio callback has run.
        _needLoadResCount++;
        ResourcesManager.Instance.Load(audioAssetItem);

        //商家
        Transform pos = _shelvesScene.ArchorDic["CharacterPos"] as Transform;
        _shopowner = CharacterCache.Instance.GetShopowner(pos);

        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        // Polls once per fixed update. Prepare completes only when every counted load has brought
        // _needLoadResCount back to exactly zero.
        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    void InitGroundingBags()
    {
        // Looks up bags with includeInactive set to true, so hidden bags are found as well.
        Transform allBagTransform = _shelvesScene.ArchorDic["GroundingBags"] as Transform;
        _bags = allBagTransform.GetComponentsInChildren<SnackGroundingBagMotion>(true);
        for (int i = 0; i < _bags.Length; i++)
        {
            // Only bags whose cell needs tidying are shown. Each one is placed at the grounding
            // anchor handed out by the shelves, and that anchor is marked occupied.
            if (_snackShelves.CheckNeedTidy(_bags[i].CellIndex)) //有货品
            {
                _bags[i].Show();
                var groudingArchor = _snackShelves.GetGroundingPos();
                _bags[i].SetPos(groudingArchor.transform);
                groudingArchor.IsEmpty = false;
            }
            else //展示柜无该货品
            {
                _bags[i].Hide();
            }

            // The click callback is wired on every bag, hidden ones included.
            _bags[i].OnBagClick = OnBagClick;
        }
    }

    public override void BeginStep()
    {
        base.BeginStep();
        //摄像机
        Transform planeCamera = _shelvesScene.ArchorDic["ShelvesCamera"] as Transform;
        _gameCamera.transform.position = planeCamera.position;
        _gameCamera.transform.rotation = planeCamera.rotation;
        Camera pc = planeCamera.GetComponent<Camera>();
        _gameCamera.fieldOfView = pc.fieldOfView;

        BeginTidy();
    }

    protected override void BeginTidy()
    {
        base.BeginTidy();

        // Overrides the StepBegin stage set by the base class, so input is accepted right away.
        _stage = EGAMESTEPSTAGE.WaitClick;
        // 此步骤说话
        _shopowner.PlayTalk(ETALKINDEX.Two);
        GameStepBase.PlaySound("sound/welteto", "tidy_snack_g");
        ShowCoverClickGuide();
        UIManager.Instance.OpenUI(EUITYPE.BtnReturn, OnUIBtnReturnOpen);
    }

    protected override void EndTidy()
    {
        base.EndTidy();


        UIManager.Instance.CloseUI(EUITYPE.BtnReturn);
        // Calls by name after one second, so renaming GotoInsideStep would silently break this
        // call.
        this.Invoke("GotoInsideStep", 1f);
    }

    protected override void OnCellClick(int index)
    {
        // The sound is picked before the cover toggles, so an open cover plays "cover_close" and a
        // closed one plays "cover_open".
        PlayCoverAudio(index);
        _snackShelves.OpenOrCloseCover(index);

        int groudingCoverIndx = _snackShelves.GetGroundingCoverPosIndx();
        // Only the cell at the grounding cover index drives the guides. Toggling any other cell
        // just opens or closes its cover.
        if (index == groudingCoverIndx)
        {
            if (_snackShelves.IsCoverOpen(index))
            {
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackCover))
                {
                    GuideManager.Instance.CloseGuide();
                    GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickSnackCover, true);
                }
                else
                {
                    GuideManager.Instance.BreakAutoShow(false);
                }

                // Takes the bag at the same array position as the cell index as the drag start, so
                // the order of _bags is expected to line up with the cell indices.
                Vector3 start = _bags[index].GetCenterPos();
                Vector3 target = _snackShelves.GetGroundingCoverPos();
                Vector3 start_s = _gameCamera.WorldToScreenPoint(start);
                Vector3 target_s = _gameCamera.WorldToScreenPoint(target);

                // The first time, the drag guide is shown with no timeout (-1). After it has been
                // completed, only an 8-second auto-show hint is set.
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSnackGrounding))
                {
                    GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragSnackGrounding, EGUIDETYPE.Drag, -1, start_s, target_s);
                }
                else
                {
                    GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragSnackGrounding, EGUIDETYPE.Drag, 8f, start_s, target_s);
                }
            }
            else
            {
                if (GuideManager.Instance.GuideShow)
                {
                    GuideManager.Instance.CloseGuide();
                }
                if (GuideManager.Instance.AutoShow)
                {
                    GuideManager.Instance.BreakAutoShow(false);
                }

                // Closing the target cover cancels any drag hint, and after 0.5 seconds the
                // click-cover guide is brought back.
                this.StartCoroutine(WaitSomeSecond(0.5f, ShowCoverClickGuide));
            }
        }
    }

    void PlayCoverAudio(int index)
    {
        GameStepBase.PlaySound((_snackShelves.IsCoverOpen(index) ? _audioEffectDic["cover_close"] : _audioEffectDic["cover_open"]));
    }

    void ShowCoverClickGuide()
    {
        Vector3 pos = _snackShelves.GetGroundingCoverPos();
        Vector3 pos_s = _gameCamera.WorldToScreenPoint(pos);
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackCover))
        {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSnackCover, EGUIDETYPE.Click, -1, pos_s);
        }
        else
        {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackCover, EGUIDETYPE.Click, 8f, pos_s);
        }
    }

    void OnBagClick(SnackGroundingBagMotion bag)
    {
        if (bag != null)
        {
            _currentBag = bag;
            // Depth is measured with the main camera, and MoveBag uses that same camera to convert
            // back, so the two stay consistent.
            _bagZ = GameManager.Instance.MainCamera.WorldToScreenPoint(bag.transform.position).z;

            _stage = EGAMESTEPSTAGE.IsDragControl;
            GuideManager.Instance.BreakAutoShow(false);
        }
    }

    void MoveBag(SnackGroundingBagMotion bag, Vector2 clickPos)
    {
        if (bag != null)
        {
            bag.transform.position = GameManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, _bagZ));
        }
    }

    void CheckTouchCell(SnackGroundingBagMotion bag)
    {
        if (bag != null)
        {
            // The bag's collider is switched off before the drop test. ResetBag switches it back
            // on whenever the drop is rejected.
            bag.SetCollider(false);
            int indx = _snackShelves.CheckTouchCell(bag.transform.position);
            // A return of -1 means the bag was not dropped over any cell, so it snaps back home.
            if (indx == -1)
            {
                ResetBag();
                _stage = EGAMESTEPSTAGE.WaitClick;
                return;
            }

            // For a wrong cell the bag is always reset, but the error sound and head shake play
            // only if that wrong cell's cover is open.
            if (indx != bag.CellIndex)
            {
                ResetBag();
                _stage = EGAMESTEPSTAGE.WaitClick;
                //示意商品和零食是对应的关系
                if (_snackShelves.IsCoverOpen(indx))
                {
                    PlaySelectErrorAudio();
                    _shopowner.PlayShakeHead();
                }
            }
            else
            {
                // On the right cell with its cover closed, the bag is rejected silently.
                if (!_snackShelves.IsCoverOpen(indx))
                {
                    ResetBag();
                    _stage = EGAMESTEPSTAGE.WaitClick;
                    return;
                }
                _stage = EGAMESTEPSTAGE.IsDoAnim;
                // _currentBag is cleared here and not in ResetBag, so later touch-up events cannot
                // act on a bag that is already grounding.
                _currentBag = null;

                _snackShelves.DoGrounding(bag, GroundingOneOver);
                GameStepBase.PlaySound((_audioEffectDic["candy_drop"]));
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSnackGrounding))
                {
                    GuideManager.Instance.CloseGuide();
                    GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragSnackGrounding, true);
                }
                if (GuideManager.Instance.AutoShow)
                {
                    GuideManager.Instance.BreakAutoShow(false);
                }
            }
        }

    }

    public override void OnClick(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }

        switch (_stage)
        {
            case EGAMESTEPSTAGE.WaitClick:
                // Bags are tested only when the shelves did not consume the click. The loop stops
                // at the first bag that reports a hit.
                if (!_snackShelves.OnClick(clickPos))
                {
                    //点击到商品
                    for (int i = 0; i < _bags.Length; i++)
                    {
                        if (_bags[i].OnClick(clickPos))
                        {
                            // The guide is closed on a bag hit only while the drag guide has not
                            // yet been completed.
                            if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSnackGrounding))
                            {
                                break;
                            }
                            GuideManager.Instance.CloseGuide();
                            break;
                        }
                    }
                }
                break;
        }
    }

    public override void OnPress(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }

        switch (_stage)
        {
            case EGAMESTEPSTAGE.IsDragControl:
                MoveBag(_currentBag, clickPos);
                break;
        }
    }

    public override void OnTouchUp(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }

        switch (_stage)
        {
            case EGAMESTEPSTAGE.IsDragControl:
                CheckTouchCell(_currentBag);
                break;
        }
    }

    void ResetBag()
    {
        // Requires _currentBag to be non-null. Callers reach this only from the drag stage, after
        // OnBagClick has set it.
        _currentBag.SetCollider(true);
        _currentBag.SetOriginPos();
        _currentBag = null;
        // Picks the guide to show after a rejected drop. The click guide comes first if it is
        // unfinished, then the pending drag guide. Once both are done, an 8-second hint is set
        // that matches whether the target cover is open.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickSnackCover))
        {
            Vector3 pos = _snackShelves.GetGroundingCoverPos();
            Vector3 pos_s = _gameCamera.WorldToScreenPoint(pos);
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickSnackCover, EGUIDETYPE.Click, -1, pos_s);
        }
        else if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragSnackGrounding))
        {
            GuideManager.Instance.ResumeDragGuide();
        }
        else
        {
            int groudingCoverIndx = _snackShelves.GetGroundingCoverPosIndx();
            if (_snackShelves.IsCoverOpen(groudingCoverIndx))
            {
                Vector3 start = _bags[groudingCoverIndx].GetCenterPos();
                Vector3 target = _snackShelves.GetGroundingCoverPos();
                Vector3 start_s = _gameCamera.WorldToScreenPoint(start);
                Vector3 target_s = _gameCamera.WorldToScreenPoint(target);
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragSnackGrounding, EGUIDETYPE.Drag, 8f, start_s, target_s);
            }
            else
            {
                Vector3 pos = _snackShelves.GetGroundingCoverPos();
                Vector3 pos_s = _gameCamera.WorldToScreenPoint(pos);
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackCover, EGUIDETYPE.Click, 8f, pos_s);
            }
        }
    }

    void GroundingOneOver(SnackGroundingBagMotion bag)
    {
        this.StartCoroutine(GroundingOneOverThen(bag));
    }

    IEnumerator GroundingOneOverThen(SnackGroundingBagMotion bag)
    {
        // The 0.2-second pause lets the grounding finish visually before the bag disappears.
        yield return new WaitForSeconds(0.2f);
        bag.Hide();
        // The cover is still open here, so this plays "cover_close", and then the cover is closed.
        PlayCoverAudio(bag.CellIndex);

        _snackShelves.CloseCover(bag.CellIndex);

        CheckAllDone();
    }

    void CheckAllDone()
    {
        // The StepFinish check keeps the finish sequence from starting twice.
        if (_stage != EGAMESTEPSTAGE.StepFinish && _snackShelves.CheckGroundingAllDone())
        {
            _stage = EGAMESTEPSTAGE.StepFinish;
            this.StartCoroutine(DoFinishAnima());
        }
        else
        {
            // When goods remain, input is reopened and a hint is re-armed: a drag hint if the
            // target cover is open, otherwise a click hint.
            _stage = EGAMESTEPSTAGE.WaitClick;

            int groudingCoverIndx = _snackShelves.GetGroundingCoverPosIndx();
            if (_snackShelves.IsCoverOpen(groudingCoverIndx))
            {
                Vector3 start = _bags[groudingCoverIndx].GetCenterPos();
                Vector3 target = _snackShelves.GetGroundingCoverPos();
                Vector3 start_s = _gameCamera.WorldToScreenPoint(start);
                Vector3 target_s = _gameCamera.WorldToScreenPoint(target);
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragSnackGrounding, EGUIDETYPE.Drag, 8f, start_s, target_s);
            }
            else
            {
                Vector3 pos = _snackShelves.GetGroundingCoverPos();
                Vector3 pos_s = _gameCamera.WorldToScreenPoint(pos);
                GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickSnackCover, EGUIDETYPE.Click, 8f, pos_s);
            }
        }
    }

    IEnumerator DoFinishAnima()
    {
        yield return new WaitForSeconds(0.3f);

        _snackShelves.CloseAllCovers();
        // The shopowner's ending animation calls back into EndTidy, which then sends the step to
        // GotoInsideStep after one more second.
        ShopownerPlayEndingAnim();
        PlayTidyDoneShopownerAudio();
        PlayTidyDoneEffectAudio();

        _doneEffect.gameObject.SetActive(true);
    }
}
