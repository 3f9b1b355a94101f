/*
 * The phone's system events that reach the top window: the back key.
 */
namespace UnityFramework
{
    public interface IUISystemEvent
    {
        void OnBackPressed();
    }
}
