/*
 * Cloth the player grabs and drags. A click selects it only when the ray hits this same rag, and
 * the click fixes the screen depth; each press then moves the rag to the pointer at that depth. A
 * looping scale pulse shows that it is waiting to be grabbed.
 */
using DG.Tweening;
using UnityEngine;

public class RagMotion : MotionComponent
{
    private float _initZ;

    private Vector3 _initScale;

    private void Awake()
    {
        _initScale = transform.localScale;
    }

    /// <summary>
    /// 点击操作
    /// </summary>
    /// <param name="clickPos"></param>
    /// <returns></returns>
    public override bool OnClick(Vector2 clickPos)
    {
        bool isSelected = false;
        Vector3 hitPos = Vector3.zero;
        //获取点击坐标的射线检测碰撞物体
        Transform t = CommonUtil.RayHitTransform(clickPos,ref hitPos);
        //排除Null
        if(t != null)
        {
            var motion = t.GetComponent<RagMotion>();
            isSelected = motion != null && motion.Equals(this);
            //确定物体在屏幕世界中高度
            if (isSelected)
            {
                // Depth comes from a point with the rag's y and z and a fixed x, so dragging stays
                // at one distance from the camera.
                _initZ = GameManager.Instance.MainCamera.
                    WorldToScreenPoint(new Vector3(3996, transform.position.y, transform.position.z)).z;
            }
        }
        return isSelected;
    }

    /// <summary>
    /// 抹布拖拽
    /// </summary>
    /// <param name="clickPos"></param>
    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);
        transform.position = GameManager.Instance.MainCamera.ScreenToWorldPoint(new Vector3(clickPos.x, clickPos.y, _initZ));
    }

    /// <summary>
    /// 控制抹布呼吸效果
    /// </summary>
    /// <param name="isOn"></param>
    public void SetBreath(bool isOn)
    {
        if(isOn)
        {
            // Grows by 10% of the starting scale over 0.5 seconds and shrinks back, endlessly.
            // Turning it off kills the tween and restores the scale captured in Awake.
            transform.DOBlendableScaleBy(_initScale*0.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            transform.DOKill();
            transform.localScale = _initScale;
        }
    }
}
