/*
 * Handles dragging a fruit item and reporting where it is dropped. Init must run first so the
 * FruitMotion is cached, and BeSingle must run before any click so the renderer and height offset
 * exist. A successful OnClick saves the node's position and both rotations, clears the rotations
 * and takes a screen depth. OnPress then keeps the node under the pointer at that depth. OnUp
 * passes the drop point to GoodsOnUp, after which the caller either places the node with
 * SetGroundingPos or restores the saved state with ResetGroundingPos.
 */
using UnityEngine;

/// <summary>
/// 体力系列 水果 效果
/// </summary>
public class FruitGoods : Goods
{
    // 初始吸附按下点
    Vector3 _initGrounding;
    // 初始模型角度
    Vector3 _initMeshAngles;
    // 初始表现控制器模型角度
    Vector3 _initMotionAngles;
    // 拖拽时的z位置
    float _goodsZ;
    // 表现控制的动画类
    FruitMotion _fruitMotion;

    /// <summary>
    /// Called on release with the world point under the pointer. It stays silent when nothing is
    /// subscribed.
    /// </summary>
    public Callback<Vector3> GoodsOnUp;
    Renderer _meshRenderer;         // 网格对象
    Vector3 _forward;               // 水果正方向
    Vector3 _offset;                 // 水果偏移量

    public FruitGoods(GoodsData data) : base(data)
    {
        _forward = Vector3.zero;
    }

    public override void Init(GoodsMotion motion)
    {
        base.Init(motion);

        // The as cast gives null for any other motion type. SetRigidbody returns early in that
        // case.
        _fruitMotion = _motion as FruitMotion;
    }

    public override void BeSingle(Transform parent = null, int meshIndex = -1)
    {
        base.BeSingle(parent, meshIndex);

        _meshRenderer = _motion.GetComponentInChildren<Renderer>();
        // Half the renderer's world bounds height, on y only. For example, extents.y 0.25 gives
        // (0, 0.25, 0).
        _offset = new Vector3(0,_meshRenderer.bounds.extents.y, 0);
    }

    // 添加过期状态
    public override void InitGoodsDiscardState()
    {
        // 随机个数
        var cnt = Random.Range(Data.MinTidyCnt, Data.MaxTidyCnt + 1);
        // A new mid-gray material is made on every call. In FruitMotion, a non-null material is
        // what enables the stale overlays.
        var mat = new Material(Shader.Find("Unlit/GoodsGrayMask"));
        var color = new Color(0.5f, 0.5f, 0.5f, 1);
        mat.SetColor("_Color", color);
        _fruitMotion.BeDirty(cnt, mat);
    }

    // 添加重力刚体组件
    public void AddRigidbody()
    {
        _fruitMotion.AddRigidbody();
    }


    public void SetRigidbody(bool isOn)
    {
        if (_fruitMotion == null)
        {
            return;
        }

        _fruitMotion.SetRigidbody(isOn);
    }

    public override bool OnClick(Vector2 clickPos)
    {
        var res = base.OnClick(clickPos);
        if (res)
        {
            // 记录节点本身的角度信息
            _initGrounding = _motion.transform.position;

            // 记录模型变化前的初始角度
            _initMeshAngles = _meshRenderer.transform.localEulerAngles;
            _initMotionAngles = _motion.transform.localEulerAngles;
            // 变更角度，让模型不闪移
            _meshRenderer.transform.localEulerAngles = Vector3.zero;
            // _forward is only ever set to zero in this class, so the node's local rotation is
            // cleared as well.
            _motion.transform.localEulerAngles = _forward;
            // Only the screen-space depth is kept. OnPress reuses it, so the drag stays on one
            // depth plane.
            _goodsZ = GameManager.Instance.MainCamera.WorldToScreenPoint(new Vector3(3996, _motion.transform.position.y, _motion.transform.position.z)).z;
        }

        return res;
    }

    public override void OnPress(Vector2 clickPos)
    {
        base.OnPress(clickPos);

        // 主动位置的变化由上层进行控制
        _motion.transform.position =
            GameManager.Instance.MainCamera.ScreenToWorldPoint(
                new Vector3(clickPos.x, clickPos.y, _goodsZ)) - _offset;
    }

    public override void OnUp(Vector2 clickPos)
    {
        base.OnUp(clickPos);

        var pos = Vector3.zero;
        if (_motion != null)
        {
            // Adds the offset back, undoing the subtraction in OnPress, so the reported point
            // matches the pointer. Without a motion, zero is reported.
            pos = _motion.transform.position + _offset;
        }
        if (GoodsOnUp != null)
        {
            GoodsOnUp(pos);
        }
    }

    // 设置吸附点
    public void SetGroundingPos(Transform parent, Vector3 pos)
    {
        _motion.transform.SetParent(parent);
        _motion.transform.position = pos;
    }

    // 当节点执行归位操作时
    public void ResetGroundingPos()
    {
        // Restores the values saved by the last successful OnClick. Any parent set by
        // SetGroundingPos is not undone.
        _motion.transform.position = _initGrounding;
        _motion.transform.localEulerAngles = _initMotionAngles;
        _meshRenderer.transform.localEulerAngles = _initMeshAngles;
    }

}
