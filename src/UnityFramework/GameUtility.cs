/*
 * Paths of the special goods prefabs (the toy shelf scene, the rag): each has a bundle of its own
 * under gameobject/, named in lower case.
 */
namespace UnityFramework
{
    public static class GameUtility
    {
        public static string GetSpecialGoodsPath(string name)
        {
            return "gameobject/" + name.ToLower();
        }
    }
}
