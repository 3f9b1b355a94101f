/*
 * Ice shelf motion that shows its inside fog on unlock and hides it on lock, after the base
 * effects.
 */
using UnityEngine;

public class IceShelvesMotion : ShelvesMotion
{
    [SerializeField]
    private GameObject _iceFogInside;

    public override void ShowInsideUnlock(bool lock2Unlock = false, Callback<ESHELVESTYPE> effectDone = null)
    {
        base.ShowInsideUnlock(lock2Unlock, effectDone);
        _iceFogInside.gameObject.SetActive(true);
    }

    public override void ShowInsideLock()
    {
        base.ShowInsideLock();
        _iceFogInside.SetActive(false);
    }
}
