/*
 * Loads medal prefabs from "pfb/medal" as one batch and keeps a hidden template of each by name.
 * LoadResouces polls _inited while LoadResoucesDone either starts DelayAddNewRes or, on failure,
 * sets _inited at once. DelayAddNewRes builds one template every 0.03 seconds, unloads the batch
 * and then sets _inited. GetMedal returns an active, unparented copy, or logs an error and returns
 * null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class MedalCache : MonoSingleton<MedalCache>
{
    private Dictionary<string, MedalGameObj> _medalCacheDic;
    /// <summary>
    /// Becomes true after success or failure alike. Once it is true, later LoadResouces calls
    /// return without loading.
    /// </summary>
    private bool _inited;

    public override void OnSingletonInit()
    {
        base.OnSingletonInit();
        _medalCacheDic = new Dictionary<string, MedalGameObj>();
    }
    
    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="hotUpdate"></param>
    /// <returns></returns>
    public IEnumerator LoadResouces( string[] dataList, bool hotUpdate)
    {
        if (!_inited)
        {
            AssetItem temp = new AssetItem("pfb/medal", dataList).SetHotUpdate(hotUpdate).SetFinishCallBack(LoadResoucesDone);
            ResourcesManager.Instance.Load(temp);

            while (!_inited)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        yield return null;
    }

    /// <summary>
    /// 添加勋章资源
    /// </summary>
    /// <param name="medalName">勋章名，文件名</param>
    /// <param name="obj">勋章资源</param>
    private void AddNewRes(string medalName, GameObject obj)
    {
		GameObject res = Instantiate(obj);
		res.name = medalName;
		res.transform.SetParent(transform);
		// The template is hidden under this cache. Copies made from it start inactive until
		// GetMedal activates them.
		res.gameObject.SetActive(false);
		if (!_medalCacheDic.ContainsKey(medalName))
		{
			_medalCacheDic.Add(medalName, null);
		}
		// A prefab without MedalGameObj stores null here, and GetMedal then treats that name as
		// not found.
		_medalCacheDic[medalName] = res.GetComponent<MedalGameObj>();
    }

    /// <summary>
    /// 获取勋章资源
    /// </summary>
    /// <param name="medalName"></param>
    /// <returns></returns>
    public MedalGameObj GetMedal(string medalName)
    {
        MedalGameObj cached;
        _medalCacheDic.TryGetValue(medalName, out cached);
        if(cached == null)
        {
            Debug.LogError("未找到勋章：" + medalName);
            return null;
        }
        
        var instance =  Instantiate(cached);
        // Activation is needed because the template is inactive. The copy is not parented.
        instance.gameObject.SetActive(true);
        
        return instance;
    }
    
    /// <summary>
    /// 延帧添加勋章
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayAddNewRes(AssetItem loadItem)
    {
        WaitForSeconds wfs = new WaitForSeconds(0.03f);
        for (int i = 0; i < loadItem.AssetNameList.Count; i++)
        {
            AddNewRes(loadItem.AssetNameList[i], loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject);
            yield return wfs;
        }
        ResourcesManager.Instance.UnLoad(loadItem);
        _inited = true;
        Debug.Log("加载勋章到缓存 成功");
    }

    /// <summary>
    /// 当一整个AssetItem加载完成的回调
    /// </summary>
    /// <param name="loadItem"></param>
    private void LoadResoucesDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            StartCoroutine(DelayAddNewRes(loadItem));
        }
        else
        {
            Debug.LogError("加载勋章 失败");
            // _inited is still set so the waiting coroutine ends, leaving the cache empty.
            _inited = true;
        }
    }
}
