/*
 * Runs the clothes-tidy step, where the player dresses a shared character model. Prepare builds a
 * list of every goods entry whose shelves type is Clothes, loads the resources for that list and
 * the scene, and places the ModelMotion passed in at the scene's model anchor. It then waits for
 * the click sound to load. BeginStep subscribes to the rotate, wear/takeoff and quit broadcasts,
 * moves the camera and opens the tidy UI, and touches go to the model until the stage is
 * StepFinish. EndTidy shows the done effect and moves on after three seconds. QuitStep resets the
 * model, removes the scene and listeners, and releases the goods list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityFramework;

/// <summary>
/// 衣物整理流程
/// </summary>
public class ClothesTidyStepManager : TidyStepManager
{
    #region 成员变量
    private string[] _audioEffect = new string[] { "common_click" };
    /// <summary>
    /// Built on the first Prepare and rebuilt only when null or empty; QuitStep releases the
    /// resources with this same list.
    /// </summary>
    private List<GoodsData> _clothesList;
    Model _model; //场景中的人物模型
    Transform _doneEffect; //穿戴完毕特效
    #endregion

    #region 公开方法
    public override IEnumerator Prepare(object customPar = null)
    {
        //资源加载

        //预加载货架资源
        if (_clothesList == null || _clothesList.Count <= 0)
        {
            _clothesList = new List<GoodsData>();
            for (int i = 0; i < XmlManager.Instance.GoodsData.GoodsDataList.Count; i++)
            {
                // ShelvesType is stored as a byte, so the enum is cast before comparing.
                if (XmlManager.Instance.GoodsData.GoodsDataList[i].ShelvesType == (byte)ESHELVESTYPE.Clothes)
                {
                    _clothesList.Add(XmlManager.Instance.GoodsData.GoodsDataList[i]);
                }
            }
        }
        Dictionary<ESHELVESTYPE, List<string>> clothesResPathDic = GoodsCache.Instance.MakeResourcePath(_clothesList);
        yield return GoodsCache.Instance.LoadResouces(clothesResPathDic, true, false);

        yield return LoadShelvesScene("gameobject/clothes", "Clothes");
        //生成玩家模型，公用
        if (_model == null)
        {
            // Runs only when _model is null, which QuitStep guarantees. If customPar is not a
            // ModelMotion, the SetParent call below throws NullReferenceException.
            ModelMotion modelMotion = customPar as ModelMotion;
            Transform modelArchor = _shelvesScene.ArchorDic["ModelPos"] as Transform;
            _model = new Model();
            _model.OnInit(modelMotion);
            modelMotion.transform.SetParent(modelArchor);
            modelMotion.transform.ResetLocal();
        }
        // Kept inactive until EndTidy switches it on.
        _doneEffect = _shelvesScene.ArchorDic["Recover"] as Transform;

        (_shelvesScene.ArchorDic["TablePos"] as Transform).gameObject.SetActive(true);

        AssetItem audioEffectsAsset = new AssetItem("sound/effect", _audioEffect).SetHotUpdate(true).SetFinishCallBack(LoadAudioEffectDone);
        _needLoadResCount++;
        ResourcesManager.Instance.Load(audioEffectsAsset);

        while (_needLoadResCount != 0)
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }

    public override void BeginStep()
    {
        base.BeginStep();

        // Each listener is removed with the same signature in QuitStep.
        BroadcastManager.AddListener<int>((ushort)EBROADCASTEVENT_GAME.ModelRotateAround, ModelRotateAround);
        BroadcastManager.AddListener<string, EBODYPARTTYPE>((ushort)EBROADCASTEVENT_GAME.ModelWearOrTakeoffClothes, WearOrTakeoffClothes);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_GAME.QuitClothesTidy, EndTidy);

        //相机视角移动
        Transform buyCamera = _shelvesScene.ArchorDic["TidyCamera"] as Transform;
        _gameCamera.transform.position = buyCamera.position;
        _gameCamera.transform.rotation = buyCamera.rotation;
        _gameCamera.fieldOfView = buyCamera.GetComponent<Camera>().fieldOfView;

        BeginTidy();
    }

    public override void QuitStep()
    {
        //切换至下一步模型数据初始化
        _model.ResetInside();
        // The model is reset before the reference is dropped, and the null makes the next Prepare
        // attach the model again.
        _model = null;

        Destroy(_shelvesScene.gameObject);

        BroadcastManager.RemoveListener<int>((ushort)EBROADCASTEVENT_GAME.ModelRotateAround, ModelRotateAround);
        BroadcastManager.RemoveListener<string, EBODYPARTTYPE>((ushort)EBROADCASTEVENT_GAME.ModelWearOrTakeoffClothes, WearOrTakeoffClothes);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_GAME.QuitClothesTidy, EndTidy);

        //回收货架缓存
        GoodsCache.Instance.DisposeResources(_clothesList);
        UIManager.Instance.CloseUI(EUITYPE.ClothesTidy, null);
    }

    public override void OnClick(Vector2 clickPos)
    {
        base.OnClick(clickPos);
        // The base handler still runs; only forwarding to the model stops once the step is
        // finished.
        if (_stage == EGAMESTEPSTAGE.StepFinish)
        {
            return;
        }
        if (_model != null)
        {
            _model.OnClick(clickPos);
        }
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);
        if (_stage == EGAMESTEPSTAGE.StepFinish)
        {
            return;
        }
        if (_model != null)
        {
            _model.OnPress(clickPos);
        }
    }

    public override void OnTouchUp(Vector2 clickPos)
    {
        base.OnTouchUp(clickPos);
        if (_stage == EGAMESTEPSTAGE.StepFinish)
        {
            return;
        }
        if (_model != null)
        {
            _model.OnUp(clickPos);
        }
    }
    #endregion

    #region 私有方法
    protected override void BeginTidy()
    {
        base.BeginTidy();
        UIManager.Instance.OpenUI(EUITYPE.ClothesTidy, UIOpened);
        // This voice clip is stopped in EndTidy.
        GameStepBase.PlaySound("sound/maoxiaoshuai", "tidy_clothes", false);
    }

    void UIOpened(UIBase ui)
    {
        UIClothesTidy clothesTidy = ui as UIClothesTidy;
        if (clothesTidy != null && _model != null)
        {
            clothesTidy.SetLeftRightBtnPos(_model.ModelPos);
            // The UI gets its own copy, so changes to it do not touch _clothesList.
            List<GoodsData> clothesList = new List<GoodsData>(_clothesList);
            clothesTidy.SetMesh(clothesList);
            // While Guide_ClickClothFirstUI is not recorded, the second-UI guide is shown; once it
            // is recorded, the first-UI guide is shown.
            if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothFirstUI))
            {
                clothesTidy.ShowSecondUIClickGuide();
            }
            else
            {
                clothesTidy.ShowFirstUIClickGuide();
            }
        }
    }
    #endregion

    #region 消息响应
    void ModelRotateAround(int direction)
    {
        _model.RotateAround(direction);
    }

    void WearOrTakeoffClothes(string goodsName, EBODYPARTTYPE bodyPart)
    {
        PlaySound(_audioEffectDic["common_click"]);
        _model.WearOrTakeoffClothes(goodsName, bodyPart);

        UIClothesTidy uiClothesTidy = UIManager.Instance.GetLoadedUI(EUITYPE.ClothesTidy) as UIClothesTidy;
        // Before the finish-button guide is recorded, nothing happens while any guide is showing;
        // otherwise the guide appears from two worn items up. After it is recorded, one worn item
        // is enough to show the button effect.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothFinishBtn))
        {
            if (GuideManager.Instance.GuideShow)
            {
                return;
            }
            if (_model.GetWearCnt() >= 2&& uiClothesTidy!=null)
            {
                uiClothesTidy.ShowFinishBtnClickGuide();
            }
        }
        else
        {
            if (_model.GetWearCnt() >= 1&&uiClothesTidy!=null)
            {
                uiClothesTidy.ShowFinishBtnClickEffect();
            }
        }
    }

    protected override void EndTidy()
    {
        base.EndTidy();
        _model.SendUmeng();
        _doneEffect.gameObject.SetActive(true);
        // The tidy voice is stopped first so the shop-owner audio can play.
        AudioManager.Instance.StopSound("tidy_clothes");//停止正在播放的声音以使shopowner的声音能够正常播放
        PlayTidyDoneShopownerAudio();
        PlayTidyDoneEffectAudio();
        // Invoked by method name three seconds later.
        Invoke("GotoInsideStep", 3);
    }
    #endregion

}
