/*
 * The life of a window as UIManager drives it: made, shown, paused under another, resumed, hidden
 * and destroyed.
 */
namespace UnityFramework
{
    public interface IUILifeCycle
    {
        void OnCreate();
        void OnVisible();
        void OnPause();
        void OnResume();
        void OnStop();
        void OnDestroy();
    }
}
