/*
 * Loads the assets of an AssetItem from its asset bundle, one frame after the request: from the
 * hot-update folder when the item asks for it and the bundle is there, else from the shipped one.
 * Every named asset goes into AssetObjectDic; the stage becomes Loaded, or Failed when the bundle
 * or an asset is absent, and the finish callback runs either way. UnLoad lets go of the item's
 * assets once the caller has taken what it needs.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace UnityFramework
{
    public class ResourcesManager
    {
        private static ResourcesManager _instance;

        public static ResourcesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourcesManager();
                }
                return _instance;
            }
        }

        public void Load(AssetItem item)
        {
            item.AssetStage = EASSETSTAGE.Loading;
            CoroutineManager.Instance.StartCoroutine(LoadAsync(item));
        }

        private IEnumerator LoadAsync(AssetItem item)
        {
            yield return null;

            string path = Path.Combine(Define_Path.HotUpdatePath, item.BundlePath);
            if (!item.HotUpdate || !File.Exists(path))
            {
                path = Path.Combine(Define_Path.BundlePath, item.BundlePath);
            }

            AssetBundle bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                Debug.LogError("ResourcesManager: bundle " + item.BundlePath + " not found");
                Finish(item, EASSETSTAGE.Failed);
                yield break;
            }

            EASSETSTAGE stage = EASSETSTAGE.Loaded;
            for (int i = 0; i < item.AssetNameList.Count; i++)
            {
                Object asset = bundle.LoadAsset(item.AssetNameList[i]);
                if (asset == null)
                {
                    Debug.LogError("ResourcesManager: asset " + item.AssetNameList[i] + " not found in " + item.BundlePath);
                    stage = EASSETSTAGE.Failed;
                    continue;
                }
                item.AssetObjectDic[item.AssetNameList[i]] = asset;
            }
            bundle.Unload(false);
            Finish(item, stage);
        }

        private void Finish(AssetItem item, EASSETSTAGE stage)
        {
            item.AssetStage = stage;
            if (stage == EASSETSTAGE.Failed && item.ErrorCallBack != null)
            {
                item.ErrorCallBack(item);
            }
            if (item.FinishCallBack != null)
            {
                item.FinishCallBack(item);
            }
        }

        public void UnLoad(AssetItem item)
        {
            item.AssetObjectDic.Clear();
            item.AssetStage = EASSETSTAGE.None;
        }
    }
}
