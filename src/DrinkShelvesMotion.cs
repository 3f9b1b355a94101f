/*
 * Drink shelf visuals: door objects that can be hidden, two ice-fog objects that are switched on,
 * and a raycast that maps a scanner ray to an anchor cell index.
 */
using UnityEngine;

public class DrinkShelvesMotion : ShelvesMotion
{
    [SerializeField]
    private GameObject[] _door;

    [SerializeField]
    private GameObject _iceFogInside;

    [SerializeField]
    private GameObject _iceFogStep;

    public void HideDoor()
    {
        if(_door != null)
        {
            for(int i = 0;i<_door.Length;i++)
            {
                _door[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Also turns on the inside ice fog whenever the unlock effect is shown.
    /// </summary>
    public override void ShowInsideUnlock(bool lock2Unlock = false, Callback<ESHELVESTYPE> effectDone = null)
    {
        base.ShowInsideUnlock(lock2Unlock, effectDone);
        _iceFogInside.gameObject.SetActive(true);
    }

    public void ShowStepIceFog()
    {
        _iceFogStep.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each index is tested with the same ray, so this returns the index of the anchor whose
    /// transform the ray hits first. It returns -1 when the ray hits nothing or something that is
    /// not an anchor.
    /// </summary>
    public int ScannerTouchCell(Vector3 scannerPos, Vector3 dir)
    {
        for(int i = 0; i < _shelvesAnchorTrans.Length;i++)
        {
            if(CheckScannerPosTouchCell(scannerPos, dir, i))
            {
                return i;
            }
        }
        return -1;
    }

    private bool CheckScannerPosTouchCell(Vector3 pos, Vector3 dir, int index)
    {
        RaycastHit hit;
        Ray ray = new Ray(pos, dir);
        // The ray length is capped at 1000 units.
        if(Physics.Raycast(ray, out hit, 1000))
        {
            if(hit.transform.Equals(_shelvesAnchorTrans[index].transform))
            {
                return true;
            }
        }
        return false;
    }
}
