/*
 * Makes the scanner draggable. OnClick confirms a ray hit on this object and records its start
 * position and screen depth. OnPress keeps it under the pointer at that depth, and OnUp returns it
 * to the start. The laser shows only between click and release, and SetBreath starts or stops a
 * looping scale pulse.
 */
using DG.Tweening;
using UnityEngine;
public class ScannerMotion : MotionComponent
{
    private Vector3 _initPos;
    private float _initZ;
    [SerializeField]
    private Collider _collider;
    [SerializeField]
    private Transform _scannerPos;

    [SerializeField]
    private Transform _centerPos;

    [SerializeField]
    private GameObject _laser;
    private Vector3 _offset;

    /// <summary> 扫描仪自己的位置 </summary>
    public Vector3 ScannerPos { get { return _scannerPos.position; } }
    /// <summary> 扫描仪的方向 </summary>
    public Vector3 ScannerFowardPos { get { return _scannerPos.forward; } }
    /// <summary> 最佳扫描仪位置，放置扫描仪的位置 </summary>
    public Vector3 CenterPos { get { return _centerPos.position; } }


    private void Awake()
    {
        // Half the renderer's world-space height; OnPress subtracts it, so the object sits that
        // much below the pointer point.
        _offset = new Vector3(0, GetComponent<Renderer>().bounds.extents.y, 0);
    }

    public override bool OnClick(Vector2 clickPos)
    {
        bool result = false;
        Vector3 hitPos = Vector3.zero;
        Transform hitTrans = CommonUtil.RayHitTransform(clickPos, ref hitPos);
        if (hitTrans != null)
        {
            ScannerMotion hitObj = hitTrans.GetComponent<ScannerMotion>();
            // The hit must be this same instance; a hit on any other object gives false.
            result = hitObj != null && hitObj.Equals(this);
            if (result)
            {
                _initPos = transform.position;
                // Screen-space depth reused in OnPress, so the drag stays at the scanner's
                // starting distance from the camera.
                _initZ = GameManager.Instance.MainCamera.WorldToScreenPoint(transform.position).z;
                SetBreath(false);
                _laser.SetActive(true);
            }
        }
        return result;
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);

        transform.position = GameManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, _initZ)) - _offset;
    }

    public override void OnUp(Vector2 clickPos)
    {
        base.OnUp(clickPos);

        transform.position = _initPos;
        SetBreath(true);
        _laser.SetActive(false);
    }

    public void SetCollider(bool isOn)
    {
        if (_collider != null)
        {
            _collider.enabled = isOn;
        }
    }

    /// <summary> 设置扫描仪的呼吸 </summary>
    public void SetBreath(bool isOn)
    {
        if (isOn)
        {
            // Adds 0.1 to each scale axis over 0.5 s and back, looping forever until
            // SetBreath(false) kills it.
            transform.DOBlendableScaleBy(new Vector3(0.1f, 0.1f, 0.1f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            transform.DOKill();
            // DOKill stops the pulse mid-cycle, so the scale is set back to one.
            transform.localScale = Vector3.one;
        }
    }
}
