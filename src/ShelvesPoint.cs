/*
 * Marks a shelf of a given type, with its set transform and range. It picks, from its configured
 * turning points, the one nearest to a customer position.
 */
using UnityEngine;
using UnityFramework;

public class ShelvesPoint : MonoBehaviour
{
    [SerializeField]
    private ESHELVESTYPE _shelvesType;
    [SerializeField]
    private TurningPoint[] _nearTurningPoint;
    [SerializeField]
    private Transform _shelvesSetPos;
    [SerializeField]
    private float _shelvesRange;

    public ESHELVESTYPE ShelvesType { get { return _shelvesType; } }
    public Transform ShelvesSetPos { get { return _shelvesSetPos; } }
    public float ShelvesRange { get { return _shelvesRange; } }

    public TurningPoint GetNearestTurningPoint(Vector3 customerPos)
    {
        // Returns null when no turning points are configured. Callers must handle that case.
        if (_nearTurningPoint == null || _nearTurningPoint.Length == 0)
        {
            return null;
        }
        TurningPoint retTurningPoint = _nearTurningPoint[0];
        float retDistance = Vector3.Distance(_nearTurningPoint[0].transform.position, customerPos);

        // Linear scan starting from index 1. The strict < keeps the earliest on a tie, so
        // distances 2, 1 and 1 return index 1.
        for (int i = 1; i < _nearTurningPoint.Length; ++i)
        {
            float distance = Vector3.Distance(_nearTurningPoint[i].transform.position, customerPos);
            if (distance < retDistance)
            {
                retTurningPoint = _nearTurningPoint[i];
                retDistance = distance;
            }
        }
        return retTurningPoint;
    }
}
