/*
 * Runs the step shown after a customer finishes shopping. Prepare loads the scene asset on first
 * entry, fills the medal board and places the customer and barrow at scene anchors. BeginStep
 * moves the game camera, opens the UI and starts a thank-you line that repeats until the heart is
 * clicked. Once the UI opens, the score is added and any new shelves are fetched and filled with
 * hidden goods. After the heart flies, new shelves are shown first, then a new medal, and only
 * then is _clickQuit set and ShoppingDone invoked after 1.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityFramework;

public class ShoppingDoneStepManager : GameStepBase
{
    private StepScreenArchor _scene;
    private AssetItem _loadScene;

    private CustomerMotion _customer;

    private bool _clickHeart;
    private bool _clickQuit;

    private MedalBoardMotion _medalBoard;
    private GoodsForShowContainer _goodsForShow;
    private List<ShelvesMotion> _shelvesList;

    private Transform _medalEffect;

    public override IEnumerator Prepare(object customPar = null)
    {
        // The load starts only when there is neither a scene nor a load in progress; the pending
        // count is polled each fixed update until LoadSceneDone lowers it, which it does on
        // success and on failure.
        if (null == _scene && null == _loadScene)
        {
            _loadScene = new AssetItem("gameobject/shoppingdone", new string[] { "shoppingdone" }).SetHotUpdate(true).SetFinishCallBack(LoadSceneDone);
            _needLoadResCount = _needLoadResCount + 1;
            ResourcesManager.Instance.Load(_loadScene);
        }
        while (_needLoadResCount > 0)
        {
            yield return new WaitForFixedUpdate();
        }

        _medalBoard = _scene.GetComponentInChildren<MedalBoardMotion>(true);
        _medalBoard.Init();
        if (null != _medalBoard)
        {
            // Each name from GetFullCustomerName adds its cached medal to the board.
            string[] nameList = ScoreManager.Instance.GetFullCustomerName();
            for (int i = 0; i < nameList.Length; i++)
            {
                MedalGameObj medal = MedalCache.Instance.GetMedal(nameList[i]);
                _medalBoard.AddNewMedal(medal);
            }
        }
        _goodsForShow = _scene.GetComponentInChildren<GoodsForShowContainer>(true);

        _medalEffect = (_scene.ArchorDic["Recover"]) as Transform;

        // customPar must be the CustomerMotion; it is reparented under CharacterPos with its local
        // transform reset, and its barrow, if any, goes to BarrowPos.
        _customer = customPar as CustomerMotion;
        if (null == _customer)
        {
            Debug.LogError("customer is null");
        }
        else
        {
            Transform charPos = (_scene.ArchorDic["CharacterPos"]) as Transform;
            _customer.transform.SetParent(charPos);
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.DestorySettlementScene);
            _customer.transform.ResetLocal();

            if (_customer.Barrow != null)
            {
                Transform barrowPos = (_scene.ArchorDic["BarrowPos"]) as Transform;
                _customer.Barrow.SetPos(barrowPos);
            }
        }
        Debug.Log("ShoppingDone prepare done");
        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();

        _clickQuit = false;
        _clickHeart = false;

        // The shared game camera copies position, rotation and field of view from the scene's
        // Camera anchor.
        Transform camTrans = (_scene.ArchorDic["Camera"]) as Transform;
        Camera cam = camTrans.GetComponent<Camera>();
        _gameCamera.transform.position = camTrans.position;
        _gameCamera.transform.rotation = camTrans.rotation;
        _gameCamera.fieldOfView = cam.fieldOfView;

        UIManager.Instance.OpenUI(EUITYPE.ShoppingDone, UIShoppingDoneOpen);

        _customer.PlayCustomerAnim(ECUSTOMERANIMTYPE.ShoppingDone);

        // The line repeats: ThankAudioPlayDone starts DelayPlayThankAudio, which waits 5 s and
        // plays it again unless the heart has been clicked.
        PlaySound("sound/customer", _customer.Name + "_thank", true, ThankAudioPlayDone);
    }

    public override void QuitStep()
    {
        base.QuitStep();

        // The customer sits under this scene's CharacterPos, so it is moved to the Inside step
        // before the scene is destroyed, or it would be destroyed with it.
        _customer.transform.SetParent(GameManager.Instance.GetGameStep(EGAMESTEP.Inside).transform);

        UIManager.Instance.CloseUI(EUITYPE.ShoppingDone);

        GameObject.Destroy(_scene.gameObject);

        Resources.UnloadUnusedAssets();
    }

    public override void OnClick(Vector2 clickPos)
    {
        if (!_handleable)
        {
            return;
        }
        base.OnClick(clickPos);
        // _clickQuit is set only after the last animation; a click then cancels the pending 1.5 s
        // Invoke so the finish broadcasts are not sent a second time by ShoppingDone.
        if (_clickQuit)
        {
            CancelInvoke();
            _customer.ShoppingFinish();
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ShoppingFinish);
            BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.Inside, null);
        }
    }

    private void UIShoppingDoneOpen(UIBase ui)
    {
        UIShoppingDone done = ui as UIShoppingDone;
        if (done != null)
        {
            done.HeartEnlarge(ClickHeart, HeartFlyDone);
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickHeart))
            {
                Vector3 heartWorldPos = done.GetHeartPos();
                Vector3 heartScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(heartWorldPos);
                GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickHeart, EGUIDETYPE.Click, -1, heartScreenPos);
            }
        }

        // The score is added before NewShelvesList is read here.
        ScoreManager.Instance.AddScore(_customer.Name, 1);

        if (ScoreManager.Instance.NewShelvesList.Count > 0)
        {
            // The list is reused across visits and cleared before refilling.
            if (null == _shelvesList)
            {
                _shelvesList = new List<ShelvesMotion>();
            }
            else
            {
                _shelvesList.Clear();
            }
            for (int i = 0; i < ScoreManager.Instance.NewShelvesList.Count; i++)
            {
                ShelvesMotion shelves = ShelvesCache.Instance.GetShelves(ScoreManager.Instance.NewShelvesList[i]);
                _shelvesList.Add(shelves);
            }

            StartCoroutine(PreLoadGoods());
        }
    }

    private IEnumerator PreLoadGoods()
    {
        // Goods are loaded one shelves type at a time, each load waiting for the previous one.
        for (int i = 0; i < ScoreManager.Instance.NewShelvesList.Count; i++)
        {
            yield return StartCoroutine(_goodsForShow.GetGoodsForShow(ScoreManager.Instance.NewShelvesList[i], GoodsForShowLoadDone, false));
        }
    }

    private void GoodsForShowLoadDone(ESHELVESTYPE type, List<GameObject> goods)
    {
        ShelvesMotion shelves = null;
        for (int i = 0; i < _shelvesList.Count; i++)
        {
            if (_shelvesList[i].ShelvesType == type)
            {
                shelves = _shelvesList[i];
            }
        }
        if (null != shelves)
        {
            // Goods i goes into cell i; goods and shelves stay hidden until the new-shelves
            // display reveals them.
            for (int i = 0; i < goods.Count; i++)
            {
                shelves.PutObjToCell(i, goods[i]);
                goods[i].SetActive(false);
            }
            shelves.gameObject.SetActive(false);
        }
    }

    private void HeartFlyDone()
    {
        bool needQuit = true;
        if (ScoreManager.Instance.NewShelvesList.Count > 0)
        {
            needQuit = false;
            StartCoroutine(ShowNewShelves());
        }
        else if (!string.IsNullOrEmpty(ScoreManager.Instance.NewMedal))
        {
            needQuit = false;

            StartCoroutine(ShowNewMedal());
        }

        if (needQuit)
        {
            _clickQuit = true;
            base.Invoke("ShoppingDone", 1.5f);
        }
    }

    private void ClickHeart()
    {
        _clickHeart = true;
        // Stopping by name works only because DelayPlayThankAudio is started with the string
        // overload; this cancels a waiting replay.
        StopCoroutine("DelayPlayThankAudio");
    }

    private IEnumerator ShowNewShelves()
    {
        yield return new WaitForSeconds(0.5f);
        UIShoppingDone done = (UIShoppingDone)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone);
        if (null != done)
        {
            for (int i = 0; i < _shelvesList.Count; i++)
            {
                // Each shelves gets ShowShelvesEffectDone, which starts ShowGoods on every shelves
                // in the list.
                done.ShowNewShelves(_shelvesList[i], ShowShelvesEffectDone);
            }
        }
    }

    private void ShowShelvesEffectDone()
    {
        for (int i = 0; i < _shelvesList.Count; i++)
        {
            _shelvesList[i].ShowGoods(ShowNewShelvesGoodsDone);
        }
    }

    private IEnumerator ShowNewMedal()
    {
        yield return new WaitForSeconds(0.5f);
        UIShoppingDone done = (UIShoppingDone)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone);
        if (null != done)
        {
            done.ShowNewMedal(ScoreManager.Instance.NewMedal, ShowNewMedalInUIDone);
        }
    }

    private void ShowNewMedalInUIDone(MedalGameObj medal)
    {
        UIShoppingDone done = (UIShoppingDone)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone);
        if (null != done)
        {
            done.HideMask();
        }

        // The medal flies from the MedalFarPos anchor onto the board, with the Recover anchor as
        // its effect there.
        medal.EffectInMedalBoard = _medalEffect;
        Transform medalFarPos = (_scene.ArchorDic["MedalFarPos"]) as Transform;
        _medalBoard.AddNewMedalAnim(medal, medalFarPos.position, ShowNewMedalDone);
    }

    private void ShowNewMedalDone()
    {
        _clickQuit = true;
        base.Invoke("ShoppingDone", 1.5f);
    }

    private void ShowNewShelvesGoodsDone()
    {
        // Returns until every shelves reports UnlockEffectDone, so only the last completion goes
        // on to the medal or the quit.
        for (int i = 0; i < _shelvesList.Count; i++)
        {
            if (!_shelvesList[i].UnlockEffectDone)
            {
                return;
            }
        }

        bool needQuit = true;
        if (!string.IsNullOrEmpty(ScoreManager.Instance.NewMedal))
        {
            needQuit = false;
            UIShoppingDone done = (UIShoppingDone)UIManager.Instance.GetLoadedUI(EUITYPE.ShoppingDone);
            if (null != done)
            {
                // The shelves panel is hidden before the medal is shown.
                done.HideNewShelves();
                done.ShowNewMedal(ScoreManager.Instance.NewMedal, ShowNewMedalInUIDone);
            }
        }

        if (needQuit)
        {
            _clickQuit = true;
            base.Invoke("ShoppingDone", 1.5f);
        }
    }

    private void ShoppingDone()
    {
        _customer.ShoppingFinish();
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ShoppingFinish);
        BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.Inside, null);
    }

    private void ThankAudioPlayDone(AudioClip clip)
    {
        // The clip's sample data is released after each play before the next wait.
        clip.UnloadAudioData();
        StartCoroutine("DelayPlayThankAudio");
    }

    private IEnumerator DelayPlayThankAudio()
    {
        yield return new WaitForSeconds(5f);
        if (!_clickHeart)
        {
            PlaySound("sound/customer", _customer.Name + "_thank", true, ThankAudioPlayDone);
        }
    }

    private void LoadSceneDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            // The first named asset is instantiated under this step and placed at x 8000, away
            // from the origin; BeginStep points the camera at its anchor. The load item is
            // released once the instance exists.
            GameObject scene = GameObject.Instantiate(loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject);
            scene.name = "ShoppingDone";
            scene.transform.SetParent(transform);
            scene.transform.position = new Vector3(8000f, 0f, 0f);
            _scene = scene.GetComponent<StepScreenArchor>();

            ResourcesManager.Instance.UnLoad(loadItem);
            _loadScene = null;
            _needLoadResCount--;
        }
        else
        {
            // On failure the count still drops so Prepare's wait ends, but _scene stays null.
            Debug.LogError("加载购物完成场景失败");
            _loadScene = null;
            _needLoadResCount--;
        }
    }
}
