/*
 * Holds the model's four clothing anchors and lets a drag spin the model: OnClick enables
 * rotation, each OnPress turns it by the horizontal mouse axis, and OnUp disables rotation again.
 * It also saves and restores its parent and removes clothing children.
 */
using UnityEngine;

/// <summary>
/// 人体模型
/// </summary>
public class ModelMotion : MotionComponent {

    #region Data

    // 锚点
    [SerializeField] private Transform _headAnchor;
    [SerializeField] private Transform _upperAnchor;
    [SerializeField] private Transform _lowerAnchor;
    [SerializeField] private Transform _footAnchor;
    private Transform _insideParent;

    // 能否旋转
    private bool _canRot;

    #endregion

    #region Get/Set

    // 锚点
    public Transform HeadAnchor {
        get { return _headAnchor; }
    }
    public Transform UpperAnchor {
        get { return _upperAnchor; }
    }
    public Transform LowerAnchor {
        get { return _lowerAnchor; }
    }
    public Transform FootAnchor {
        get { return _footAnchor; }
    }
    // 能不能旋转
    public bool CanRotation {
        get { return _canRot; }
    }

    #endregion

    #region ITouchable

    // 点击(返回是否还要继续接收按下和抬手事件)
    public override bool OnClick(Vector2 clickPos) {
        // Returning true asks for the press and release events that follow.
        _canRot = true;
        return _canRot;
    }
    // 按下
    public override void OnPress(Vector2 clickPos) {
        base.OnPress(clickPos);
        if(_canRot) {
            RotateAround(Input.GetAxis("Mouse X"));
        }
    }
    // 抬起
    public override void OnUp(Vector2 clickPos) {
        base.OnUp(clickPos);
        _canRot = false;
    }

    #endregion

    #region Tool

    // 旋转
    public void RotateAround(float direction = -1f) {
        // Turns about the vertical axis through the model's own position by 3 degrees per unit of
        // direction; the default -1 gives -3 degrees about -up, which is 3 degrees about up.
        transform.RotateAround(transform.position, -Vector3.up, 3f * direction);
    }

    // 保存之前父物体
    public void SaveInsideParent() {
        _insideParent = transform.parent;
    }
    // 复位，设置之前父物体
    public void ResetInside() {
        if(_insideParent != null) {
            transform.SetParent(_insideParent);
            UtitlityExtension.ResetLocal(transform);
        }
    }

    // 清理衣服
    public void ClearClothes() {
        // Called with no argument, this finds only active ClothesMotion components, and Destroy
        // takes effect at the end of the frame.
        ClothesMotion[] clothesMotions = GetComponentsInChildren<ClothesMotion>();
        if(clothesMotions != null) {
            for(int i = 0; i < clothesMotions.Length; i++) {
                GameObject.Destroy(clothesMotions[i].gameObject);
            }
        }
    }

    #endregion
}
