/*
 * Singleton cache of package prefabs keyed by EPACKAGETYPE. LoadResouces asks ResourcesManager for
 * the "pfb/package" assets and waits until the load callback chain sets _inited. DelayAddNewRes
 * then creates one hidden template per asset, applies scales from XmlManager and releases the
 * loaded item. GetPackageRes hands out active clones of those templates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class PackageCache : MonoSingleton<PackageCache>
{
    private Dictionary<EPACKAGETYPE, PackageGameObj> _packageDic;

    private bool _inited = false;

    public override void OnSingletonInit()
    {
        base.OnSingletonInit();
        _packageDic = new Dictionary<EPACKAGETYPE, PackageGameObj>();
    }

    /// <summary>
    /// Asset keys are the integer value of each bag type as a string, so type 3 is requested as "3"
    /// and parsed back to 3 on arrival. After the first completed load, later calls return at once.
    /// </summary>
    public IEnumerator LoadResouces(List<PackageData> dataList, bool hotUpdate)
    {
        if(!_inited)
        {
            string[] keyArray = new string[dataList.Count];
            for (int i = 0; i < dataList.Count; i++)
            {
                keyArray[i] = ((int)dataList[i].PackingBagType).ToString();
            }
            AssetItem assetItem = new AssetItem("pfb/package", keyArray).
                SetHotUpdate(hotUpdate).
                SetFinishCallBack(LoadResoucesDone);
            ResourcesManager.Instance.Load(assetItem);
            // Waits fixed-update steps until either the success path or the failure path sets
            // _inited.
            while (!_inited)
            {
                yield return new WaitForFixedUpdate();
            }
        }
        yield return null;
    }

    private void LoadResoucesDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            StartCoroutine(DelayAddNewRes(loadItem));
        }
        else
        {
            Debug.LogError("加载包装 失败");
            // Marks the cache done on failure too, so the waiting coroutine ends with an empty
            // cache.
            _inited = true;
        }
    }

    private IEnumerator DelayAddNewRes(AssetItem loadItem)
    {
        // Creates one template every 0.03 seconds instead of all in one frame.
        WaitForSeconds wfs = new WaitForSeconds(0.03f);
        for (int i = 0; i < loadItem.AssetNameList.Count;i++)
        {
            EPACKAGETYPE packageType = (EPACKAGETYPE)int.Parse(loadItem.AssetNameList[i]);
            AddNewRes(packageType, loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject) ;
            yield return wfs;
        }
        ResourcesManager.Instance.UnLoad(loadItem);
        // Scales are applied only after every template exists, and _inited is set last so waiters
        // resume with full data.
        SetPackageData();
        _inited = true;
        Debug.Log("加载包装到缓存 成功");
    }

    /// <summary>
    /// The template is kept inactive under the cache object. A repeated type replaces the stored
    /// reference.
    /// </summary>
    public void AddNewRes(EPACKAGETYPE packageType, GameObject pfb)
    {
        PackageGameObj packageGameObj = GameObject.Instantiate(pfb).GetComponent<PackageGameObj>();
        packageGameObj.name = "package_" + packageType.ToString();
        packageGameObj.transform.SetParent(this.transform);
        packageGameObj.gameObject.SetActive(false);
        if (_packageDic.ContainsKey(packageType))
        {
            _packageDic[packageType] = packageGameObj;
        }
        else
        {
            _packageDic.Add(packageType, packageGameObj);
        }
    }

    public PackageGameObj GetPackageRes(EPACKAGETYPE packageType)
    {
        if (_packageDic.ContainsKey(packageType) && _packageDic[packageType] != null)
        {
            // Clone the template, activate the clone and copy the template's scales into it. An
            // unknown type returns null.
            PackageGameObj res = GameObject.Instantiate(_packageDic[packageType]);
            GameObjectTool.ReplaceNameWithoutClone(res);
            res.gameObject.SetActive(true);
            res.InitData(_packageDic[packageType].BarrowScale, _packageDic[packageType].CashierScale);
            return res;
        }
        else
        {
            return null;
        }
    }

    private void SetPackageData()
    {
        for (int i = 0; i < XmlManager.Instance.PackageData.PackageDataList.Count; i++)
        {
            EPACKAGETYPE cacheType = (EPACKAGETYPE)XmlManager.Instance.PackageData.PackageDataList[i].PackingBagType;
            // XML entries without a loaded template are skipped.
            _packageDic.TryGetValue(cacheType, out PackageGameObj packageGameObj);
            if(packageGameObj != null)
            {
                packageGameObj.InitData(XmlManager.Instance.PackageData.PackageDataList[i].BarrowScale,
                                        XmlManager.Instance.PackageData.PackageDataList[i].CashierScale);
            }
        }
    }


}
