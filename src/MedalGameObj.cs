/*
 * Runs a medal's two tweened effects and reports their end through stored callbacks. EnlargeInUI
 * scales the medal to one over 0.8 s, shows the UI effect, waits one second, then passes the medal
 * to its callback. MoveToMedalBoard slides the medal to its parent's local origin, pulses it,
 * shows the board effect at its position, and calls back one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class MedalGameObj : MonoBehaviour
{
    public Transform EffectInMedalBoard { get; set; }

    public Transform EffectInUI { get; set; }

    private Callback<MedalGameObj> _effectInUIDone;

    private Callback _animDone;

    public void EnlargeInUI(Callback<MedalGameObj> effectInUIDone)
    {
        // Each call overwrites the stored callback, so a second call before the first one ends
        // replaces the earlier callback.
        _effectInUIDone = effectInUIDone;
        transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.Linear).OnComplete(EnlargeDone);
    }

    private void EnlargeDone()
    {
        if (EffectInUI != null)
        {
            EffectInUI.gameObject.SetActive(true);
        }
        StartCoroutine(WaitEffectInUI());
    }

    private IEnumerator WaitEffectInUI()
    {
        // WaitForSeconds runs on scaled time, so the delay stretches if the time scale is lowered.
        yield return new WaitForSeconds(1f);

        _effectInUIDone?.Invoke(this);
    }

    private IEnumerator WaitEffectInMedalBoard()
    {
        yield return new WaitForSeconds(1f);

        _animDone?.Invoke();
    }

    public void MoveToMedalBoard(Callback animDone)
    {
        _animDone = animDone;
        Sequence mySequence = DOTween.Sequence();
        // The 0.5 s scale to 1.2 with two yoyo loops grows and shrinks back, taking 1 s. After the
        // 1 s move, the board effect appears about 2 s in.
        mySequence.Append(transform.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.Linear))
                  .Append(transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.5f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnComplete(ShowEffectInMedalBoard));
        mySequence.Play();
    }

    private void ShowEffectInMedalBoard()
    {
        if (EffectInMedalBoard != null)
        {
            EffectInMedalBoard.position = transform.position;
            EffectInMedalBoard.gameObject.SetActive(true);
        }
        StartCoroutine(WaitEffectInMedalBoard());
    }
}
