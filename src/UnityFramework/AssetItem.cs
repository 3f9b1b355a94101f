/*
 * One load request: a bundle path and the asset names in it, whether the hot-update folder is
 * looked at first, and the callback that runs when the load is over, successful or not. The
 * loader fills AssetObjectDic by asset name and sets AssetStage.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    public class AssetItem
    {
        public string BundlePath;
        public List<string> AssetNameList;
        public Dictionary<string, Object> AssetObjectDic = new Dictionary<string, Object>();
        public EASSETSTAGE AssetStage = EASSETSTAGE.None;
        public bool HotUpdate;
        public Callback<AssetItem> FinishCallBack;
        public Callback<AssetItem> ErrorCallBack;

        public AssetItem(string path, params string[] names)
        {
            BundlePath = path;
            AssetNameList = new List<string>(names);
        }

        public AssetItem SetHotUpdate(bool hot = true)
        {
            HotUpdate = hot;
            return this;
        }

        public AssetItem SetFinishCallBack(Callback<AssetItem> done, Callback<AssetItem> progress = null, Callback<AssetItem> error = null)
        {
            FinishCallBack = done;
            ErrorCallBack = error;
            return this;
        }
    }
}
