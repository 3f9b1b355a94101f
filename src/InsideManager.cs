/*
 * Runs the supermarket interior step of the game. Prepare loads the inside scene, the barrow
 * prefab and the background music, and waits until every load callback has decremented
 * _needLoadResCount; BeginStep depends on what those callbacks store. In the far view, OnUpdate
 * spawns AI customers on a timer and the player pans the camera or taps shelves to switch to a
 * tidy step. After the player selects a customer and confirms, the near view follows that
 * customer, who is steered to shelves and finally to the cashier. Names move between _noInCharList
 * and _customerDic as customers spawn and leave. _deactiveImmediately and _showShelvesLoading, set
 * before each GoStep broadcast, tell QuitStep how to tear the scene down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class InsideManager : GameStepBase
{
	/// <summary>
	/// Full roster of customer names. Each name is a key in _customerDic and the argument to
	/// CharacterCache.GetCustomer. Spawning, QuitAndFinishCommon and Reset keep each name in just
	/// one of _noInCharList or _customerDic.
	/// </summary>
	string[] _charNames = new string[] { "ashan", "maoba", "maoma", "maoxiaomei", "tuxiaobai", "xiaolang", "hulaoshi", "maoyeye" };
    /// <summary>
    /// Ratio of the real screen width to ConfigManager.BuildWidth, set in Init. It scales the
    /// 20-pixel drag threshold in OnPress: with a ratio of 2, a finger must move more than 40
    /// pixels before the press counts as a drag.
    /// </summary>
    float _screenScaleOffset = 1;

    /// <summary>
    /// Far while the whole shop is shown and Near while the camera follows the selected customer.
    /// It chooses which supermarket UI DeactiveInsideScene closes and which game step a shelf maps
    /// to.
    /// </summary>
    EINSIDETYPE _insideType;
    /// <summary>
    /// Names not currently spawned. OnUpdate picks a random entry from this list, and
    /// QuitAndFinishCommon and Reset add names back.
    /// </summary>
    List<string> _noInCharList;
    /// <summary>
    /// Null in the far view. SelectCustomer sets it, and BeginShoppingCancelBtnClicked or
    /// QuitAndFinishCommon clears it. Most input and broadcast handlers branch on it.
    /// </summary>
    Customer _curCustomer;
    /// <summary>
    /// Spawned customers keyed by name. A tapped CustomerMotion is looked up here by its Name.
    /// </summary>
    Dictionary<string, Customer> _customerDic;

    /// <summary>
    /// Root of the instantiated inside scene. Its ArchorDic supplies the camera anchors and the
    /// entrance and cashier transforms by string key.
    /// </summary>
    StepScreenArchor _insideScene;
    /// <summary>
    /// Pending scene load request. It stays non-null from creation until LoadInsideDone, so a
    /// repeated Prepare reuses it without counting it a second time in _needLoadResCount.
    /// </summary>
    AssetItem _loadInside;

    /// <summary>
    /// Filled one entry at a time by SpawnShelvesAndGoods, so every lookup goes through TryGetValue
    /// and tolerates a shelf that is not yet spawned.
    /// </summary>
    Dictionary<ESHELVESTYPE, ShelvesMotion> _shelves;

    ModelMotion _model;
    DoorMotion _door;
    MedalBoardMotion _medalBoard;
    BarrowGameObj _barrow;
    /// <summary>
    /// Template cloned with Instantiate each time a customer returns from a shelves step and packs
    /// goods in BeginStep.
    /// </summary>
    PackageContainer _packageContainerPfb;
    GoodsForShowContainer _goodsForShowContainer;
    /// <summary>
    /// Prepare uses a null value here to place medals on the board only on its first successful
    /// pass.
    /// </summary>
    List<MedalGameObj> _medalList;

    /// <summary>
    /// True when leaving for the outside. QuitStep then hides the scene and unloads the music at
    /// once, instead of keeping the scene for a shelves step.
    /// </summary>
    bool _deactiveImmediately;
    /// <summary>
    /// When true and not leaving immediately, QuitStep opens the ShelvesLoading UI, and
    /// DeactiveInsideScene closes it again.
    /// </summary>
    bool _showShelvesLoading;

    /// <summary>
    /// Set only by OnClick. OnPress and OnTouchUp ignore input until a press has begun.
    /// </summary>
    bool _press;
    bool _drag;
    /// <summary>
    /// Becomes true once a customer reaches the guide point. The |= in BeginStep also sets it when
    /// the click-customer guide is already done, and nothing in this class resets it.
    /// </summary>
    bool _canClickCustomer;
    /// <summary>
    /// Screen position source for re-showing the click-customer guide when BeginStep returns to the
    /// far view.
    /// </summary>
    Vector3 _guideCustomerPos;
    float _pressTime;
    /// <summary>
    /// Touch start, used for the drag distance test.
    /// </summary>
    Vector2 _beginPoint;
    /// <summary>
    /// Previous touch point, used for pan deltas. After a touch-up it holds -Vector2.one as a
    /// sentinel, so OnPress ignores presses until the next OnClick.
    /// </summary>
    Vector2 _lastPoint;
    /// <summary>
    /// Near camera anchor position minus the customer position, computed in
    /// SetCameraNearCurCustomer. Adding it to CustomerPos keeps the camera at the same relative
    /// spot while the customer walks.
    /// </summary>
    Vector3 _cameraCharOffset;
    /// <summary>
    /// Seconds between customer spawns, accumulated in _curTime by OnUpdate.
    /// </summary>
    float _spawnCharDuration = 8;

    Transform _enterPoint;
    Transform _cashierPoint;

    /// <summary>
    /// Gathered in LoadInsideDone. The first path point is the spawn entry, and spawning waits
    /// until its HadCustomer flag is false.
    /// </summary>
    AIPathPoint[] _pathPoints;
    AIShelvesPoint[] _aiShelvesPoints;
    /// <summary>
    /// Index 0 is where a selected customer is placed in the near view, and index 3 is passed on
    /// the way to the cashier.
    /// </summary>
    TurningPoint[] _turningPoints;
    ShelvesPoint[] _shelvesPoints;

    /// <summary>
    /// Spawn cap copied from ScoreManager in each BeginStep.
    /// </summary>
    int _customerMaxCnt;
    float _curTime;
    /// <summary>
    /// Gates OnUpdate. True between BeginStep and QuitStep.
    /// </summary>
    bool _active;
    /// <summary>
    /// Set by the ShoppingFinish broadcast. The next far-view BeginStep reads it to show the tidy
    /// guide, then clears it.
    /// </summary>
    bool _shoppingFinish;
    /// <summary>
    /// Shelf type last tapped for tidying. On return, the far view centres the camera on it and
    /// then resets it to None.
    /// </summary>
    ESHELVESTYPE _lastTidyType;

    AudioClip _bgm;

	#region Step Base
	/// <summary>
	/// Fills the name pool with every name and subscribes to two broadcasts. QuitStep does not
	/// remove these listeners, so they stay subscribed after the step has quit, unlike those added
	/// in BeginStep.
	/// </summary>
	public override void Init()
	{
		base.Init();

        _noInCharList = new List<string>();
        _customerDic = new Dictionary<string, Customer>();

        _curTime = 0;
        _insideType = EINSIDETYPE.Far;

        _handleable = true;
        // Drag threshold scale. For example, a 1440-wide screen with a build width of 720 gives 2.
        _screenScaleOffset = Screen.width / ConfigManager.Instance.BuildWidth;

        for (int i = 0; i < _charNames.Length; i++)
        {
            _noInCharList.Add(_charNames[i]);
        }

        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.ShoppingFinish, ShoppingFinish);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.DeactiveInsideScene, DeactiveInsideScene);
    }

    /// <summary>
    /// Starts a load only for assets not already held: the scene, the barrow and the music. Each
    /// request increments _needLoadResCount, and each finish callback decrements it on success and
    /// on failure, so the poll loop below always ends. The one-time medal placement runs only after
    /// that.
    /// </summary>
    public override IEnumerator Prepare(object customPar = null)
    {
        WaitForFixedUpdate wffu = new WaitForFixedUpdate();

        if (_insideScene == null)
        {
            if (_loadInside == null)
            {
                _loadInside = new AssetItem("gameobject/inside", new string[] { "inside" });
                _loadInside.SetHotUpdate(true).SetFinishCallBack(LoadInsideDone);
                _needLoadResCount++;
            }

            // Issued again even when _loadInside already exists, but the counter was raised only
            // when the item was created.
            ResourcesManager.Instance.Load(_loadInside);
        }

        if (_barrow == null)
        {
            AssetItem barrowPFB = new AssetItem("gameobject/barrow", new string[] { "Barrow" });
            barrowPFB.SetHotUpdate(true).SetFinishCallBack(LoadBarrowDone);
            _needLoadResCount++;
            ResourcesManager.Instance.Load(barrowPFB);
        }

        if (_bgm == null)
        {
            AssetItem bgm = new AssetItem("sound/bgm", new string[] { "inside" });
            bgm.SetHotUpdate(true).SetFinishCallBack(LoadBgmDone);
            _needLoadResCount++;
            ResourcesManager.Instance.Load(bgm);
        }

        // 等待资源加载完毕
        while (_needLoadResCount > 0)
        {
            yield return wffu;
        }

        // Uses _medalBoard, which LoadInsideDone assigns. Placement therefore needs a successful
        // scene load. Names without a cached medal are skipped.
        if (_medalList == null)
        {
            _medalList = new List<MedalGameObj>();
            string[] fullCustomerName = ScoreManager.Instance.GetFullCustomerName();
            for (int i = 0; i < fullCustomerName.Length; i++)
            {
                MedalGameObj medalObj = MedalCache.Instance.GetMedal(fullCustomerName[i]);
                if (medalObj == null)
                    continue;

                _medalBoard.AddNewMedal(medalObj);
            }
        }

        Debug.Log("InsideManager prepare done");
    }

    /// <summary>
    /// Has two paths. If a customer is still selected, the step is returning from a shelves step in
    /// the near view and that customer packs the goods. Otherwise it shows the far view and handles
    /// new medals, newly unlocked shelves and tidy-guide camera placement.
    /// </summary>
    public override void BeginStep()
    {
        base.BeginStep();

        Debug.Log("室内背景音乐："+_bgm.loadState);

        AudioManager.Instance.PlayMusic(_bgm);
        AudioManager.Instance.SetMusicVolume(1f);
        ResetAudioPlayState();

        Debug.Log("Inside Manager Begin");

        // 监听广播消息
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.LeaveSupermarket, LeaveSupermarket);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.OnBtnQuitShoppingClick, OnQuitShoppingClick);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.CustomerUpOrDown, GotoLinkPoint);
        BroadcastManager.AddListener<ESHELVESTYPE>((ushort)EBROADCASTEVENT_GAME.CustomerGotoShelves, GotoShelvesPoint);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudio, PlayGetHeartWayAudio);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudioDone, GetHeartWayAudioDone);

        // Re-read on every BeginStep, so a changed cap takes effect the next time the step begins.
        _customerMaxCnt = ScoreManager.Instance.MaxCustomerCnt;

        // OnUpdate runs from CoroutineManager's onUpdate event. QuitStep unsubscribes it, so a
        // second BeginStep without QuitStep would subscribe it twice.
        CoroutineManager.Instance.onUpdate += OnUpdate;

        // Both flags start false, so only the next GoStep trigger decides how QuitStep tears down.
        _deactiveImmediately = false;
        _showShelvesLoading = false;
        _active = true;
        _curTime = 0;
        _insideScene.gameObject.SetActive(true);
        _canClickCustomer |= GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer);

        // The customer is still selected, which happens after ArriveTargetShelves sent them to a
        // shelves step.
        if (_curCustomer != null)
        {
            _insideType = EINSIDETYPE.Near;

            UIManager.Instance.OpenUI(EUITYPE.SupermarketNear, ShowSupermarketNearGuide);
            ShowShoppingListGuide();

            Transform curCamera = _insideScene.ArchorDic["NearCamera"] as Transform;
            Camera nearCamera = curCamera.GetComponent<Camera>();
            // Only the rotation and field of view come from the NearCamera anchor. The position
            // uses the offset stored when shopping began, so the camera lands on the customer
            // wherever they stand.
            _gameCamera.transform.position = _curCustomer.CustomerPos + _cameraCharOffset;
            _gameCamera.transform.rotation = curCamera.rotation;
            _gameCamera.fieldOfView = nearCamera.fieldOfView;

            _curCustomer.SetCustomerState(ECUSTOMERSTATE.InsideShopping, _insideScene.transform);
            // Control is withheld until the Pack callback decides whether shopping continues.
            _curCustomer.CanControl = false;
            // Called only if the customer actually entered a shelf on the last trip.
            if (_curCustomer.CurEnterShelves != ESHELVESTYPE.None)
            {
                _curCustomer.RemoveShelvesPointInList();
            }
            if (_curCustomer.CurEnterShelves == ESHELVESTYPE.Clothes)
            {
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, true);
            }

            // A new package container is cloned for this trip. The callback clears
            // CurEnterShelves, then either routes the customer to the cashier when every list item
            // is done or gives control back.
            _curCustomer.Pack(GameObject.Instantiate(_packageContainerPfb), () =>
            {
                _curCustomer.CurEnterShelves = ESHELVESTYPE.None;

                if (_curCustomer.CheckAllShoppingListDone())
                {
                    if (GuideManager.Instance.GuideShow)
                        GuideManager.Instance.CloseGuide();

                    if (GuideManager.Instance.EffectShow)
                        GuideManager.Instance.CloseEffect();

                    // 停止引导界面监听自动打开指导与闲置指导动画
                    if (GuideManager.Instance.AutoShow)
                        GuideManager.Instance.BreakAutoShow();

                    // Passes the cashier anchor and turning point 3. ArriveCashierPoint fires on
                    // arrival and switches to the Settlement step.
                    _curCustomer.GotoCashierPoint(_cashierPoint.position, _turningPoints[3], ArriveCashierPoint);
                }
                else
                {
                    _curCustomer.CanControl = true;
                }
            });
            // Returns before the end of the method, so _shoppingFinish is left unchanged on the
            // near path.
            return;
        }
        else
        {
            _insideType = EINSIDETYPE.Far;

            UIManager.Instance.OpenUI(EUITYPE.SupermarketFar, SupermarketFarOpened);

            Transform curCamera = _insideScene.ArchorDic["FarCamera"] as Transform;
            Camera farCamera = curCamera.GetComponent<Camera>();
            _gameCamera.transform.position = curCamera.transform.position;
            _gameCamera.transform.rotation = curCamera.transform.rotation;
            _gameCamera.fieldOfView = farCamera.fieldOfView;

            // Undoes the AIWalkingHide applied by DeactiveInsideScene, and reparents each spawned
            // customer under the scene.
            for (int i = 0; i < _charNames.Length; i++)
            {
                if (_customerDic.ContainsKey(_charNames[i]))
                {
                    _customerDic[_charNames[i]].SetCustomerState(ECUSTOMERSTATE.AIWalking, _insideScene.transform);
                }
            }
            // A customer reached the guide point earlier but the player never clicked. The guide
            // is re-shown at the remembered world position.
            if (_canClickCustomer && !GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer))
            {
                CustomerArriveGuidePoint(_guideCustomerPos);
            }

            bool needResetCamera = false;
            float cameraNewZPos = 0;
            ESHELVESTYPE newShelvesType = ESHELVESTYPE.None;

            // The new medal is consumed once: clearing NewMedal to an empty string stops later
            // BeginSteps from adding it again.
            if (!string.IsNullOrEmpty(ScoreManager.Instance.NewMedal))
            {
                MedalGameObj medalObj = MedalCache.Instance.GetMedal(ScoreManager.Instance.NewMedal);
                if(medalObj != null)
                    _medalBoard.AddNewMedal(medalObj);

                ScoreManager.Instance.NewMedal = "";
            }

            // New shelves were unlocked. Input stays blocked until ShelvesUnlockEffectDone
            // restores it. Audio, unlock data and newShelvesType come from the first entry, but
            // the camera z ends at the last unlocked shelf found, because each loop pass
            // overwrites cameraNewZPos.
            if (ScoreManager.Instance.NewShelvesList.Count > 0)
            {
                _handleable = false;
                PlaySound("sound/effect", "tidy_done");

                ShelvesData curData = XmlManager.Instance.ShelvesData.GetShelvesData(ScoreManager.Instance.NewShelvesList[0]);
                if (!string.IsNullOrEmpty(curData.UnlockAudioName))
                {
                    PlaySound("sound/maoxiaoshuai", curData.UnlockAudioName);
                }

                newShelvesType = ScoreManager.Instance.NewShelvesList[0];

                for (int i = 0; i < ScoreManager.Instance.NewShelvesList.Count; i++)
                {
                    ShelvesMotion curShelves;
                    _shelves.TryGetValue(ScoreManager.Instance.NewShelvesList[i], out curShelves);
                    if (curShelves != null)
                    {
                        curShelves.ShowInsideUnlock(true, ShelvesUnlockEffectDone);
                        // Keeps the camera inside its z travel range, the same bounds used by
                        // panning and ShowEnterTidyGuide. For example, a shelf at z = -30 gives
                        // -22.524.
                        cameraNewZPos = Mathf.Clamp(curShelves.transform.position.z, -22.524f, -2.8f);
                    }
                }

                // Keys are copied first, so the dictionary is not enumerated directly while every
                // customer's list is reset.
                List<string> tempKeyList = new List<string>(_customerDic.Keys);

                for (int i = 0; i < tempKeyList.Count; i++)
                {
                    // Shopping lists are rebuilt for every spawned customer, so the newly unlocked
                    // shelves can be included.
                    _customerDic[tempKeyList[i]].ResetShoppingList();
                }

                needResetCamera = true;
            }

            // Only one camera adjustment applies: an unlock first, then the finished-shopping tidy
            // guide, then a return to the last tidied shelf.
            if (needResetCamera)
            {
                Vector3 nearCameraPos = _gameCamera.transform.position;
                nearCameraPos.z = cameraNewZPos;
                _gameCamera.transform.position = nearCameraPos;
            }
            else if (_shoppingFinish)
            {
                // newShelvesType is still None here because no unlock happened. ShowEnterTidyGuide
                // therefore searches for the first unlocked shelf whose tidy guide is not done.
                ShowEnterTidyGuide(newShelvesType);
            }
            else if (_lastTidyType != ESHELVESTYPE.None)
            {
                ShelvesMotion curShelves;
                _shelves.TryGetValue(_lastTidyType, out curShelves);
                if (curShelves != null)
                {
                    cameraNewZPos = Mathf.Clamp(curShelves.transform.position.z, -22.524f, -2.8f);
                    Vector3 nearCameraPos = _gameCamera.transform.position;
                    nearCameraPos.z = cameraNewZPos;
                    _gameCamera.transform.position = nearCameraPos;
                }

                // Cleared so the camera recentres only on the first return after that tidy.
                _lastTidyType = ESHELVESTYPE.None;
            }
        }

        // Reached only on the far path.
        _shoppingFinish = false;
    }

    /// <summary>
    /// Removes the listeners that BeginStep added and stops OnUpdate. It then tears the scene down
    /// according to the flags set before GoStep: hide now when leaving outside, show a loading UI
    /// when entering a shelves step, or do neither when going to settlement.
    /// </summary>
    public override void QuitStep()
    {
        base.QuitStep();

        // 移除事件监听广播消息
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.LeaveSupermarket, LeaveSupermarket);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.OnBtnQuitShoppingClick, OnQuitShoppingClick);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.CustomerUpOrDown, GotoLinkPoint);
        BroadcastManager.RemoveListener<ESHELVESTYPE>((ushort)EBROADCASTEVENT_GAME.CustomerGotoShelves, GotoShelvesPoint);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudio, PlayGetHeartWayAudio);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.InsidePlayGetHeartAudioDone, GetHeartWayAudioDone);

        CoroutineManager.Instance.onUpdate -= OnUpdate;

        if (_deactiveImmediately == false)
        {
            // The scene stays active behind the loading UI until a DeactiveInsideScene broadcast
            // hides it.
            if (_showShelvesLoading)
            {
                UIManager.Instance.OpenUI(EUITYPE.ShelvesLoading);
            }
        }
        else
        {
            DeactiveInsideScene();
        }

        // Clears all touch state, so a press that was held across the step change cannot drag or
        // tap later.
        _active = false;
        _handleable = false;
        _drag = false;
        _press = false;
        _pressTime = 0;

        GuideManager.Instance.CloseGuide();
        GuideManager.Instance.CloseEffect();
        GuideManager.Instance.BreakAutoShow();

        // The music is unloaded only when leaving for the outside. Setting it to null makes the
        // next Prepare load it again.
        if (_bgm != null && _deactiveImmediately)
        {
            _bgm.UnloadAudioData();
            _bgm = null;
        }

        AudioManager.Instance.StopSound();
        
    }
    #endregion

    /// <summary>
    /// Returns the door to its normal sound behaviour. PlayGetHeartWayAudio and
    /// GetHeartWayAudioDone toggle the same setting.
    /// </summary>
    void ResetAudioPlayState()
    {
        _door.SetOnlyDingDong(false);
    }

    /// <summary>
    /// 离开超市
    /// </summary>
    void LeaveSupermarket()
    {
        _deactiveImmediately = true;
        BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.Outside, null);
        UIManager.Instance.CloseUI(EUITYPE.Guide);
    }

    /// <summary>
    /// Returns early if the scene was never loaded, because the Init listener can fire before that.
    /// Otherwise it hides customers and the scene, closes the UI matching the current view, and
    /// closes the loading UI if QuitStep opened it.
    /// </summary>
    void DeactiveInsideScene()
    {
        if (_insideScene == null)
            return;

        HideCustomer();

        _insideScene.gameObject.SetActive(false);
        UIManager.Instance.CloseUI(_insideType == EINSIDETYPE.Near ? EUITYPE.SupermarketNear : EUITYPE.SupermarketFar);

        if (_deactiveImmediately == false)
        {
            if (_showShelvesLoading)
            {
                UIManager.Instance.CloseUI(EUITYPE.ShelvesLoading);
            }
        }
    }

    /// <summary>
    /// Sets every spawned customer to AIWalkingHide. The far-view BeginStep or a quit from shopping
    /// brings them back to AIWalking.
    /// </summary>
    void HideCustomer()
    {
        for (int i = 0; i < _charNames.Length; i++)
        {
            if (_customerDic.ContainsKey(_charNames[i]))
            {
                _customerDic[_charNames[i]].SetCustomerState(ECUSTOMERSTATE.AIWalkingHide, null);
            }
        }
    }

    /// <summary>
    /// Spawns a customer only while the step is active, below the cap, with names left, input
    /// allowed and the entry point free. While those hold, the timer accumulates; when they fail,
    /// it pauses and is not reset. Also keeps the near camera following a moving customer.
    /// </summary>
    void OnUpdate()
    {
        if (_active == false)
            return;

        if (_customerDic.Count < _customerMaxCnt && _noInCharList.Count > 0 && _handleable == true && _pathPoints[0].HadCustomer == false)
        {
            // With no customers, the timer is preset to the full duration, so the first spawn
            // happens in the same frame. Later ones come every 8 accumulated seconds.
            if (_customerDic.Count <= 0)
            {
                _curTime = _spawnCharDuration;
            }

            _curTime += Time.deltaTime;

            if (_curTime >= _spawnCharDuration)
            {
                _curTime = 0;

                // The integer Random.Range excludes the upper bound, so the index is always valid.
                int noInCharListIndex = Random.Range(0, _noInCharList.Count);
                CustomerMotion cc = CharacterCache.Instance.GetCustomer(_noInCharList[noInCharListIndex]);
                cc.SetBarrow(GameObject.Instantiate(_barrow));
                cc.transform.SetParent(_insideScene.transform);
                cc.transform.position = _enterPoint.position;
                cc.transform.rotation = _enterPoint.rotation;
                cc.transform.localScale = new Vector3(0.027f, 0.027f, 0.027f);
                Customer customer = new Customer(cc);
                // Added to the dictionary before RemoveAt, because the name is still read through
                // the same index.
                _customerDic.Add(_noInCharList[noInCharListIndex], customer);
                _noInCharList.RemoveAt(noInCharListIndex);

                // A customer who arrives while another is being followed stays hidden until the
                // far view returns.
                if (_insideType == EINSIDETYPE.Near)
                {
                    customer.SetCustomerState(ECUSTOMERSTATE.AIWalkingHide, null);
                }

                _door.DoAutoDoorAnim(_insideType == EINSIDETYPE.Far);

                // Until the click-customer guide is done, spawned customers use the guided walk,
                // which calls CustomerArriveGuidePoint on arrival.
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer))
                {
                    cc.AIMoveBeginWithGuide(_pathPoints[0], CustomerArriveGuidePoint);
                }
                else
                {
                    cc.AIMoveBegin(_pathPoints[0]);
                }
            }
        }

        // Follows only while the customer moves. Otherwise the camera keeps its last position.
        if(_insideType == EINSIDETYPE.Near && _curCustomer != null && _curCustomer.Moving)
        {
            _gameCamera.transform.position = _curCustomer.CustomerPos + _cameraCharOffset;
        }
    }

    /// <summary>
    /// Enables customer taps and stores the position for re-showing the guide. It projects the
    /// world point through the game camera to place the click guide and its effect.
    /// </summary>
    void CustomerArriveGuidePoint(Vector3 customerPos)
    {
        _canClickCustomer = true;
        _guideCustomerPos = customerPos;
        Vector3 guidePos = _gameCamera.WorldToScreenPoint(customerPos);
        GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickCustomer, EGUIDETYPE.Click, -1, guidePos);
        GuideManager.Instance.ShowEffect(EGUIDETYPE.Click, guidePos);
    }

    /// <summary>
    /// Starts a press. Input is ignored while _handleable is false, as during the shopping window
    /// or the unlock effect. It resets drag state, forwards the click to the selected customer, and
    /// completes the right-move guide when the tap hits the near UI's right button.
    /// </summary>
    public override void OnClick(Vector2 clickPos)
    {
        if (_handleable == false)
            return;

        base.OnClick(clickPos);

        // 处理轻点到超市顾客信息
        _pressTime = 0;
        _drag = false;
        _press = true;
        _beginPoint = clickPos;
        _lastPoint = clickPos;

        if(_curCustomer!=null)
            _curCustomer.OnClick(clickPos);

        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_CustomerRightMove)
            && GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_CustomerRightMove
            && (((UIManager.Instance.GetLoadedUI(EUITYPE.SupermarketNear)) as UISupermarketNear).HitRightBtn(clickPos)))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_CustomerRightMove, true);

            // Chains to the next guide in order, the shopping list guide, unless it is already
            // done.
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickShoppingList))
            {
                ((UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList)) as UIShoppingList).ShowClickShoppingListGuide();
            }
        }
        
    }

    /// <summary>
    /// Runs every frame while held. Multi-touch and presses after the touch-up sentinel are
    /// skipped. A press becomes a drag after 0.5 seconds or beyond the scaled 20-pixel distance. In
    /// the far view, horizontal motion pans the camera along z once the click-customer guide is
    /// done and no tidy guide is showing.
    /// </summary>
    public override void OnPress(Vector2 clickPos)
    {
        if (_handleable == false || _press == false)
            return;

        if (Input.touchCount > 1 || _lastPoint == -Vector2.one)
            return;

        base.OnPress(clickPos);

        _pressTime += Time.deltaTime;
        if (_pressTime >= 0.5f)
        {
            _drag = true;
        }

        if (_drag == false && Vector2.Distance(_beginPoint, clickPos) > 20 * _screenScaleOffset)
            _drag = true;

        if (_curCustomer == null)
        {
            if (_lastPoint != clickPos && GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer) && !GuideManager.Instance.ShowingTidyGuide())
            {
                // A full screen-width swipe moves 22 units. For example, a swipe of half the
                // screen width moves the camera 11 units along z before clamping.
                float deltaZPos = (clickPos.x - _lastPoint.x) / Screen.width * 22;
                float curXpos = _gameCamera.transform.position.x;
                float curYpos = _gameCamera.transform.position.y;
                float curZpos = Mathf.Clamp(_gameCamera.transform.position.z + deltaZPos, -22.524f, -2.8f);
                _gameCamera.transform.position = new Vector3(curXpos, curYpos, curZpos);

                if (GuideManager.Instance.EffectShow)
                    GuideManager.Instance.CloseEffect();
            }
        }
        else
        {
            _curCustomer.OnPress(clickPos);
        }

        _lastPoint = clickPos;
    }

    /// <summary>
    /// Ends a press. In the near view the customer is told and the list guide is refreshed. A press
    /// that never became a drag is treated as a tap and raycast: a character selects that customer,
    /// and a shelf either starts a tidy step (far view) or walks the customer there (near view).
    /// </summary>
    public override void OnTouchUp(Vector2 clickPos)
    {
        if (_handleable == false || _press == false)
            return;

        base.OnTouchUp(clickPos);

        // Sentinel that stops OnPress until the next OnClick resets _lastPoint.
        _lastPoint = -Vector2.one;

        if (_curCustomer != null && _insideType == EINSIDETYPE.Near)
        {
            _curCustomer.OnTouchUp();
            ShowShoppingListGuide();
        }

        if (_drag == false)
        {
            Vector3 hitPos = Vector3.zero;
            Transform hitTransform = CommonUtil.RayHitTransform(clickPos, ref hitPos, LayerMask.NameToLayer("Barrow") );

            if(hitTransform != null)
            {
                if(hitTransform.gameObject.CompareTag("Character"))
                {
                    CustomerMotion cm = hitTransform.GetComponent<CustomerMotion>();
                    // Only a customer pushing a barrow can be selected, only when none is selected
                    // yet, after the guide point was reached, and while no tidy guide is showing.
                    if(cm != null && cm.HadBarrow && _curCustomer == null && _canClickCustomer && !GuideManager.Instance.ShowingTidyGuide())
                    {
                        SelectCustomer(_customerDic[cm.Name]);
                    }
                }
                else if(hitTransform.gameObject.CompareTag("Shelves"))
                {
                    if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer))
                    {
                        ShelvesMotion curShelves = hitTransform.GetComponent<ShelvesMotion>();
                        if (curShelves != null)
                        {
                            if (_insideType == EINSIDETYPE.Far)
                            {
                                // While the daily-use tidy guide is shown, taps on any other shelf
                                // are ignored.
                                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickDailyTidy)
                                    && GuideManager.Instance.GuideShow
                                    && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_ClickDailyTidy && curShelves.ShelvesType != ESHELVESTYPE.DailyUse)
                                {
                                    return;
                                }

                                UmengHandle.Instance.Event(UmengEvent.inside_shelves_tidy, curShelves.ShelvesType.ToString());

                                // A locked shelf only plays a voice line. A negative NeedScore
                                // selects the no_open_version clip instead of no_open_shelve.
                                if (ScoreManager.Instance.GetShelvesState(curShelves.ShelvesType) == ESHELVESSTATE.Lock)
                                {
                                    string curSoundName = "no_open_shelve";
                                    if (XmlManager.Instance.ShelvesData.GetShelvesData(curShelves.ShelvesType).NeedScore < 0)
                                    {
                                        curSoundName = "no_open_version";
                                    }
                                    AudioManager.Instance.StopSound(curSoundName);
                                    PlaySound("sound/maoxiaoshuai", curSoundName, false);
                                    return;
                                }

                                #region 引导显示管理
                                // Tapping a shelf completes that shelf's tidy guide and the
                                // first-tidy guide.
                                EGUIDENAME curGuideName = GuideManager.Instance.ShelvesTypeToTidyGuideName(curShelves.ShelvesType);
                                if (!GuideManager.Instance.GetGuideState(curGuideName))
                                {
                                    GuideManager.Instance.CloseGuide();
                                    GuideManager.Instance.CloseEffect();
                                    GuideManager.Instance.SetGuideState(curGuideName, true);
                                }
                                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_FirstTidyGuide))
                                {
                                    GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_FirstTidyGuide, true);
                                }
                                #endregion
                                // Only Clothes and Shoeshats steps receive the model as their
                                // GoStep parameter. All other shelves get null.
                                object param = null;
                                if (curShelves.ShelvesType == ESHELVESTYPE.Clothes || curShelves.ShelvesType == ESHELVESTYPE.Shoeshats)
                                {
                                    param = _model;
                                }

                                // The type is remembered so the camera recentres on this shelf
                                // after returning. The flags make QuitStep keep the scene and show
                                // the loading UI.
                                _lastTidyType = curShelves.ShelvesType;
                                _deactiveImmediately = false;
                                _showShelvesLoading = true;
                                BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, GameManager.ShelvesTypeToGameStep(curShelves.ShelvesType, _insideType), param);
                            }
                            else if (_insideType == EINSIDETYPE.Near && _curCustomer != null)
                            {
                                // Walks the customer only to a shelf that their list can buy from.
                                // ArriveTargetShelves then enters that shelf's step.
                                if (_curCustomer.CheckShelvesCanBuy(curShelves.ShelvesType))
                                {
                                    for (int i = 0; i < _shelvesPoints.Length; i++)
                                    {
                                        if (_shelvesPoints[i].ShelvesType == curShelves.ShelvesType)
                                        {
                                            _curCustomer.GotoShelvesPoint(_shelvesPoints[i], ArriveTargetShelves);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Clears press state at the end of every handled touch-up. The early returns above skip
        // this.
        _drag = false;
        _press = false;
        _pressTime = 0;
    }

    /// <summary>
    /// While new shelves are being unlocked, the far UI is paused. ShelvesUnlockEffectDone resumes
    /// it.
    /// </summary>
    void SupermarketFarOpened(UIBase ui)
    {
        if(ScoreManager.Instance.NewShelvesList.Count > 0)
        {
            (ui as UISupermarketFar).OnPause();
        }
    }

    /// <summary>
    /// Callback for each unlocked shelf's effect. It clears the pending unlock list, restores
    /// input, resumes the far UI, and points the tidy guide at the given shelf type.
    /// </summary>
    void ShelvesUnlockEffectDone(ESHELVESTYPE type)
    {
        ScoreManager.Instance.NewShelvesList.Clear();
        _handleable = true;
        (UIManager.Instance.GetLoadedUI(EUITYPE.SupermarketFar) as UISupermarketFar).OnResume();
        ShowEnterTidyGuide(type);
    }

    /// <summary>
    /// _curCustomer is set before the coroutine starts, because ShowConfirmWin and SetWindowData
    /// both read it.
    /// </summary>
    void SelectCustomer(Customer customer)
    {
        _curCustomer = customer;

        // 选中顾客后关闭顾客磁场指引
        if(!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer))
            GuideManager.Instance.CloseGuide();
        GuideManager.Instance.CloseEffect();

        StartCoroutine(ShowConfirmWin());
    }

    /// <summary>
    /// Loads the goods assets for the customer's list before showing the shopping list window.
    /// BeginShoppingCancelBtnClicked and QuitAndFinishCommon dispose the same list.
    /// </summary>
    IEnumerator ShowConfirmWin()
    {
        Dictionary<ESHELVESTYPE, List<string>> resourcePath = GoodsCache.Instance.MakeResourcePath(_curCustomer.GetGoodsDataList());
        yield return GoodsCache.Instance.LoadResouces(resourcePath, true, false);

        _curCustomer.ShowShoppingList();
        UIManager.Instance.OpenUI(EUITYPE.ShoppingListWin, SetWindowData);
    }

    /// <summary>
    /// Passes the customer to the shelf's game step and records which shelf was entered. BeginStep
    /// reads that record on return to pack the goods.
    /// </summary>
    void ArriveTargetShelves(ESHELVESTYPE shelvesType)
    {
        if (_curCustomer != null)
        {
            _deactiveImmediately = false;
            _showShelvesLoading = true;
            BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, GameManager.ShelvesTypeToGameStep(shelvesType, _insideType), _curCustomer);
            _curCustomer.CurEnterShelves = shelvesType;
        }
    }

    /// <summary>
    /// Neither flag is set, so QuitStep neither hides the scene nor shows the loading UI when going
    /// to settlement.
    /// </summary>
    void ArriveCashierPoint(CustomerMotion customer)
    {
        _deactiveImmediately = false;
        _showShelvesLoading = false;
        BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.Settlement, customer);
    }

    /// <summary>
    /// Blocks scene input while the window is open. Cancel restores input at once, and OK restores
    /// it one frame later.
    /// </summary>
    void SetWindowData(UIBase uI)
    {
        UIShoppingListWin win = (UIShoppingListWin)uI;
        _handleable = false;

        win.Init(false, _curCustomer, BeginShoppingOkBtnClicked, BeginShoppingCancelBtnClicked);
        if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer) == false)
        {
            win.ShowClickOkGuide();
        }
    }

    /// <summary>
    /// Switches to the near view. It marks the click-customer guide done, queues every shelf the
    /// customer can buy from, stops the AI walk, places the customer at turning point 0 facing 180
    /// degrees, swaps the UIs, and hides every other customer.
    /// </summary>
    void BeginShoppingOkBtnClicked()
    {
        _insideType = EINSIDETYPE.Near;

        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.CloseEffect();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickCustomer, true);
        }

        for (int i = 0; i < _shelvesPoints.Length; i++)
        {
            if (_curCustomer.CheckShelvesCanBuy(_shelvesPoints[i].ShelvesType))
            {
                _curCustomer.AddShelvesPointInList(_shelvesPoints[i].ShelvesType);
            }
        }

        _curCustomer.StopAIWalk(_turningPoints);
        _curCustomer.CustomerPos = _turningPoints[0].transform.position;
        _curCustomer.CustomerRot = new Vector3(0, 180f, 0);

        // Must run after CustomerPos is set, because the follow offset is computed from it.
        SetCameraNearCurCustomer();

        UIManager.Instance.CloseUI(EUITYPE.SupermarketFar);
        UIManager.Instance.CloseUI(EUITYPE.ShoppingListWin);
        UIManager.Instance.OpenUI(EUITYPE.ShoppingList, ShowShoppingList);
        UIManager.Instance.OpenUI(EUITYPE.SupermarketNear, ShowInitGuidepost);

        for (int i = 0; i < _charNames.Length; i++)
        {
            if (_customerDic.ContainsKey(_charNames[i]) && !_charNames[i].Equals(_curCustomer.Name))
            {
                _customerDic[_charNames[i]].SetCustomerState(ECUSTOMERSTATE.AIWalkingHide, null);
            }
        }

        UmengHandle.Instance.Event(UmengEvent.inside_agreen_shopping);

        // 下一帧恢复UI操作
        StartCoroutine(WaitOneFrame(()=> { _handleable = true; }));
    }

    /// <summary>
    /// Snaps the camera to the NearCamera anchor and stores anchor minus customer position as the
    /// follow offset. For example, an anchor at (0,5,-10) and a customer at (0,0,-4) give (0,5,-6).
    /// </summary>
    void SetCameraNearCurCustomer()
    {
        Transform curCamera = _insideScene.ArchorDic["NearCamera"] as Transform;
        Camera nearCamera = curCamera.GetComponent<Camera>();
        _gameCamera.transform.position = curCamera.position;
        _gameCamera.transform.rotation = curCamera.rotation;
        _gameCamera.fieldOfView = nearCamera.fieldOfView;
        _cameraCharOffset = _gameCamera.transform.position - _curCustomer.CustomerPos;
    }

    /// <summary>
    /// Drops the selection, frees the goods loaded in ShowConfirmWin, and re-enables input. The
    /// customer keeps walking in the far view.
    /// </summary>
    void BeginShoppingCancelBtnClicked()
    {
        UIManager.Instance.CloseUI(EUITYPE.ShoppingListWin);
        GoodsCache.Instance.DisposeResources(_curCustomer.GetGoodsDataList());
        _curCustomer = null;
        _handleable = true;
        UmengHandle.Instance.Event(UmengEvent.inside_refuse_shopping);
    }

    /// <summary>
    /// The quit button does nothing when no customer is selected.
    /// </summary>
    void OnQuitShoppingClick()
    {
        if (_curCustomer != null)
            QuitShoppingOkBtnClicked();
    }

    /// <summary>
    /// Returns to the far view. It restores the far camera and UIs, resets the shopping list UI,
    /// and removes the customer. The remaining customers walk again, and unused assets are unloaded
    /// afterwards.
    /// </summary>
    void QuitShoppingOkBtnClicked()
    {
        UIManager.Instance.CloseUI(EUITYPE.SupermarketNear);

        Transform curCamera = _insideScene.ArchorDic["FarCamera"] as Transform;
        Camera farCamera = curCamera.GetComponent<Camera>();
        _gameCamera.transform.position = curCamera.transform.position;
        _gameCamera.transform.rotation = curCamera.transform.rotation;
        _gameCamera.fieldOfView = farCamera.fieldOfView;

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_UI.UIShoppingList_Reset);
        UIManager.Instance.CloseUI(EUITYPE.ShoppingList);
        UIManager.Instance.OpenUI(EUITYPE.SupermarketFar);

        // Runs before the loop, so the departing customer is already gone from _customerDic and is
        // not set walking again.
        QuitAndFinishCommon();

        for (int i = 0; i < _charNames.Length; i++)
        {
            if (_customerDic.ContainsKey(_charNames[i]))
            {
                _customerDic[_charNames[i]].SetCustomerState(ECUSTOMERSTATE.AIWalking, _insideScene.transform);
            }
        }

        UmengHandle.Instance.Event(UmengEvent.inside_quit_shopping);

        ResetAudioPlayState();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fills the shopping list UI from the selected customer. The list guide is shown 0.1 seconds
    /// later, after the UI has been populated.
    /// </summary>
    void ShowShoppingList(UIBase ui)
    {
        UIShoppingList consumeList = ui as UIShoppingList;
        if (_curCustomer != null && consumeList != null)
        {
            consumeList.SetCustomerInfo(_curCustomer);

            ShoppingListData[] shoppingLists = _curCustomer.GetShoppingList();
            consumeList.SetMesh(shoppingLists);

            StartCoroutine(WaitSomeSecond(0.1f, () => { consumeList.ShowClickShoppingListGuide(); }));
        }
    }

    /// <summary>
    /// Initial near-view signposts: the general guidepost is hidden, the left one off and the right
    /// one on. Then the shared near-view guides are applied.
    /// </summary>
    void ShowInitGuidepost(UIBase ui)
    {
        UISupermarketNear nearCustomerUI = ui as UISupermarketNear;

        if (nearCustomerUI != null)
        {
            nearCustomerUI.ShowGuidepost(false);
            nearCustomerUI.SetLeftGuidepostState(false);
            nearCustomerUI.SetRightGuidepostState(true);
            ShowSupermarketNearGuide(ui);
        }
    }

    /// <summary>
    /// Sets the guidepost for the shelf just visited, then shows at most one movement guide, right
    /// before down, and only when no other guide is showing. The return button is enabled only
    /// while list items remain.
    /// </summary>
    void ShowSupermarketNearGuide(UIBase ui)
    {
        UISupermarketNear nearCustomerUI = ui as UISupermarketNear;

        if (nearCustomerUI != null)
        {
            if(_curCustomer.CurEnterShelves ==ESHELVESTYPE.Clothes)
                nearCustomerUI.ShowGuidepost(true);
            else if(_curCustomer.CurEnterShelves == ESHELVESTYPE.Snack)
                nearCustomerUI.ShowGuidepost(false);

            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_CustomerRightMove) && !GuideManager.Instance.GuideShow)
            {
                nearCustomerUI.ShowRightBtnGuide();
            }
            else if(!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_CustomerDownMove) && _curCustomer.CheckContainDownShelves() && !GuideManager.Instance.GuideShow)
            {
                nearCustomerUI.ShowDownBtnGuide();
            }

            nearCustomerUI.SetReturnBtnState(!_curCustomer.CheckAllShoppingListDone());
        }
    }

    /// <summary>
    /// Does nothing when the shopping list UI is not loaded.
    /// </summary>
    void ShowShoppingListGuide()
    {
        UIShoppingList consumeList = (UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingList)) as UIShoppingList;
        if (consumeList != null)
        {
            consumeList.ShowClickShoppingListGuide();
        }
    }

    /// <summary>
    /// Targets the given type, or the first unlocked shelf whose tidy guide is not done. It gives
    /// up when no such shelf exists or the click-customer guide is unfinished. The camera moves to
    /// that shelf, and a full guide shows for the first tidy, otherwise only the effect, one unit
    /// above the shelf.
    /// </summary>
    void ShowEnterTidyGuide(ESHELVESTYPE newType = ESHELVESTYPE.None)
    {
        EGUIDENAME curGuideName;
        ESHELVESTYPE targetType = newType;

        if (newType != ESHELVESTYPE.None)
        {
            curGuideName = GuideManager.Instance.ShelvesTypeToTidyGuideName(newType);
        }
        else
        {
            if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickCustomer) == false)
                return;

            curGuideName = EGUIDENAME.Guide_ClickDailyTidy;
            bool foundShelves = false;

            // 查找第一个已解锁且未完成整理引导的货架
            for (int i = 0; i < _shelvesPoints.Length; i++)
            {
                if (ScoreManager.Instance.GetShelvesState(_shelvesPoints[i].ShelvesType) != ESHELVESSTATE.Lock)
                {
                    curGuideName = GuideManager.Instance.ShelvesTypeToTidyGuideName(_shelvesPoints[i].ShelvesType);
                    if (!GuideManager.Instance.GetGuideState(curGuideName))
                    {
                        targetType = _shelvesPoints[i].ShelvesType;
                        foundShelves = true;
                        break;
                    }
                }
            }

            if (foundShelves == false)
                return;
        }

        ShelvesMotion targetShelves;
        _shelves.TryGetValue(targetType, out targetShelves);
        if (targetShelves != null)
        {
            Vector3 nearCameraPos = _gameCamera.transform.position;
            nearCameraPos.z = Mathf.Clamp(targetShelves.transform.position.z, -22.524f, -2.8f);
            _gameCamera.transform.position = nearCameraPos;
            Vector3 guideWorldPos = targetShelves.transform.position + new Vector3(0, 1f, 0);
            Vector3 guideScreenPos = _gameCamera.WorldToScreenPoint(guideWorldPos);

            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_FirstTidyGuide))
            {
                GuideManager.Instance.ShowGuide(curGuideName, EGUIDETYPE.Click, -1, guideScreenPos);
            }
            else
            {
                GuideManager.Instance.ShowEffect(EGUIDETYPE.Click, guideScreenPos);
            }

            GuideManager.Instance.SetTiding();
        }
    }

    /// <summary>
    /// Broadcast handler that toggles the door to its ding-dong-only sound mode.
    /// GetHeartWayAudioDone switches it back.
    /// </summary>
    void PlayGetHeartWayAudio()
    {
        _door.SetOnlyDingDong(true);
    }

    void GetHeartWayAudioDone()
    {
        _door.SetOnlyDingDong(false);
    }

    /// <summary>
    /// Forwards the up or down command to the selected customer. It does nothing when none is
    /// selected.
    /// </summary>
    void GotoLinkPoint()
    {
        if(_curCustomer != null)
        {
            _curCustomer.GotoLinkPoint();
        }
    }

    /// <summary>
    /// Shoeshats requests are routed to the Clothes point. The request is ignored without a
    /// customer, when the shelf is not on their list, or while control is withheld. Only the first
    /// matching point is used.
    /// </summary>
    void GotoShelvesPoint(ESHELVESTYPE type)
    {
        if(type == ESHELVESTYPE.Shoeshats)
        {
            type = ESHELVESTYPE.Clothes;
        }

        if(_curCustomer == null || _curCustomer.CheckShelvesCanBuy(type) == false || !_curCustomer.CanControl)
        {
            return;
        }

        for (int i = 0; i < _shelvesPoints.Length; i++)
        {
            if(_shelvesPoints[i].ShelvesType == type)
            {
                _curCustomer.GotoShelvesPoint(_shelvesPoints[i], ArriveTargetShelves);
                return;
            }
        }
    }

    /// <summary>
    /// Marks the finish for the next BeginStep, then removes the customer the same way a quit does.
    /// </summary>
    void ShoppingFinish()
    {
        _shoppingFinish = true;
        QuitAndFinishCommon();
    }

    /// <summary>
    /// Needs a selected customer. It frees their goods, destroys them, and returns the name to the
    /// pool, so that character can spawn again later.
    /// </summary>
    void QuitAndFinishCommon()
    {
        _insideType = EINSIDETYPE.Far;
        _handleable = true;
        GoodsCache.Instance.DisposeResources(_curCustomer.GetGoodsDataList());
        _curCustomer.DestoryCustomer();
        _customerDic.Remove(_curCustomer.Name);
        _noInCharList.Add(_curCustomer.Name);
        _curCustomer = null;
    }

    #region 资源加载
    /// <summary>
    /// Instantiates the scene under this manager and gathers its components. Deactivation is
    /// deferred one frame because the GetComponentsInChildren calls without includeInactive only
    /// find active objects. The searches start from this manager, not the scene root. Success or
    /// failure both decrement the load counter.
    /// </summary>
    void LoadInsideDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            GameObject iC = GameObject.Instantiate((GameObject)loadItem.AssetObjectDic[loadItem.AssetNameList[0]]);
            iC.name = "Inside";
            iC.transform.SetParent(transform);
            iC.transform.position = new Vector3(2000, 0, 0);
            _insideScene = iC.GetComponent<StepScreenArchor>();
            StartCoroutine(WaitOneFrame(() => { iC.SetActive(false); }));
            _loadInside = null;

            _needLoadResCount--;

            // The true argument includes inactive objects, so the template is found even when it
            // is hidden.
            _packageContainerPfb = GetComponentInChildren<PackageContainer>(true);

            _pathPoints = GetComponentsInChildren<AIPathPoint>();
            _aiShelvesPoints = GetComponentsInChildren<AIShelvesPoint>();
            _turningPoints = GetComponentsInChildren<TurningPoint>();

            _shelvesPoints = GetComponentsInChildren<ShelvesPoint>();

            _enterPoint = _insideScene.ArchorDic["EntranscePos"] as Transform;
            _cashierPoint = _insideScene.ArchorDic["CashierPos"] as Transform;

            _goodsForShowContainer = GetComponentInChildren<GoodsForShowContainer>(true);
            _shelves = new Dictionary<ESHELVESTYPE, ShelvesMotion>();
            // Shelves spawn over later frames, so _shelves may be incomplete when Prepare
            // finishes.
            StartCoroutine(SpawnShelvesAndGoods());

            _model = _insideScene.GetComponentInChildren<ModelMotion>(true);
            _door = _insideScene.GetComponentInChildren<DoorMotion>(true);
            _medalBoard = _insideScene.GetComponentInChildren<MedalBoardMotion>(true);
            _medalBoard.Init();
        }
        else
        {
            Debug.LogError("加载室内场景失败");
            _loadInside = null;
            _needLoadResCount--;
        }
    }

    /// <summary>
    /// Callback from GoodsForShowContainer. It puts the i-th object into cell i of that shelf and
    /// starts movement on any object with a SeafoodMotion. Types without a spawned shelf are
    /// ignored.
    /// </summary>
    void GoodsForShowLoadDone(ESHELVESTYPE type, List<GameObject> goods)
    {
        ShelvesMotion curShelves = null;
        if(_shelves.TryGetValue(type, out curShelves))
        {
            for (int i = 0; i < goods.Count; i++)
            {
                curShelves.PutObjToCell(i, goods[i]);
                SeafoodMotion cur = goods[i].GetComponent<SeafoodMotion>();
                if (cur != null)
                {
                    cur.BeginMove();
                }
            }
        }
    }

    /// <summary>
    /// Keeps an inactive barrow as a template that OnUpdate clones for each new customer. The asset
    /// item is unloaded once the instance exists.
    /// </summary>
    void LoadBarrowDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            GameObject iC = GameObject.Instantiate((GameObject)loadItem.AssetObjectDic[loadItem.AssetNameList[0]]);
            iC.name = "Barrow";
            iC.transform.SetParent(transform);
            iC.gameObject.SetActive(false);

            _barrow = iC.GetComponent<BarrowGameObj>();

            _needLoadResCount--;
            ResourcesManager.Instance.UnLoad(loadItem);

        }
        else
        {
            Debug.LogError("加载购物车失败");
            _needLoadResCount--;
        }
    }

    /// <summary>
    /// On success, the counter is decremented later in DelayUnloadBgm, so Prepare also waits for
    /// the clip's audio data to load.
    /// </summary>
    void LoadBgmDone(AssetItem loadItem)
    {
        if(loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            _bgm = loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as AudioClip;
            _bgm.LoadAudioData();
            StartCoroutine(DelayUnloadBgm(loadItem));
        }
        else
        {
            Debug.LogError("加载室内背景音乐失败");
            _needLoadResCount--;
        }
    }

    /// <summary>
    /// Polls until the clip data is loaded, then releases the Prepare wait and the asset item.
    /// </summary>
    IEnumerator DelayUnloadBgm(AssetItem loadItem)
    {
        yield return new WaitUntil(() => { return _bgm.loadState == AudioDataLoadState.Loaded; });

        _needLoadResCount--;
        ResourcesManager.Instance.UnLoad(loadItem);
    }
    #endregion

    #region 外部调用接口
    /// <summary>
    /// Destroys every spawned customer, returns all names to the pool, and frees all path and AI
    /// shelf points. Needs LoadInsideDone to have filled the point arrays.
    /// </summary>
    public void Reset()
    {
        _noInCharList.Clear();

        for (int i = 0; i < _charNames.Length; i++)
        {
            _noInCharList.Add(_charNames[i]);

            if (_customerDic.ContainsKey(_charNames[i]))
            {
                _customerDic[_charNames[i]].DestoryCustomer();
            }
        }
        _customerDic.Clear();

        for (int i = 0; i < _pathPoints.Length; i++)
        {
            _pathPoints[i].HadCustomer = false;
        }

        for (int i = 0; i < _aiShelvesPoints.Length; i++)
        {
            _aiShelvesPoints[i].HadCustomer = false;
        }
    }
    #endregion

    /// <summary>
    /// Spawns one shelf per ShelvesPoint, every 0.03 seconds. Each ShelvesPoint must have a
    /// distinct type, because Dictionary.Add throws on a duplicate key. The lock state picks the
    /// locked or unlocked display and is passed to the goods loader.
    /// </summary>
    IEnumerator SpawnShelvesAndGoods()
    {
        WaitForSeconds wfs = new WaitForSeconds(0.03f);

        for (int i = 0; i < _shelvesPoints.Length; i++)
        {
            ShelvesMotion curShelves = ShelvesCache.Instance.GetShelves(_shelvesPoints[i].ShelvesType);
            _shelves.Add(_shelvesPoints[i].ShelvesType, curShelves);
            curShelves.transform.SetParent(_shelvesPoints[i].ShelvesSetPos);
            curShelves.transform.ResetLocal();

            bool shelvesState = ScoreManager.Instance.GetShelvesState(_shelvesPoints[i].ShelvesType) == ESHELVESSTATE.Lock;
            StartCoroutine(_goodsForShowContainer.GetGoodsForShow(_shelvesPoints[i].ShelvesType, GoodsForShowLoadDone, shelvesState, true));

            if (shelvesState == true)
            {
                curShelves.ShowInsideLock();
            }
            else
            {
                curShelves.ShowInsideUnlock(false, null);
            }
            yield return wfs;
        }
    }
}
