/*
 * A singleton that runs OnSingletonInit once, right after its one instance is made.
 */
namespace UnityFramework
{
    public interface ISingleton
    {
        void OnSingletonInit();
    }
}
