/*
 * Toy-shelf motion that spins a turntable carrying the cell anchors and tests positions against
 * two collider boxes.
 */
using UnityEngine;

public class ToyShelvesMotion : ShelvesMotion
{
    public Transform Turntable;
    public HandMotion HandMotion;
    public ThreeDBtnMotion Btn;
    public BoxCollider OutRange;
    public BoxCollider FrontRange;
    public float _turnSpeed = 20;
    private bool _isTurning;

    private void Update()
    {
        if (_isTurning)
        {
            // Rotates about the turntable's own up axis at _turnSpeed degrees per second, so at 20
            // a full turn takes 18 seconds.
            Turntable.Rotate(Vector3.up * _turnSpeed * Time.deltaTime);
        }
    }

    public void PutGoodsToTurntable()
    {
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            // Reparenting keeps world positions, and the anchors then rotate with the turntable.
            _shelvesAnchorTrans[i].transform.SetParent(Turntable);
        }
    }
    public void StartTurntable()
    {
        _isTurning = true;
    }

    public void StopTurntable()
    {
        _isTurning = false;
    }

    public void SetTurntableSpeed(float percent)
    {
        float tmpSpeed = _turnSpeed * percent;
        // Scales the current speed, so repeated calls compound. E.g. 20 × 0.4 = 8 is below 10 and
        // ignored, while 20 × 1.5 = 30 is kept.
        if (tmpSpeed < 10)
        {
            return;
        }
        _turnSpeed = tmpSpeed;
    }

    public bool CheckToyOut(Vector3 toyPos)
    {
        // bounds is the collider's axis-aligned box in world space.
        return OutRange.bounds.Contains(toyPos);
    }

    public bool IsAtFront(Vector3 toyPos)
    {
        return FrontRange.bounds.Contains(toyPos);
    }

    public void SetCellCollider(bool isOn)
    {
        for (int i = 0; i < _shelvesAnchorTrans.Length; i++)
        {
            _shelvesAnchorTrans[i].SetCollider(isOn);
        }
    }
}
