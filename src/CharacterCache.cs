/*
 * Loads character prefabs as one asset batch, keeps a hidden instance of each as a template under
 * this object, and hands out fresh copies of those templates. LoadResouces starts the load and
 * then polls _inited every fixed update. The loader calls LoadResoucesDone, which on success
 * starts DelayAddNewRes to build the templates one by one before unloading the batch and setting
 * _inited, and on failure sets _inited at once. Customer templates are kept by name and a
 * shopowner template is kept on its own. GetCustomer depends on the dictionary that
 * OnSingletonInit creates, and both getters return null until their template exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class CharacterCache : MonoSingleton<CharacterCache>
{
    /// <summary>
    /// Only one shopowner template is held; if several loaded objects carry ShopownerMotion, the
    /// last one processed replaces the others.
    /// </summary>
    private ShopownerMotion _shopowner;
    private Dictionary<string, CustomerMotion> _customerCacheDic;
    /// <summary>
    /// Becomes true after a failed load as well as a successful one, so it means "loading
    /// finished", not "loaded". Once it is true, later LoadResouces calls skip loading entirely.
    /// </summary>
    private bool _inited = false;
    public override void OnSingletonInit()
    {
        base.OnSingletonInit();
        _customerCacheDic = new Dictionary<string, CustomerMotion>();
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="dataList"></param>
    /// <param name="hotUpdate"></param>
    /// <returns></returns>
    public IEnumerator LoadResouces(List<CharacterData> dataList, bool hotUpdate)
    {
        if (!_inited)
        {
            string[] shouldLoadRes = new string[dataList.Count];
            for (int j = 0; j < dataList.Count; j++)
            {
                // The same names become the asset names, the template GameObject names and the
                // dictionary keys used by GetCustomer.
                shouldLoadRes[j] = dataList[j].Name;
            }

            AssetItem temp = new AssetItem("pfb/character", shouldLoadRes).SetHotUpdate(hotUpdate).SetFinishCallBack(LoadResoucesDone);
            ResourcesManager.Instance.Load(temp);

            // This polls until the callback path sets _inited, so the coroutine only ends after
            // the loader reports back.
            while (!_inited)
            {
                yield return new WaitForFixedUpdate();
            }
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
            StartCoroutine(DelayAddNewRes(loadItem));
        }
        else
        {
            Debug.LogError("加载角色 失败");
            // _inited is still set so the waiting coroutine can finish, but the cache stays empty
            // and the getters return null.
            _inited = true;
        }
    }

    /// <summary>
    /// 延帧添加角色
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayAddNewRes(AssetItem loadItem)
    {
        WaitForSeconds wfs = new WaitForSeconds(0.03f);
        int cnt = loadItem.AssetNameList.Count;
        for (int i = 0; i < cnt; i++)
        {
            AddNewRes(loadItem.AssetNameList[i], loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject);
            // Building one template per 0.03 seconds spreads the instantiation cost, so 10
            // characters take at least about 0.3 seconds.
            yield return wfs;
        }
        // The batch is unloaded only after every template has been instantiated. The templates
        // live on as scene objects under this cache.
        ResourcesManager.Instance.UnLoad(loadItem);
        _inited = true;
        Debug.Log("加载角色到缓存 成功");
    }

    /// <summary>
    /// 添加角色资源
    /// </summary>
    /// <param name="charName">角色名，文件名</param>
    /// <param name="pfb">角色资源</param>
    private void AddNewRes(string charName, GameObject pfb)
    {
        var tempObj = Instantiate(pfb);
        tempObj.name = charName;
        tempObj.transform.SetParent(transform);
        // Templates are parented here and deactivated so they never appear or run in the scene.
        // Copies inherit this inactive state until they are activated.
        tempObj.SetActive(false);
        CustomerMotion motion = tempObj.GetComponent<CustomerMotion>();
        if (motion != null)
        {
            // If the same name is loaded again, it replaces the earlier dictionary entry.
            if (!_customerCacheDic.ContainsKey(charName))
            {
                _customerCacheDic.Add(charName, null);
            }
            _customerCacheDic[charName] = motion;
            motion.Init(charName);
        }
        else
        {
            // An object with neither component is still instantiated and kept hidden, but no
            // getter can reach it.
            ShopownerMotion s = tempObj.GetComponent<ShopownerMotion>();
            if (s != null)
            {
                _shopowner = s;
            }
        }
    }

    /// <summary>
    /// 获取角色资源
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    public ShopownerMotion GetShopowner(Transform parent)
    {
        if (null != _shopowner)
        {
            // The copy is placed under the given parent, its local transform is reset and
            // ReplaceNameWithoutClone is applied to its name. It must then be activated because
            // the template is inactive.
            var motion = Instantiate<ShopownerMotion>(_shopowner, parent);
            motion.transform.ResetLocal();
            motion.gameObject.ReplaceNameWithoutClone();
            motion.gameObject.SetActive(true);
            return motion;
        }

        return null;
    }

    public CustomerMotion GetCustomer(string customerName)
    {
        CustomerMotion cached;
        // A missing key and a null entry both leave cached null, and both take the error path.
        _customerCacheDic.TryGetValue(customerName, out cached);
        if(cached == null)
        {
            Debug.LogError("未找到顾客：" + customerName);
            return null;
        }

        // The copy is not parented. Init is called again on it because it is a new object apart
        // from the template.
        var instance =  Instantiate(cached);
        instance.Init(customerName);
        instance.gameObject.SetActive(true);
        return instance;
    }
}
