/*
 * Wraps one item's GoodsData and forwards every display action to a GoodsMotion, adding click
 * dispatch and the item's EGOODSSTATE. Init must run before any motion-backed member, since they
 * all dereference _motion. The tidy, discard and restock calls each handle one model per call.
 * They set GoodsState back to Normal once the motion's matching counter reaches zero, so callers
 * repeat them until the item settles.
 */
using UnityEngine;

public class Goods
{
    protected GoodsMotion _motion;
    protected GoodsData _data;

    public GoodsData Data
    {
        get { return _data; }
    }

    public EGOODSSTATE GoodsState { get; set; }

    public Transform LastHideTrans { get { return _motion.LastHideTrans; } }

    public Vector3 Position { get { return _motion.transform.position; } }

    public Vector3 CenterPosition { get { return _motion.GetCenterPos(); } }

    public int HideCnt
    {
        get { return _motion.HideCnt; }
    }

    public int GroupMeshCnt { get { return _motion.GroupMeshCnt; } }

    //每个模型被点击后的回调
    public Callback<Goods> GoodsOnClick;


    public Goods(GoodsData data)
    {
        _data = data;
    }

    public virtual void Init(GoodsMotion motion)
    {
        _motion = motion;
    }

    /// <summary>
    /// Fires GoodsOnClick only when the motion confirms the click hit this item's own model; the
    /// hit result is returned either way.
    /// </summary>
    public virtual bool OnClick(Vector2 clickPos)
    {
        var isHit = _motion.OnClick(clickPos);
        if (isHit && GoodsOnClick != null)
        {
            GoodsOnClick(this);
        }
        return isHit;
    }

    public virtual void OnPress(Vector2 clickPos)
    {
    }

    public virtual void OnUp(Vector2 clickPos)
    {
    }

    //设置摆放位置
    public void SetPos(Transform trans)
    {
        _motion.SetPos(trans);
    }

    //把最后一个模型隐藏
    public void Hide()
    {
        _motion.Hide();
    }

    //显示被隐藏的模型
    public void Show()
    {
        _motion.Show();
    }

    //成组展示
    public void BeGroup()
    {
        _motion.BeGroup();
    }

    //将模型显示到Count
    public void GroupShowTo(int count)
    {
        _motion.GroupShowTo(count);
    }

    //将模型一个个隐藏直到剩余Count个
    public void GroupHiddenTo(int count)
    {
        _motion.GroupHiddenTo(count);
    }

    //如果顾客真实选择物品，我们需要组成一个新的物品，用于后续的模型操作
    public virtual void BeSingle(Transform parent = null, int meshIndex = -1)
    {
        _motion.BeSingle(parent, meshIndex);
    }

    //恢复常态展示物品
    public void ResumeNormalShow(int count = -1)
    {
        _motion.ResumeNormalShow(count);
    }

    //物品被选错的表现
    public virtual float DoSelectErrorAnim()
    {
        return _motion.DoSelectErrorAnim();
    }

    //整理表现
    public virtual void DoArrangementAnim()
    {
        _motion.DoArrangementAnim();
        // Checked after the step, so the call that tidies the last messy model is the one that
        // restores Normal; e.g. with DisorderCnt 2, the second call ends it.
        if (_motion.DisorderCnt <= 0)
        {
            GoodsState = EGOODSSTATE.Normal;
            Debug.Log(_data.Name + "整理结束");
        }
    }

    //物品放入购物袋的表现
    public virtual void DoBuyAnim()
    {
        _motion.DoBuyAnim();
    }

    //物品被放置到垃圾桶的表现
    public virtual void DoDiscardAnim()
    {
        _motion.DoDiscardAnim();
        // Each discard moves one model from the discard count to the restock count, so reaching
        // Normal here still leaves GroundingCnt raised in the motion.
        if (_motion.DiscardCnt <= 0)
        {
            GoodsState = EGOODSSTATE.Normal;
            Debug.Log(_data.Name + "丢弃结束");
        }
    }

    //上架
    public virtual void DoGroundingAnim()
    {
        _motion.DoGroundingAnim();
        // Normal returns once every previously discarded model has been put back, one per call.
        if (_motion.GroundingCnt <= 0)
        {
            GoodsState = EGOODSSTATE.Normal;
            Debug.Log(_data.Name + "上架结束");
        }
    }

    //初始化 整理物品的状态
    public virtual void InitGoodsArrangementState()
    {
        // The int overload of Random.Range excludes its upper bound, so the messy count runs from
        // MinTidyCnt to MaxTidyCnt minus one.
        var randomTidyCnt = Random.Range(Data.MinTidyCnt, Data.MaxTidyCnt);
        _motion.BeDisorder(randomTidyCnt);
    }

    //初始化 丢弃物品的状态
    public virtual void InitGoodsDiscardState()
    {
        // The +1 makes MaxTidyCnt itself reachable, since the int overload excludes its upper
        // bound.
        var randomTidyCnt = Random.Range(Data.MinTidyCnt, Data.MaxTidyCnt + 1);
        // A fresh half-grey material is built per call and handed to BeDirty, which applies it to
        // the first randomTidyCnt models; if that count exceeds the visible model count, nothing
        // is dirtied and no discard count is set.
        var mat = new Material(Shader.Find("Unlit/GoodsGrayMask"));
        var color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        mat.SetColor("_Color", color);
        _motion.BeDirty(randomTidyCnt, mat);
    }

    //初始化上架物品的状态
    public virtual void InitGroundingState()
    {
        
    }

    public string GoodsName { get { return _data.Name; } }

    public ESHELVESTYPE ShelvesType { get { return (ESHELVESTYPE)_data.ShelvesType; } }

    public EPACKAGETYPE PackingBagType { get { return (EPACKAGETYPE)_data.PackingBagType; } }

    public int InShelvesIndex { get; set; }

    public void SetCollider(bool isOn)
    {
        // The collider is the one GoodsMotion found in Awake, which may leave it disabled after
        // measuring its bounds.
        _motion.Collider.enabled = isOn;
    }

    public void DestroyGoodsMotion()
    {
        if (_motion == null)
            return;
        
        // Destroys the whole motion GameObject, so its models go with it.
        Object.Destroy(_motion.gameObject);
    }
}
