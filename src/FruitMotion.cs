/*
 * Tracks the stale-look overlay objects of a fruit and gives it physics on demand. BeSingle and
 * BeGroup each rebuild the overlay list from the first child of every mesh that has children.
 * BeDirty shows the first N overlays and drops the rest from tracking. ResumeNormalShow hides and
 * removes the first N. A rigidbody added through AddRigidbody becomes kinematic once the fruit
 * touches an object named BarrowBottom.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 水果 表现相关
/// </summary>
public class FruitMotion : GoodsMotion
{
    // 过期状态的贴图数据
    List<GameObject> _staleEffect;

    // 重力刚体组件
    Rigidbody _rig;

    public override void BeSingle(Transform parentTrans = null, int meshIndex = -1)
    {
        base.BeSingle(parentTrans, meshIndex);

        // Replaces any earlier list, so overlays tracked from an earlier build are forgotten.
        _staleEffect = new List<GameObject>();
        for (int i = 0; i < _meshList.Count; i++)
        {
            if (_meshList[i].transform.childCount > 0)
            {
                _staleEffect.Add(_meshList[i].transform.GetChild(0).gameObject);
            }
        }
    }

    // 通过合并组的方式进行显示
    public override void BeGroup()
    {
        base.BeGroup();

        _staleEffect = new List<GameObject>();
        for (int i = 0; i < _meshList.Count; i++)
        {
            if (_meshList[i].transform.childCount > 0)
            {
                _staleEffect.Add(_meshList[i].transform.GetChild(0).gameObject);
            }
        }
    }

    // 以过期显示模式展示
    public override void BeDirty(int count = -1, Material mat = null)
    {
        base.BeDirty(count, mat);

        // A count larger than the list exits without change. A count of zero or less means every
        // overlay.
        if (_staleEffect == null || count > _staleEffect.Count || _staleEffect.Count <= 0)
        {
            // 如果不需要变脏状态或者层次大于层次最大值或者没有脏状态 则退出
            return;
        }

        // With 4 overlays and count 2, entries 0 and 1 are shown, and entries 3 then 2 leave the
        // list while staying in the scene. A null material does nothing here.
        int value = count <= 0 ? _staleEffect.Count : count;
        if (mat != null)
        {
            for (int i = 0; i < value; i++)
            {
                _staleEffect[i].SetActive(true);
            }
            for (int i = _staleEffect.Count - 1; i >= value; i--)
            {
                _staleEffect.RemoveAt(i);
            }
        }
    }

    public override void ResumeNormalShow(int count = -1)
    {
        base.ResumeNormalShow(count);

        if (_staleEffect == null || count > _staleEffect.Count || _staleEffect.Count <= 0)
        {
            // 如果不需要变脏状态或者层次大于层次最大值或者没有脏状态 则退出
            return;
        }
        int value = count <= 0 ? _staleEffect.Count : count;
        // Runs backward so each RemoveAt never shifts an index still to be visited. With 3
        // overlays and count 2, the old index 2 ends up at index 0.
        for (int i = value - 1; i >= 0 ; i--)
        {
            _staleEffect[i].gameObject.SetActive(false);
            _staleEffect.RemoveAt(i);
        }
    }

    // 添加刚体节点
    public void AddRigidbody()
    {       
        _rig = gameObject.GetOrAddComponent<Rigidbody>();    
        // Continuous dynamic detection keeps a falling fruit from passing through thin colliders.
        _rig.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
    }

    // 设置重力属性
    public void SetRigidbody(bool isOn)
    {
        if (_rig == null)
        {
            return;
        }

        // True makes the body kinematic, so physics stops moving it.
        _rig.isKinematic = isOn;
    }

    void OnCollisionEnter(Collision collision)
    {
        // Matches the exact object name.
        if (collision != null && collision.gameObject.name.Equals("BarrowBottom"))
        {
            SetRigidbody(true);
        }
    }
}
