/*
 * Loads goods prefabs grouped by shelf type, keeps a hidden template of each by name, and gives
 * out copies. MakeResourcePath groups names into lists per shelf type and moves clothes whose
 * names contain "head" or "foot" into Shoeshats. LoadResouces then issues one AssetItem per group
 * and waits until the callback has counted every batch down. The callback builds templates either
 * at once or, with delaySpawn, one every 0.03 seconds in a coroutine. DisposeResources destroys
 * templates and nulls their entries, after which GetGoodsRes returns null for those names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class GoodsCache : MonoSingleton<GoodsCache>
{
    private Dictionary<string, GoodsMotion> _goodsCacheDic;
    /// <summary>
    /// This counts batches still outstanding. It goes up once per load and down once per callback,
    /// on success or failure, and it is not reset between calls.
    /// </summary>
    private int _needLoadCnt;
    /// <summary>
    /// This is a single shared field, so the value from the latest LoadResouces call applies to
    /// every batch that finishes afterwards, including batches started earlier.
    /// </summary>
    private bool _delaySpawn;

    public override void OnSingletonInit()
    {
        base.OnSingletonInit();
        _goodsCacheDic = new Dictionary<string, GoodsMotion>();
    }

    /// <summary>
    /// 获取货架对应的资源目录
    /// </summary>
    /// <param name="dataList">用到的商品数据</param>
    /// <returns></returns>
    public Dictionary<ESHELVESTYPE, List<string>> MakeResourcePath(List<GoodsData> dataList)
    {
        var resShouldLoadDic = new Dictionary<ESHELVESTYPE, List<string>>();//需要加载的资源
        for (int i = 0; i < dataList.Count; i++)
        {
            List<string> tempList = null;
            ESHELVESTYPE shelvesType = (ESHELVESTYPE)dataList[i].ShelvesType;
            
            if (shelvesType == ESHELVESTYPE.Clothes)
            {
                // With ShelvesType Clothes, a name like "red_head" goes to the Shoeshats list
                // while "red_shirt" stays in Clothes. The Contains check is case-sensitive.
                if (dataList[i].Name.Contains("head") || dataList[i].Name.Contains("foot"))
                {
                    shelvesType = ESHELVESTYPE.Shoeshats;
                }
            }
            
            if (!resShouldLoadDic.TryGetValue(shelvesType, out tempList))
            {
                tempList = new List<string>();
                resShouldLoadDic.Add(shelvesType, tempList);
            }
            // Names are appended in input order. A repeated name appears twice in its list.
            tempList.Add(dataList[i].Name);
        }
        return resShouldLoadDic;
    }
        /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="resShouldLoadDic">资源目录</param>
    /// <param name="hotUpdate">true检查更新，false直接加载</param>
    /// <param name="delaySpawn">延帧实例化</param>
    /// <returns></returns>
    public IEnumerator LoadResouces(Dictionary<ESHELVESTYPE , List<string>> resShouldLoadDic, bool hotUpdate = true, bool delaySpawn = false)
    {
        _delaySpawn = delaySpawn;
        var keys = new ESHELVESTYPE[resShouldLoadDic.Keys.Count];
        resShouldLoadDic.Keys.CopyTo(keys, 0);
        for (int i = 0; i < keys.Length; i++)
        {
            ESHELVESTYPE key = keys[i];
            // The folder comes from the lowercased enum name, so Shoeshats loads from
            // "goods/shoeshats".
            AssetItem temp = new AssetItem("goods/" + key.ToString().ToLower(), resShouldLoadDic[keys[i]].ToArray()).SetHotUpdate(hotUpdate).SetFinishCallBack(LoadResoucesDone);
            // The batch is counted before Load is called, so a callback that runs during Load
            // still decrements a batch that was counted.
            _needLoadCnt += 1;
            ResourcesManager.Instance.Load(temp);
        }

        // The wait ends once every batch has reported, whether it succeeded or failed.
        while (_needLoadCnt > 0)
        {
            yield return new WaitForFixedUpdate();
        }

        yield return null;
    }

    /// <summary>
    /// 当一整个AssetItem加载完成的回调
    /// </summary>
    /// <param name="loadItem"></param>
    private void LoadResoucesDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            if (_delaySpawn)
            {
                StartCoroutine(DelayAddNewGoodsRes(loadItem));
            }
            else
            {
                for (int i = 0; i < loadItem.AssetNameList.Count; i++)
                {
                    AddNewGoodsRes(loadItem.AssetNameList[i], loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject);
                }
                // The batch is unloaded only after all templates exist, and then it is marked as
                // done.
                ResourcesManager.Instance.UnLoad(loadItem);
                _needLoadCnt--;
                Debug.Log("加载商品到缓存 成功");
            }
        }
        else
        {
            Debug.LogError("加载商品 失败");
            _needLoadCnt--;
        }
    }

    /// <summary>
    /// 延帧添加商品
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayAddNewGoodsRes(AssetItem loadItem)
    {
        WaitForSeconds wfs = new WaitForSeconds(0.03f);
        for (int i = 0; i < loadItem.AssetNameList.Count; i++)
        {
            AddNewGoodsRes(loadItem.AssetNameList[i], loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject);
            yield return wfs;
        }
        ResourcesManager.Instance.UnLoad(loadItem);
        _needLoadCnt--;
        Debug.Log("加载商品到缓存 成功");
    }

    /// <summary>
    /// 添加商品资源
    /// </summary>
    /// <param name="goodName">商品名，文件名</param>
    /// <param name="pfb">商品资源</param>
    public void AddNewGoodsRes(string goodName, GameObject pfb)
    {
        // Each prefab must carry GoodsMotion, otherwise tempGoods is null and the next line
        // throws.
        var tempGoods = Instantiate(pfb).GetComponent<GoodsMotion>();
        tempGoods.gameObject.name = goodName;
        tempGoods.transform.SetParent(transform);
        tempGoods.gameObject.SetActive(false);
        // If the same name is added again, its entry points to the newest template.
        if (_goodsCacheDic.ContainsKey(goodName))
        {
            _goodsCacheDic[goodName] = tempGoods;
        }
        else
        {
            _goodsCacheDic.Add(goodName, tempGoods);
        }
    }

    /// <summary>
    /// 释放某些商品资源
    /// </summary>
    /// <param name="dataList">商品资源数据</param>
    public void DisposeResources(List<GoodsData> dataList)
    {
        for (int i = 0; i < dataList.Count; i++)
        {
            string goodsName = dataList[i].Name;
            // Unlike the string overload, this uses the indexer directly, so every name must
            // already have been loaded or it throws KeyNotFoundException.
            if (_goodsCacheDic[goodsName] != null)
            {
                Destroy(_goodsCacheDic[goodsName].gameObject);
                // The entry is set to null rather than removed, so the getters treat it as absent
                // and a later AddNewGoodsRes can fill it again.
                _goodsCacheDic[goodsName] = null;
            }
        }

        // This asks Unity to free assets that nothing references any more. The returned operation
        // is not awaited.
        Resources.UnloadUnusedAssets();
    }

    public void DisposeResources(List<string> dataList)
    {
        for (int i = 0; i < dataList.Count; i++)
        {
            if (_goodsCacheDic.ContainsKey(dataList[i]) && _goodsCacheDic[dataList[i]] != null)
            {
                Destroy(_goodsCacheDic[dataList[i]].gameObject);
                _goodsCacheDic[dataList[i]] = null;
            }
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 获取商品资源
    /// </summary>
    /// <param name="goodsName">商品名</param>
    /// <returns></returns>
    public GoodsMotion GetGoodsRes(string goodsName)
    {
        if (_goodsCacheDic.ContainsKey(goodsName) && _goodsCacheDic[goodsName] != null)
        {
            // The copy has no parent and is activated, because the template it comes from is
            // inactive.
            var motion = Instantiate<GoodsMotion>(_goodsCacheDic[goodsName]);
            motion.gameObject.ReplaceNameWithoutClone();
            motion.gameObject.SetActive(true);
            return motion;
        }

        return null;
    }

    /// <summary>
    /// 获取商品资源
    /// </summary>
    /// <param name="goodsName">商品名</param>
    /// <returns></returns>
    public GoodsMotion GetGoodsRes(string goodsName, Transform parent)
    {
        if (_goodsCacheDic.ContainsKey(goodsName) && _goodsCacheDic[goodsName] != null)
        {
            // The copy is placed under the parent but left inactive like its template, so the
            // caller must activate it.
            var motion = Instantiate<GoodsMotion>(_goodsCacheDic[goodsName], parent);
            motion.gameObject.ReplaceNameWithoutClone();
            return motion;
        }

        return null;
    }
}
