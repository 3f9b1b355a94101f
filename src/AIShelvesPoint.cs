/*
 * Shelf stop that links to one fixed path point and carries a wave flag and a scale. It counts as
 * unlocked only while ScoreManager reports Unlock for its shelf type.
 */
using UnityEngine;

public class AIShelvesPoint : MonoBehaviour
{
    [SerializeField]
    private Vector3 _localScale=new Vector3(0.025f,0.025f,0.025f);
    [SerializeField]
    private bool _canWave;
    [SerializeField]
    private ESHELVESTYPE _shelvesType;
    [SerializeField]
    private AIPathPoint _nextPathPoint;

    public bool HadCustomer { get; set; }
    public Vector3 LocalScale { get { return _localScale; } }

    public AIPathPoint NextPathPoint
    {
        get
        {
            return _nextPathPoint;
        }
    }

    public bool Unlock
    {
        get
        {
            // The state is queried on every read rather than cached, so the result follows unlock
            // changes made later.
            return ScoreManager.Instance.GetShelvesState(_shelvesType) == ESHELVESSTATE.Unlock;
        }
    }

    public bool CanWave
    {
        get
        {
            return _canWave;
        }
    }
}
