/*
 * Animates a 3D push button. It has an endless linear breathing scale pulse, and a click animation
 * that stops that pulse, resets the scale and moves to TargetLocalY and back.
 */
using UnityEngine;
using DG.Tweening;

public class ThreeDBtnMotion : MonoBehaviour
{
    public float TargetLocalY = 16.5f;

    public Transform BtnTransform;
    public Transform GesturePos;

    public void PlayBreathAnima()
    {
        BtnTransform.DOBlendableScaleBy(new Vector3(0.1f, 0.1f, 0.1f), 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    public void PlayClickAnima(float useTime)
    {
        // Kills the breathing loop and restores the scale first. Otherwise the blendable scale
        // tween would keep running under the press.
        BtnTransform.DOKill();
        BtnTransform.localScale = Vector3.one;
        BtnTransform.DOLocalMoveY(TargetLocalY, useTime).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
    }
}
