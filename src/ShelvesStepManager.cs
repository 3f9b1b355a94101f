/*
 * Base step for shelf scenes. It loads a shelves scene prefab, attaches a cached shelves object to
 * the scene's ShelvesAnchor, loads goods resources and builds the goods display. It tears all of
 * this down on quit. Subclasses set the order: LoadShelvesScene must complete before LoadShelves
 * reads the anchor, and _shelves must be assigned before SetAllGoodsShow or QuitStep use it.
 * OnCellClick and SelectGoodsError are empty hooks for subclasses.
 */
using UnityEngine;
using UnityFramework;
using System.Collections;

public class ShelvesStepManager : GameStepBase
{
    /// <summary>
    /// Clip keys; PlaySelectErrorAudio picks one at random.
    /// </summary>
    protected string[] _selectErrorAudio = { "select_error_1", "select_error_2" };

    protected StepScreenArchor _shelvesScene;
    protected Shelves _shelves;

    public override void BeginStep()
    {
        base.BeginStep();

        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.DeactiveInsideScene);
    }

    public override void QuitStep()
    {
        base.QuitStep();

        // The scene is destroyed without a null check, while goods resources are released only
        // when _shelves was set.
        Destroy(_shelvesScene.gameObject);

        if(_shelves != null)
        {
            GoodsCache.Instance.DisposeResources(_shelves.GetNeedCacheGoodsDataList());
            _shelves = null;
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 加载货架场景
    /// </summary>
    /// <param name="path"></param>
    /// <param name="names"></param>
    /// <returns></returns>
    protected IEnumerator LoadShelvesScene(string path, params string[] names)     
    {
        //加载货架场景
        if (_shelvesScene == null)
        { 
            // Each call made while _shelvesScene is null issues a new request; the loop below
            // waits on the scene field itself, not on _needLoadResCount.
            AssetItem shelvesScene = new AssetItem(path, names).SetHotUpdate(true).
                SetFinishCallBack(LoadShelvesSceneDone, null, null);
            _needLoadResCount++;
            ResourcesManager.Instance.Load(shelvesScene);
        }

        while (_shelvesScene == null)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    protected void LoadShelvesSceneDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            GameObject sene = Instantiate(loadItem.AssetObjectDic[loadItem.AssetNameList[0]] as GameObject);
            GameObjectTool.ReplaceNameWithoutClone(sene);
            sene.transform.SetParent(transform);
            sene.transform.position = new Vector3(4000f, 0.0f, 0.0f);

            _shelvesScene = sene.GetComponent<StepScreenArchor>();
            ResourcesManager.Instance.UnLoad(loadItem);
            // Assigning _shelvesScene above is what ends the wait in LoadShelvesScene; on failure
            // it stays null.
            _needLoadResCount--;
        }
        else
        {
            Debug.LogError("加载货架场景失败");
        }
    }

    protected ShelvesMotion LoadShelves(ESHELVESTYPE shelvesType)
    {
        //加载目标物品
        ShelvesMotion shelves = ShelvesCache.Instance.GetShelves(shelvesType);
        if (shelves != null)
        {
            // The shelves are reset to the anchor's local origin. Only the Colliders on the
            // shelves root object are disabled; child colliders are left alone.
            Transform shelvesAnchor = _shelvesScene.ArchorDic["ShelvesAnchor"] as Transform;
            shelves.transform.SetParent(shelvesAnchor);//货架设置成锚点的子类
            shelves.transform.ResetLocal();

            Collider[] colls = shelves.GetComponents<Collider>();
            if (colls != null)
            {
                for (int i = 0; i < colls.Length; i++)
                {
                    colls[i].enabled = false;
                }
            }
            return shelves;
        }
        else
        {
            Debug.LogError("加载货架失败");
            return null;
        }
    }

    /// <summary>
    /// 设置所有货物外形（创建动画）
    /// </summary>
    protected virtual IEnumerator SetAllGoodsShow()
    {
        // Goods resources are loaded and awaited before any goods motion is created, so
        // InitAllGoodsMotions can use them.
        var goodsDataList = _shelves.GetNeedCacheGoodsDataList();
        var resNeedLoad = GoodsCache.Instance.MakeResourcePath(goodsDataList);
        yield return GoodsCache.Instance.LoadResouces(resNeedLoad);

        GameObject[] gameObjects = _shelves.InitAllGoodsMotions();
        _shelves.SetGoodsShowWithList(gameObjects);
        _shelves.InitGoodsStateShow();

        yield return null;
    }

    #region 委托方法

    /// <summary>
    /// 点击货架区域
    /// </summary>
    protected virtual void OnCellClick(int index) { }
    
    /// <summary>
    /// 选择商品失败
    /// </summary>
    protected virtual void SelectGoodsError(Goods goods) { }
    
    #endregion

    #region 音频效果

    /// <summary>
    /// 控制点击商品失败 猫小帅描述
    /// </summary>
    protected void PlaySelectErrorAudio()
    {
        // Random.Range with ints excludes the upper bound, so index 0 or 1 is chosen. Every error
        // clip is stopped first, so two never overlap.
        string audioClipkey = _selectErrorAudio[Random.Range(0, _selectErrorAudio.Length)];
        for (int i = 0; i < _selectErrorAudio.Length; i++)
        {
            AudioManager.Instance.StopSound(_selectErrorAudio[i]);
        }
        PlaySound("sound/maoxiaoshuai", audioClipkey);
    }

    #endregion

    #region 跳转室内

    /// <summary>
    /// 发送消息－－－－前往室内
    /// </summary>
    protected void GotoInsideStep()
    {
        // Passes null as the step parameter.
        BroadcastManager.Broadcast<EGAMESTEP, object>((ushort)EBROADCASTEVENT_GAME.GoStep, EGAMESTEP.Inside, null);
    }

    #endregion
}
