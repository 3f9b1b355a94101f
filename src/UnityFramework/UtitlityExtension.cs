/*
 * Transform and game object helpers reached from everywhere: reset a transform to its parent's
 * origin, and get a component, adding it when it is not there.
 */
using UnityEngine;

public static class UtitlityExtension
{
    public static void ResetLocal(this Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }
}
