/*
 * Lock decoration that runs the base locking animation and then bobs the object up by 0.1 over one
 * second and back, forever.
 */
using DG.Tweening;
using UnityEngine;

public class FloatShelvesLock : ShelvesLock
{
    public override void DoLockingAnim()
    {
        base.DoLockingAnim();
        Vector3 dir = new Vector3(0, 0.1f, 0);
        // A blendable move lets this bob combine with other move tweens on the same transform.
        transform.DOBlendableMoveBy(dir, 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }
}
