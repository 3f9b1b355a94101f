/*
 * The state of an HTTP request: waiting to start, running, done, or failed.
 */
namespace UnityFramework
{
    public enum EHTTPHANDLESTATE
    {
        WAIT = 0,
        DOING,
        DONE,
        ERROR,
    }
}
