/*
 * Singleton cache of shelf prefabs keyed by the ShelvesType read from each prefab's ShelvesMotion.
 * LoadResouces asks ResourcesManager for the "pfb/shelves" assets by shelf name and waits until
 * _inited is set. DelayAddNewRes creates hidden templates spaced over time and then releases the
 * loaded item. GetShelves returns active clones of those templates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ShelvesCache : MonoSingleton<ShelvesCache>
{
    private Dictionary<ESHELVESTYPE, ShelvesMotion> _shelvesCacheDic;

    private bool _inited = false;

	public override void OnSingletonInit()
	{
		base.OnSingletonInit();
        _shelvesCacheDic = new Dictionary<ESHELVESTYPE, ShelvesMotion>();
	}

    /// <summary>
    /// After the first completed load, later calls return at once. Otherwise it waits fixed-update
    /// steps until a success or failure callback sets _inited.
    /// </summary>
    public IEnumerator LoadResouces(List<ShelvesData> dataList, bool hotUpdate)
    {
        if(!_inited)
        {
            string[] nameArray = new string[dataList.Count];
            for (int i = 0; i < dataList.Count;i++)
            {
                nameArray[i] = dataList[i].Name;
            }
            AssetItem assetItem = new AssetItem("pfb/shelves", nameArray).
                SetHotUpdate(hotUpdate).
                SetFinishCallBack(LoadResoucesDone);
            ResourcesManager.Instance.Load(assetItem);
            while (!_inited)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        yield return null;
    }

    private void LoadResoucesDone(AssetItem loadItem)
    {
        if(loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            StartCoroutine(DelayAddNewRes(loadItem));
        } 
        else
        {
            Debug.LogError("加载货架 失败");
            // Marks the cache done on failure too, so waiters resume with an empty cache.
            _inited = true;
        }
    }
    
    private IEnumerator DelayAddNewRes(AssetItem loadItem)
    {
        // Creates one template every 0.03 seconds. _inited is set only after all are added and the
        // item is unloaded.
        WaitForSeconds wfs = new WaitForSeconds(0.03f);
        for (int i = 0; i < loadItem.AssetNameList.Count; i++)
        {
            AddNewRes(loadItem.AssetNameList[i], loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject);
            yield return wfs;
        }
        ResourcesManager.Instance.UnLoad(loadItem);
        _inited = true;
        Debug.Log("加载货架到缓存 成功");
    }

    /// <summary>
    /// The key comes from the instance's ShelvesType, not from name. A repeated type replaces the
    /// stored template, and an instance without ShelvesMotion is not cached.
    /// </summary>
    public void AddNewRes(string name, GameObject pfb)
    {
        ShelvesMotion shelvesMotion = GameObject.Instantiate(pfb).GetComponent<ShelvesMotion>();
        if (shelvesMotion != null)
        {
            if(!_shelvesCacheDic.ContainsKey(shelvesMotion.ShelvesType))
            {
                _shelvesCacheDic.Add(shelvesMotion.ShelvesType, shelvesMotion);
            }
            else
            {
                _shelvesCacheDic[shelvesMotion.ShelvesType] = shelvesMotion;
            }
            shelvesMotion.transform.SetParent(this.transform);
            shelvesMotion.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Returns a new active clone of the cached template, or null for an uncached type.
    /// </summary>
    public ShelvesMotion GetShelves(ESHELVESTYPE type)
    {
        _shelvesCacheDic.TryGetValue(type, out ShelvesMotion shelvesMotion);
        if(shelvesMotion != null)
        {
            ShelvesMotion res = GameObject.Instantiate(shelvesMotion);
            GameObjectTool.ReplaceNameWithoutClone(res);
            res.gameObject.SetActive(true);
            return res;
        }
        return null;
    }
}
