/*
 * Snack motion that records the first mesh's object name after BeSingle and merges the meshes with
 * CombineMesh whenever the inside view is set.
 */
using UnityEngine;

/// <summary>
/// 零食动画，特殊零食需要进行合批处理
/// </summary>
public class SnackMotion : GoodsMotion
{
    /// <summary>
    /// 获取mesh网格名
    /// </summary>
    public string MeshName { get; private set; }

    /// <summary>
    /// 声明唯一引用
    /// </summary>
    public override void BeSingle(Transform parentTrans = null, int meshIndex = -1)
    {
        base.BeSingle(parentTrans, meshIndex);

        MeshName = _meshList[0].gameObject.name;
    }

    /// <summary>
    /// 设置背景显示
    /// </summary>
    public override void SetInsideShow(bool beGray)
    {
        base.SetInsideShow(beGray);
        CombineMesh();
    }
}
