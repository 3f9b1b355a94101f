/*
 * Reports a tapped bag to a registered callback, and lets the bag be shown or hidden, parented
 * into a slot, toggled for tap detection and asked for its centre point.
 */
using UnityEngine;

public class SnackGroundingBagMotion : MonoBehaviour
{
    [SerializeField]
    private int _cellIndex;

    [SerializeField]
    private Collider _collider;

    [SerializeField]
    private Transform _centerPos;

    private Transform _originPos;

    private Callback<SnackGroundingBagMotion> _onClick;
    public int CellIndex
    {
        get { return _cellIndex; }
    }

    public Callback<SnackGroundingBagMotion> OnBagClick
    {
        set { _onClick = value; }
    }

    public bool OnClick(Vector2 clickPos)
    {
        Vector3 worldPos = Vector3.zero;
        Transform trans = CommonUtil.RayHitTransform(clickPos, ref worldPos);
        if (trans != null)
        {
            // The hit object's own component is passed on, so the callback may receive a different
            // bag than the one whose OnClick ran.
            SnackGroundingBagMotion me = trans.GetComponent<SnackGroundingBagMotion>();
            if (me != null)
            {
                if (_onClick != null)
                {
                    _onClick(me);
                }
                // Returns true for any bag hit, even when no callback is set.
                return true;
            }
        }
        return false;
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetPos(Transform trans)
    {
        _originPos = trans;
        transform.SetParent(trans);
        transform.ResetLocal();
    }

    public void SetOriginPos()
    {
        // Re-applies the local reset within whatever parent SetPos last gave.
        transform.ResetLocal();
    }

    public void SetCollider(bool isOn)
    {
        if (_collider != null)
        {
            _collider.enabled = isOn;
        }
    }

    public Vector3 GetCenterPos()
    {
        // Unlike _collider, _centerPos has no null check and must be assigned.
        return _centerPos.position;
    }
}
