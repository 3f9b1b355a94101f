// Stand-in for the Unity engine (not the engine itself): asset bundles. The engine reads them from bundle files built in the
// editor; there are none here, so a bundle exists only where the host placed assets for its path (AssetBundle.Place).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> _placed = new Dictionary<string, AssetBundle>();
        readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (_placed.TryGetValue(Path.GetFullPath(path), out var bundle)) return bundle;
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public Object LoadAsset(string name)
        {
            return _assets.TryGetValue(name, out var asset) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }

        /// <summary>The host's part: puts an asset into the bundle at that path, as if the bundle file held it. A game object
        /// placed becomes an active prefab asset, outside the scene: it gets no messages, its copies do.</summary>
        public static void Place(string path, string assetName, Object asset)
        {
            if (asset is GameObject prefab)
            {
                prefab._asset = true;
                prefab._activeSelf = true;
            }
            path = Path.GetFullPath(path);
            if (!_placed.TryGetValue(path, out var bundle))
            {
                bundle = new AssetBundle { name = Path.GetFileName(path) };
                _placed[path] = bundle;
            }
            bundle._assets[assetName] = asset;
        }
    }
}
