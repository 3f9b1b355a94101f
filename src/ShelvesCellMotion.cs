/*
 * Per-cell helper that gives a center point, falling back to its own position when no center
 * transform is set, and toggles its collider, ignoring the request when none is assigned.
 */
using UnityEngine;

public class ShelvesCellMotion : MotionComponent
{
    [SerializeField]
    Collider        _collider;
    [SerializeField]
    Transform       _centerPos;
    public Vector3 GetCenterPos()
    {
        if (_centerPos == null)
            return transform.position;
        else
            return _centerPos.position;
    }
    public void SetCollider(bool isOn)
    {
        if (_collider != null)
            _collider.enabled = isOn;
    }
}
