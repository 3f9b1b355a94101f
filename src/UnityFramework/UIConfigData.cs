/*
 * Where each window's prefab lies: the bundle "ui/<type in lower case>" holds the prefab named
 * "UI<type>", e.g. EUITYPE.Rest is the prefab UIRest in the bundle ui/rest.
 */
namespace UnityFramework
{
    public static class UIConfigData
    {
        public static string GetBundlePath(EUITYPE type)
        {
            return "ui/" + type.ToString().ToLower();
        }

        public static string GetPrefabName(EUITYPE type)
        {
            return "UI" + type;
        }
    }
}
