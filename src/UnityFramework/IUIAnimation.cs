/*
 * A window's appear animation, and its disappear animation that calls back when it is over.
 */
using System.Collections;

namespace UnityFramework
{
    public interface IUIAnimation
    {
        IEnumerator AppearAnimation();
        void DisappearAnimation(Callback finishAction);
    }
}
