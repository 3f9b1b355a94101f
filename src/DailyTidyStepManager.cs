/*
 * Runs the daily-use tidying step, which needs no customer. Prepare reuses or builds the shelf,
 * fills its random and tidy goods lists, loads the scene and goods, places the shopowner, finds
 * the completion effect and waits for the click sound. BeginStep sets the camera and starts
 * tidying: the shopowner speaks, the voice clip plays, the guide appears and the return button
 * opens. Each correct click runs DoArrangement. When the shelf reports every item arranged, input
 * stays locked, the ending plays, and EndTidy closes the button and leaves after one second.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

// 日用整理阶段
public class DailyTidyStepManager : TidyStepManager {

    #region Data

    // 刷新特效
    private Transform _doneEffect;

    private string[] _audioEffect = new string[] { "common_click" };

    #endregion

    #region 环节管理

    public override IEnumerator Prepare(object customPar = null) {
        if(_shelves == null) {
            ShelvesData shelvesData = XmlManager.Instance.ShelvesData.GetShelvesData(ESHELVESTYPE.DailyUse);
            _shelves = new DailyUseShelves(shelvesData);
        }
        // Unlike the buying steps, the lists are filled without a shopping list.
        _shelves.SetRandomGoodsList();
        _shelves.SetTidyGoodsList();
        // 加载场景物体
        yield return LoadShelvesScene("gameobject/dailyuse", new string[] { "Dailyuse" });

        // 动态加载商品
        _shelves.InitMotion(LoadShelves(ESHELVESTYPE.DailyUse));
        _shelves.SetCellClickCallback(OnCellClick);
        // 设置所有商品显示
        yield return StartCoroutine(SetAllGoodsShow());

        // 模特
        Transform characterArchor = _shelvesScene.ArchorDic["CharacterPos"] as Transform;
        // _shopowner is assigned only here, and BeginTidy, DoArrangement and SelectGoodsError all
        // use it, so Prepare must run before BeginStep.
        _shopowner = CharacterCache.Instance.GetShopowner(characterArchor);

        // 完成特效
        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        // 加载音效
        AssetItem audioAssetItem = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        // Raised before Load, so the loop below cannot reach zero before this request is counted.
        _needLoadResCount += 1;
        ResourcesManager.Instance.Load(audioAssetItem);

        while(_needLoadResCount != 0) {
            yield return new WaitForFixedUpdate();
        }
    }

    public override void BeginStep() {
        base.BeginStep();

        // 设置摄像机位置信息
        Transform shelvesCameraArchor = _shelvesScene.ArchorDic["ShelvesCamera"] as Transform;
        _gameCamera.transform.position = shelvesCameraArchor.position;
        _gameCamera.transform.rotation = shelvesCameraArchor.rotation;
        _gameCamera.fieldOfView = shelvesCameraArchor.GetComponent<Camera>().fieldOfView;

        // 开始整理
        BeginTidy();
    }

    #endregion

    #region ITouchable

    public override void OnClick(Vector2 clickPos) {
        if(!_handleable)
            return;
        base.OnClick(clickPos);
        switch(_stage) {
            case EGAMESTEPSTAGE.WaitCellClick:
                _shelves.OnClick(clickPos);
                break;
        }
    }

    #endregion

    #region Step

    // 开始整理(日用品)
    protected override void BeginTidy() {
        base.BeginTidy();
        _stage = EGAMESTEPSTAGE.WaitCellClick;

        _shopowner.PlayTalk(ETALKINDEX.Two);
        // This clip is stopped by the same name, tidy_daily_a, in DoArrangement once tidying is
        // done.
        PlaySound("sound/maoxiaoshuai", "tidy_daily_a", false);
        // 设置点击商品的引导信息
        Vector3 useGoodsGuideCellPos = _shelves.GetShowGuideCell(EGOODSSTATE.Arrangement);
        Vector3 useGoodsGuideCellScreenPos = _gameCamera.WorldToScreenPoint(useGoodsGuideCellPos);
        if(!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickDailyArrangement)) {
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickDailyArrangement, EGUIDETYPE.Click, -1, useGoodsGuideCellScreenPos);
        } else {
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickDailyArrangement, EGUIDETYPE.Click, 8f, useGoodsGuideCellScreenPos);
        }

        // 显示回退按钮
        UIManager.Instance.OpenUI(EUITYPE.BtnReturn, OnUIBtnReturnOpen);
    }
    // 结束整理
    protected override void EndTidy() {
        base.EndTidy();
        // 隐藏回退按钮
        UIManager.Instance.CloseUI(EUITYPE.BtnReturn);
        // Invoke finds GotoInsideStep by its name string, so a rename breaks it silently.
        Invoke("GotoInsideStep", 1f);
    }

    // 准备整理
    protected override void DoArrangement(Goods goods) {
        base.DoArrangement(goods);
        goods.DoArrangementAnim();

        // 音效
        PlaySound(_audioEffectDic["common_click"], true);

        if(!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickDailyArrangement)) {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickDailyArrangement, true);
        } else {
            GuideManager.Instance.BreakAutoShow(false);
        }

        // On completion the stage stays IsDoAnim, and nothing here reopens it, so clicks are
        // ignored through the ending; otherwise the guide effect moves to the next cell still to
        // arrange.
        if(_shelves.CheckArrangementGoodsDone()) {
            _stage = EGAMESTEPSTAGE.IsDoAnim;
            ShopownerPlayEndingAnim();
            _doneEffect.gameObject.SetActive(true);
            AudioManager.Instance.StopSound("tidy_daily_a");
            PlayTidyDoneShopownerAudio();
            PlayTidyDoneEffectAudio();
        } else {
            // 设置引导
            Vector3 useGoodsGuideCellPos = _shelves.GetShowGuideCell(EGOODSSTATE.Arrangement);
            Vector3 useGoodsGuideCellScreenPos = _gameCamera.WorldToScreenPoint(useGoodsGuideCellPos);
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickDailyArrangement, EGUIDETYPE.Click, 8f, useGoodsGuideCellScreenPos);
        }
    }

    #endregion

    #region Error Func

    protected override void SelectGoodsError(Goods goods) {
        base.SelectGoodsError(goods);
        _stage = EGAMESTEPSTAGE.IsDoAnim;
        float time = goods.DoSelectErrorAnim();
        PlaySelectErrorAudio();
        // Unlike the buying steps, a wrong pick also makes the shopowner shake its head.
        _shopowner.PlayShakeHead();
        // Clicks reopen once the duration returned by the error animation has passed.
        StartCoroutine(WaitSomeSecond(time, () => { _stage = EGAMESTEPSTAGE.WaitCellClick; }));
        // 引导结束
        if(GuideManager.Instance.AutoShow) {
            GuideManager.Instance.BreakAutoShow(true);
        }
    }

    #endregion
}
