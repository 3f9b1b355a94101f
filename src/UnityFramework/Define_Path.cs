/*
 * The folders the game reads and writes: asset bundles shipped with the game and the hot-update
 * ones downloaded beside the saved data, downloaded pictures and downloaded installers.
 */
using System.IO;
using UnityEngine;

namespace UnityFramework
{
    public static class Define_Path
    {
        public static string BundlePath { get { return Path.Combine(Application.streamingAssetsPath, "AssetBundles"); } }
        public static string HotUpdatePath { get { return Path.Combine(Application.persistentDataPath, "AssetBundles"); } }
        public static string NetPicSavePath { get { return Path.Combine(Application.persistentDataPath, "NetPic") + "/"; } }
        public static string ApkPath { get { return Path.Combine(Application.persistentDataPath, "Apk") + "/"; } }
    }
}
