/*
 * Drives the shopowner's Animator by trigger name and stores callbacks for when animations finish.
 * PlayShakeHead sets the _playShake guard and every other Play or end method clears it; the
 * private completion methods clear the guard or run the stored callbacks.
 */
using UnityEngine;

public class ShopownerMotion : MonoBehaviour
{
    [SerializeField]
    Animator _anim;
    [SerializeField]
    Transform _moneyTargetPos;
    [SerializeField]
    Transform _moneyEffPos;
    string[] _animTrigger = { "Handclap", "Like", "Cheer"};
    Callback _gotCashDone;
    Callback _endingTidy;
    Callback _gettingCashAniDone;
    /// <summary>
    /// While true, further PlayShakeHead calls are ignored so the head shake is not retriggered.
    /// </summary>
    bool _playShake;
    public Transform MoneyTargetPos
    {
        get
        {
            return _moneyTargetPos;
        }
    }
    public Transform MoneyEffPos
    {
        get
        {
            return _moneyEffPos;
        }
    }
    public void PlayTalk(ETALKINDEX index)
    {
        // An enum value of 2 fires the trigger "Talk2".
        _anim.SetTrigger("Talk" + (int)index);
        _playShake = false;
    }
    public void PlayGettingCash(Callback onDone)
    {
        _gettingCashAniDone = onDone;
        _anim.SetTrigger("GettingCash");
        _playShake = false;
    }
    public void OnGettingCashAniEnd()
    {
        _anim.SetTrigger("WaitCash");
        if (null != _gettingCashAniDone)
        {
            _gettingCashAniDone();
        }
        _playShake = false;
    }
    public void PlayGotCash(Callback cb = null)
    {
        _anim.SetTrigger("GotCash");
        _gotCashDone = cb;
        _playShake = false;
    }
    public void PlayShakeHead()
    {
        if (_playShake)
        {
            return;
        }
        _anim.SetTrigger("ShakeHead");
        _playShake = true;
    }
    private void ShakeHeadDone()
    {
        _playShake = false;
    }
    private void GotCashDone()
    {
        if (null != _gotCashDone)
        {
            _gotCashDone();
            // Cleared after one call, unlike _endingTidy and _gettingCashAniDone, which can fire
            // again.
            _gotCashDone = null;
        }
    }
    public void PlayRandomEndingAnim(Callback endingTidy)
    {
        // The int overload of Random.Range excludes its maximum, so indexes 0 to 2 pick one of the
        // three triggers.
        string animName = _animTrigger[Random.Range(0, _animTrigger.Length)];
        Debug.Log("播放" + animName);
        _anim.SetTrigger(animName);
        _endingTidy = endingTidy;
        _playShake = false;
    }
    private void PlayEndingAnimDone()
    {
        if (null != _endingTidy)
        {
            _endingTidy();
        }
    }
}
