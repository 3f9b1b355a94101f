/*
 * Lock decoration that runs the base locking animation and then spins the object one full turn
 * around its local Y axis every 15 seconds, forever.
 */
using DG.Tweening;
using UnityEngine;

public class RotateShelvesLock : ShelvesLock
{
    public override void DoLockingAnim()
    {
        base.DoLockingAnim();
        Vector3 end = transform.localEulerAngles;
        end += new Vector3(0, 360, 0);
        // FastBeyond360 keeps the +360 target as a full turn instead of treating it as no
        // rotation.
        transform.DOLocalRotate(end, 15, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
    }
}
