/*
 * Runs coroutines for code that is no MonoBehaviour, and hands the engine's per-frame update,
 * pause, focus and destroy messages on as events to those who hook them.
 */
using UnityEngine;

namespace UnityFramework
{
    public class CoroutineManager : MonoSingleton<CoroutineManager>
    {
        public Callback onUpdate;
        public Callback<bool> onApplicationPause;
        public Callback<bool> onApplicationFocus;
        public Callback onDestroy;

        private void Update()
        {
            if (onUpdate != null) onUpdate();
        }

        private void OnApplicationPause(bool isPause)
        {
            if (onApplicationPause != null) onApplicationPause(isPause);
        }

        private void OnApplicationFocus(bool isFocus)
        {
            if (onApplicationFocus != null) onApplicationFocus(isFocus);
        }

        private void OnDestroy()
        {
            if (onDestroy != null) onDestroy();
        }
    }
}
