/*
 * A toy good whose motion object can gain a Rigidbody switched between kinematic and physical, be
 * reset to its local origin, and pulse in scale as a hint loop that arrangement pauses.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 玩具类型区别于其他
/// 其他是静态的购物品，而玩具会随动物的走动而移动 
/// </summary>
public class ToyGoods : Goods
{
    private Rigidbody _rig;//刚体组件
    private Sequence _scaleAnima;

    public ToyGoods(GoodsData data) : base(data) { }

    public void AddRigidbody()
    {
        // The body is added once, and later calls reuse the stored one.
        if (_rig == null) _rig = _motion.gameObject.GetOrAddComponent<Rigidbody>();
    }

    public void SetRigidbody(bool isOn)
    {
        // True makes the body kinematic, and the call does nothing before AddRigidbody.
        if (_rig != null) _rig.isKinematic = isOn;
    }

    public void ResetPos()
    {
        _motion.transform.ResetLocal();
    }

    public void PlayTipAnima()
    {
        if (_scaleAnima == null)
        {
            _scaleAnima = DOTween.Sequence();
            _scaleAnima.SetLoops(-1);
            // The sequence is built once and only resumed afterwards. A random start delay of up
            // to 0.5s keeps several toys out of step, then the loop runs forever: shrink to 0.9
            // over 0.8s, then spring back to 1 over 0.6s.
            float randomTime = Random.Range(0, 0.5f);
            _scaleAnima.AppendInterval(randomTime);
            _scaleAnima.Append(_motion.transform.DOScale(0.9f, 0.8f));
            _scaleAnima.Append(_motion.transform.DOScale(1f, 0.6f).SetEase(Ease.OutElastic));
        }
        _scaleAnima.Play();
    }

    public void StopTipAnima()
    {
        if (_scaleAnima != null)
        {
            _scaleAnima.Pause();
        }
    }

    public override void DoArrangementAnim()
    {
        _scaleAnima.Pause();
        base.DoArrangementAnim();
    }
}
