/*
 * The stages of an asset load: not started, loading, loaded (the assets are in AssetObjectDic)
 * and failed (a bundle or an asset was absent).
 */
namespace UnityFramework
{
    public enum EASSETSTAGE
    {
        None = 0,
        Loading,
        Loaded,
        Failed,
    }
}
