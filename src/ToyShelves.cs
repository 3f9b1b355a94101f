/*
 * Toy-shelf logic on top of the shared shelf class, holding the shelf's motion as a
 * ToyShelvesMotion once InitMotion has run. Turntable, hand and button calls are forwarded to that
 * motion. Goods queries test each goods position against the motion's OutRange and FrontRange
 * boxes. Tip animations are toggled only for goods in the Arrangement state.
 */
using UnityEngine;

/// <summary>
/// 玩具货架
/// 工作：主要负责shelves设置玩具货架这种类型时，对应的逻辑
/// </summary>
public class ToyShelves : Shelves
{
    private ToyShelvesMotion _toyShelvesMotion;

    public ToyShelves(ShelvesData data) : base(data)
    { }

    public override void InitMotion(ShelvesMotion motion)
    {
        base.InitMotion(motion);
        // The cast throws if the motion is not a ToyShelvesMotion, and every forwarding method
        // below needs this field set.
        _toyShelvesMotion = (ToyShelvesMotion)motion;
    }

    protected override Goods NewGoods(GoodsData goodsData)
    {
        return new ToyGoods(goodsData);
    }

    public void PutGoodsToTurntable()
    {
        _toyShelvesMotion.PutGoodsToTurntable();
    }

    public void AddRigdbodyToGoods()
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            _allGoods[i].SetCollider(true);
            (_allGoods[i] as ToyGoods).AddRigidbody();
        }
    }

    public void StartTurntable()
    {
        _toyShelvesMotion.StartTurntable();
    }

    public void StopTurntable()
    {
        _toyShelvesMotion.StopTurntable();
    }

    public void SetTurntableSpeed(float percent)
    {
        _toyShelvesMotion.SetTurntableSpeed(percent);
    }

    public float PlayHandAni()
    {
        return _toyShelvesMotion.HandMotion.PlayMoveAni();
    }

    public void PlayBtnClickAni(float useTime)
    {
        _toyShelvesMotion.Btn.PlayClickAnima(useTime);
    }

    public void PlayBtnBreathAni()
    {
        _toyShelvesMotion.Btn.PlayBreathAnima();
    }

    public Goods GetPushOutGoods()
    {
        Goods goods = null;
        for (int i = 0; i < _allGoods.Count; i++)
        {
            // Returns the first goods whose center lies inside OutRange, or null if none is out.
            if (_toyShelvesMotion.CheckToyOut(_allGoods[i].CenterPosition))
            {
                goods = _allGoods[i];
                Debug.Log("推出玩具:" + goods.GoodsName);
                break;
            }
        }
        return goods;
    }

    public void ResetGoodsPos()
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            (_allGoods[i] as ToyGoods).ResetPos();
        }
    }
	public void SetCellCollider(bool isOn)
    {
        _toyShelvesMotion.SetCellCollider(isOn);
    }

    public Vector3 GetBtnGuidePos()
    {
        return _toyShelvesMotion.Btn.GesturePos.transform.position;
    }

    public override Vector3 GetShowGuideCell(EGOODSSTATE conditionState)
    {
        // Scans from the last goods backwards and returns the cell position of the first match
        // that lies inside FrontRange, since turntable rotation moves cells in and out of that
        // box; Vector3.zero means no match.
        for (int i = _allGoods.Count - 1; i >= 0; i--)
        {
            if (_allGoods[i].GoodsState == conditionState)
            {
                Vector3 pos = _shelvesMotion.GetCellPos(_allGoods[i].InShelvesIndex);
                if (_toyShelvesMotion.IsAtFront(pos))
                {
                    return pos;
                }
            }
        }
        return Vector3.zero;
    }

    /// <summary>
    /// 玩具播放提示动画
    /// </summary>
    public void PlayTidyTipAnima()
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (_allGoods[i].GoodsState == EGOODSSTATE.Arrangement)
            {
                (_allGoods[i] as ToyGoods).PlayTipAnima();
            }
        }
    }

    /// <summary>
    /// 玩具停止播放提示动画
    /// </summary>
    public void StopTidyTipAnima()
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (_allGoods[i].GoodsState == EGOODSSTATE.Arrangement)
            {
                (_allGoods[i] as ToyGoods).StopTipAnima();
            }
        }
    }
}
