/*
 * Drags a net across a horizontal plane at height _initY, following the pointer. OnClick checks
 * that the ray hits this net, records the screen depth of the point under the net, places the net
 * and enlarges it to 1.3. OnPress then places it again on each press. InitY and SetBoundary must
 * be set before a click, because placement uses that height and clamps to those bounds.
 */
using UnityEngine;
using UnityFramework;

public class NetMotion : MotionComponent
{
    [SerializeField]
    private Collider _collider;
    [SerializeField]
    private Transform _catchPos;
    [SerializeField]
    private Transform _catchPosTurn;
    [SerializeField]
    private Transform _catchShellPos;
    [SerializeField]
    private Transform _centerPos;

    private float _initY;

    public float InitY { set { _initY = value; } }
    public Vector3 CatchPos { get { return _catchPos.position; } }
    public Vector3 CatchPosTurn { get { return _catchPosTurn.position; } }
    public Vector3 CatchShellPos { get { return _catchShellPos.position; } }
    public Vector3 CenterPos { get { return _centerPos.position; } }

    private float _left;
    private float _right;
    private float _front;
    private float _back;

    private Vector3 _offset;
    private Vector3 _inWaterScale;
    private float _initZ;

    void Awake()
    {
        // Half the renderer's width along x; it is subtracted from each placed position, so the
        // net sits shifted by that amount from the pointer's plane point.
        _offset = new Vector3(GetComponent<Renderer>().bounds.extents.x, 0, 0);
        _inWaterScale = new Vector3(1.3f, 1.3f, 1.3f);
    }

    public override bool OnClick(Vector2 clickPos)
    {
        bool isHit = false;
        Vector3 rayHitPos = Vector3.zero;
        Transform clickObj = CommonUtil.RayHitTransform(clickPos, ref rayHitPos);
        if (clickObj != null)
        {
            NetMotion netMotion = clickObj.GetComponent<NetMotion>();
            isHit = netMotion != null && netMotion.Equals(this);
            if (isHit)
            {
                Vector3 beginPos = new Vector3(transform.position.x, _initY, transform.position.z);
                // Camera-space depth of the net's point on the plane. SetPosInWater uses it as the
                // z for ScreenToWorldPoint.
                _initZ = GameManager.Instance.MainCamera.WorldToScreenPoint(beginPos).z;
                SetPosInWater(clickPos);
                transform.localScale = _inWaterScale;
            }
        }
        return isHit;
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);
        SetPosInWater(clickPos);
    }

    private void SetPosInWater(Vector2 clickPos)
    {
        Ray worldRay = GameManager.Instance.MainCamera.ScreenPointToRay(clickPos);
        Vector3 worldPointPos = GameManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, _initZ));
        // Extends the line from the ray origin through worldPointPos until it reaches y = _initY.
        // For example, origin y 10 and x 0, point y 4 and x 2, and _initY 1 give dy -6, ddy -3 and
        // ratio 0.5. So dx is 1 and the final x is 3.
        float dy = worldPointPos.y - worldRay.origin.y;
        float ddy = _initY - worldPointPos.y;
        float dx = (worldPointPos.x - worldRay.origin.x) * ddy / dy;
        float dz = (worldPointPos.z - worldRay.origin.z) * ddy / dy;
        worldPointPos.y = _initY;
        // Mathf.Clamp takes min then max, so x stays within [_front, _back] and z within [_right,
        // _left]. That expects front ≤ back and right ≤ left.
        worldPointPos.x = Mathf.Clamp(worldPointPos.x + dx, _front, _back);
        worldPointPos.z = Mathf.Clamp(worldPointPos.z + dz, _right, _left);
        transform.position = worldPointPos - _offset;
    }

    public void SetCollider(bool isOn)
    {
        // Without an assigned collider the call is ignored.
        if (_collider != null)
        {
            _collider.enabled = isOn;
        }
    }

    internal void SetBoundary(float left, float right, float front, float back)
    {
        _left = left;
        _right = right;
        _front = front;
        _back = back;
    }
}
