/*
 * Plays a shelf lock's unlock: DoUnlockAnim stores the effect and callback, moves the effect onto
 * the lock and enables the Animator. ShowUnlockEffect and UnlockAnimDone reveal the effect, and
 * the latter also hides the lock and runs the callback. Nothing in this class calls those two.
 */
using UnityEngine;
using DG.Tweening;

public class ShelvesLock : MonoBehaviour
{
    private Animator _anim;
    private Transform _unlockEffect;
    private Callback _unlockAnimDone;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    public virtual void DoLockingAnim()
    {
    }

    public void DoUnlockAnim(Transform effect, Callback unlockAnimDone)
    {
        _unlockEffect = effect;
        _unlockAnimDone = unlockAnimDone;
        if (_unlockEffect != null)
        {
            _unlockEffect.position = transform.position;
        }
        
        _anim.enabled = true;
    }

    public void StopAnim()
    {
        transform.DOKill();
    }

    void ShowUnlockEffect()
    {
        if (_unlockEffect != null)
        {
            _unlockEffect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the lock before running the callback, so the callback sees the lock inactive.
    /// </summary>
    void UnlockAnimDone()
    {
        gameObject.SetActive(false);
        if (_unlockEffect != null)
        {
            _unlockEffect.gameObject.SetActive(true);
        }
        
        if (_unlockAnimDone != null)
        {
            _unlockAnimDone();
        }
    }
}
