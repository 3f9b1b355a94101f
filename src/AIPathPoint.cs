/*
 * Path point in a network of waypoints. Each read of NextPathPoint or AIShelvesPoint picks a
 * random entry from its serialized array, and returns null when that array is empty.
 */
using UnityEngine;

public class AIPathPoint : MonoBehaviour
{
    [SerializeField]
    private AIPathPoint[] _nextPathPoint;
    [SerializeField]
    private AIShelvesPoint[] _aiShelvesPoint;
    [SerializeField]
    private Vector3 _localScale=new Vector3(0.025f,0.025f,0.025f);

    public Vector3 LocalScale { get { return _localScale; } }
    public bool HadCustomer { get; set; }

    public AIPathPoint NextPathPoint
    {
        get
        {
            if (_nextPathPoint.Length == 0)
            {
                return null;
            }
            else
            {
                // Random.Range with int arguments excludes the upper bound, so three entries give
                // index 0 to 2. Two reads in a row can return different points.
                return _nextPathPoint[Random.Range(0, _nextPathPoint.Length)];
            }
        }
    }

    public AIShelvesPoint AIShelvesPoint
    {
        get
        {
            if (_aiShelvesPoint.Length == 0)
            {
                return null;
            }
            else
            {
                return _aiShelvesPoint[Random.Range(0, _aiShelvesPoint.Length)];
            }
        }
    }
}
