/*
 * Moves this transform to TargetPos and back in two 0.6-second yoyo legs, then returns the total
 * 1.2 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class HandMotion : MonoBehaviour
{
    public Transform TargetPos;

    DG.Tweening.Sequence _handMoveAni;
    
    public float PlayMoveAni()
    {
        //手移动
        transform.DOKill();
        transform.DOMove(TargetPos.position, 0.6f).SetLoops(2, DG.Tweening.LoopType.Yoyo);

        return 1.2f;
    }
}
