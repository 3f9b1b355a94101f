/*
 * Holds the barrow's inspector-assigned transforms, animator and package points. Its getters have
 * side effects. PackageCenterTran moves the center transform to a new random local position on
 * every read. InPos returns the next entry point in turn. GetPackagePoint picks the point whose
 * PackagePoint shelves type matches. The other methods set the handle angle, toggle the collider
 * object or control the Animator.
 */
using UnityEngine;

public class BarrowGameObj : MonoBehaviour {

    [SerializeField]
    Transform _handle;
    
    [SerializeField]
    Transform _handleHighPos;
    
    [SerializeField]
    Transform _handleLowPos;
    
    [SerializeField]
    Transform _colliderTrans;
    
    [SerializeField]
    Animator _ani;
    
    [SerializeField]
    Transform _packageOutTran;
    
    [SerializeField]
    Transform _packageCenterTran;
    
    [SerializeField]
    Transform[] _inPoses;
    
    [SerializeField]
    PackagePoint[] _packagePos;

    /// <summary>
    /// Starts at -1 so that the first InPos read returns index 0.
    /// </summary>
    int _inPosIndex = -1;

    bool _isMoving = true;

    public Transform ColliderTrans { get { return _colliderTrans; } }

    public Transform PackageOutTran { get { return _packageOutTran; } }

    public Transform PackageCenterTran { get {
            // Random.Range with int arguments excludes the maximum, so x is an integer from -5 to
            // 4 and y is an integer from -9 to 8. Only z keeps its previous value.
            float x = UnityEngine.Random.Range(-5, 5);
            float y = UnityEngine.Random.Range(-9, 9);
            Vector3 centerTranPos = new Vector3(x, y, _packageCenterTran.localPosition.z);
            _packageCenterTran.localPosition = centerTranPos;
            return _packageCenterTran; } }



    

    public Transform InPos {  get {
            _inPosIndex++;
            // Wraps around, so with three entries successive reads return indices 0, 1, 2, 0, 1
            // and so on.
            if (_inPosIndex >= _inPoses.Length) {
                _inPosIndex = 0;
            }
            return _inPoses[_inPosIndex];
        } }

    public Transform GetPackagePoint(ESHELVESTYPE type) {
        for (int i = 0; i < _packagePos.Length; i++)
        {
            if (type == _packagePos[i].ShelvesType)
            {
                return _packagePos[i].transform;
            }
        }
        // With int arguments the upper bound is excluded, so the index is always a valid one from
        // 0 to Length-1.
        return _packagePos[UnityEngine.Random.Range(0,_packagePos.Length)].transform;
    }
    
    /// <summary>
    /// ContextMenu lets these two methods be invoked from the component's inspector menu.
    /// </summary>
    [ContextMenu("highpos")]
    /// <summary>
    /// 手柄置于较高的位置
    /// </summary>
    public void SetHandleHigh()
    {
        _handle.transform.localEulerAngles = _handleHighPos.localEulerAngles;
    }

    [ContextMenu("lowpos")]
    /// <summary>
    /// 手柄置于较低的位置
    /// </summary>
    public void SetHandleLow()
    {
        _handle.transform.localEulerAngles = _handleLowPos.localEulerAngles;
    }

    /// <summary>
    ///  开或者关盆栏的碰撞检测体
    /// </summary>
    public void OpenOrCloseColliders(bool isOpen)
    {
        _colliderTrans.gameObject.SetActive(isOpen);
    }

    /// <summary>
    /// 开或者关盆栏动画
    /// </summary>
    /// <param name="isPlay"></param>
    public void SetMoveAnima(bool isPlay)
    {
        // The bool is only set while the object is active in the hierarchy, where its Animator is
        // running.
        if (gameObject.activeInHierarchy)
            _ani.SetBool("Move", isPlay);
    }

    public void StopAnim()
    {
        // This disables the Animator. SetMoveAnima still sets the bool afterward, but nothing
        // animates until the Animator is re-enabled.
        _ani.enabled = false;
    }
}
