/*
 * Loads and instantiates the display models listed for one shelf type, optionally greyed, and
 * passes them to a callback. The serialized GoodsForShowValue entries map a shelf type to model
 * names. The first entry matching the requested type supplies two lists: the full name list, with
 * duplicates kept so each occurrence gets its own instance, and a deduplicated list used for
 * loading through GoodsCache. After loading, one GoodsMotion per listed name is fetched, greyed if
 * asked and grouped, and then the deduplicated names go to DisposeResources.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

/// <summary>
/// 用于重制流程
/// 加载对应架子类型的物品  并销毁没用的资源
/// </summary>
public class GoodsForShowContainer : MonoBehaviour 
{
    public GoodsForShowValue[] GoodsForShowValue;

    /// <summary>
    /// 获取对应类型的 所有实例化物体信息
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public IEnumerator GetGoodsForShow(ESHELVESTYPE type, Callback<ESHELVESTYPE, List<GameObject>> callback, bool beGray, bool delaySpawn = false)
    {
        
        Dictionary<ESHELVESTYPE, List<string>> loadParams = new Dictionary<ESHELVESTYPE, List<string>>();
        
        List<string> allResList = new List<string>();
        List<string> noRepetitionResList = new List<string>();
        for (int a = 0; a < GoodsForShowValue.Length; a++)
        {
            if (GoodsForShowValue[a].ShelveStype == type)
            {
                allResList = GoodsForShowValue[a].Goods;
                //去重
                for (int i = 0; i < GoodsForShowValue[a].Goods.Count; i++)
                {
                    if (!noRepetitionResList.Contains(GoodsForShowValue[a].Goods[i]))
                    {
                        noRepetitionResList.Add(GoodsForShowValue[a].Goods[i]);
                    }
                }
                loadParams.Add(GoodsForShowValue[a].ShelveStype, noRepetitionResList);
                break;
            }
        }
        
        //读取资源 实例化
        yield return GoodsCache.Instance.LoadResouces(loadParams, true, delaySpawn);

        List<GameObject> goodsObjList = new List<GameObject>();
        // If no entry matched, allResList stays empty and the callback receives an empty list;
        // e.g. names [a, a, b] load a and b once but yield three objects.
        for (int a = 0; a < allResList.Count; a++)
        {
            GoodsMotion go = GoodsCache.Instance.GetGoodsRes(allResList[a]);
            go.SetInsideShow(beGray);
            goodsObjList.Add(go.gameObject);
        }
        //释放掉无用的资源
        GoodsCache.Instance.DisposeResources(noRepetitionResList);
        
        if (callback != null)
        {
            callback(type, goodsObjList);
        }


    }
}

[System.Serializable]
public class GoodsForShowValue
{
    public ESHELVESTYPE ShelveStype;
    public List<string> Goods;
}
