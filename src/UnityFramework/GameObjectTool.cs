/*
 * Game object helpers: move a whole hierarchy to a layer, and drop the "(Clone)" that Instantiate
 * adds to a name.
 */
using UnityEngine;

namespace UnityFramework
{
    public static class GameObjectTool
    {
        public static void ChangeChildrenLayerTo(this GameObject go, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            go.layer = layer;
            foreach (Transform child in go.transform)
            {
                ChangeChildrenLayerTo(child.gameObject, layerName);
            }
        }

        public static void ReplaceNameWithoutClone(this Object o)
        {
            o.name = o.name.Replace("(Clone)", "");
        }
    }
}
