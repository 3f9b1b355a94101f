/*
 * Scene singleton: Instance finds the one object of its type in the scene, or makes a game object
 * named after the type and adds it, and then runs OnSingletonInit once. A destroyed instance counts
 * as gone, so the next Instance makes a new one.
 */
using UnityEngine;

namespace UnityFramework
{
    public abstract class MonoSingleton<T> : MonoBehaviour, ISingleton where T : MonoSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }

        public virtual void OnSingletonInit()
        {
        }
    }
}
