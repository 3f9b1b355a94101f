/*
 * Goods variant whose motion is a SeafoodMotion. It adds swimming inside set boundaries, net
 * capture, jumping into water and a heart display, plus a discard setup that first poses fish and
 * shrimp as dead.
 */
using System;
using UnityEngine;

public class SeafoodGoods : Goods
{
    private SeafoodMotion _seafoods;

    public SeafoodGoods(GoodsData data) : base(data)
    {
    }

    public override void Init(GoodsMotion motion)
    {
        base.Init(motion);
        // The as-cast yields null when the motion is not a SeafoodMotion, which BeginMove checks
        // for.
        _seafoods = _motion as SeafoodMotion;
    }

    public override void InitGoodsDiscardState()
    {
        //鱼类数据比较特殊 随机使用死鱼模型摆放   
        if (GoodsName.Contains("fish") || GoodsName.Contains("shrimp"))
        {
            _seafoods.ShowDeathAngle();
        }

        // Uses the same half-grey mask and inclusive MinTidyCnt to MaxTidyCnt range as the base
        // version, applied through the seafood motion.
        var randomTidyCnt = UnityEngine.Random.Range(Data.MinTidyCnt, Data.MaxTidyCnt + 1);
        var mat = new Material(Shader.Find("Unlit/GoodsGrayMask"));
        var color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        mat.SetColor("_Color", color);
        _seafoods.BeDirty(randomTidyCnt, mat);
    }

    public void MoveWithNet(NetMotion net)
    {
        _seafoods.MoveWithNet(net, GoodsName, GoodsState);
    }

    public void ResetParent()
    {
        _seafoods.ResetParent();
    }

    //将死掉的海鲜放入水中
    public void JumpToWater(Vector3 targetPos, Callback animOver)
    {
        _seafoods.JumpToWater(targetPos, animOver);
    }

    public void SetMoveBoundary(float left, float right, float front, float back)
    {
        _seafoods.SetMoveBoundary(left, right, front, back);
    }

    public void BeginMove()
    {
        // Discarded seafood never starts moving.
        if (GoodsState == EGOODSSTATE.Discard || _seafoods == null)
            return;

        _seafoods.BeginMove();
    }

    public void SetSpeed(float speed)
    {
        _seafoods.Speed = speed;
    }

    public bool ShowHeart()
    {
        return _seafoods.ShowHeart();
    }
}
