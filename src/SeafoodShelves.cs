/*
 * Game-side logic for a seafood shelf: it builds SeafoodGoods for its items, marks tidied goods as
 * discarded, and forwards button, bubble, position and anchor requests to a SeafoodShelvesMotion
 * taken from InitMotion. Clicks go to the motion first, and a hit on the oxygen button also sets
 * all seafood to speed 2.5 and restarts their movement. Loops over _allGoods cast each item to
 * SeafoodGoods, and ShowHeart plays hearts one by one in a coroutine before calling back.
 * InitMotion must run before any member that reaches the motion.
 */
using UnityEngine;
using UnityFramework;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 海鲜货架
/// </summary>
public class SeafoodShelves : Shelves
{
    /// <summary>
    /// Typed view of the base _shelvesMotion, set in InitMotion and null until then, so every
    /// forwarding member depends on that call.
    /// </summary>
    SeafoodShelvesMotion    _seafoodsMotion;
    public bool InNormalTem
    {
        get { return _seafoodsMotion.InNormalTem; }
    }
    public ESEAFOODCONTROLTYPE ControlType
    {
        get { return _seafoodsMotion.ControlType; }
        set { _seafoodsMotion.ControlType = value; }
    }
    public SeafoodShelves(ShelvesData data)
        : base(data)
    {

    }
    protected override EGOODSSTATE GetTidyGoodsState()
    {
        return EGOODSSTATE.Discard;
    }
    public override void InitMotion(ShelvesMotion motion)
    {
        base.InitMotion(motion);
        // The as cast yields null for any other motion type, and the Init call below would then
        // throw a NullReferenceException.
        _seafoodsMotion = _shelvesMotion as SeafoodShelvesMotion;
        _seafoodsMotion.Init();
    }
    protected override Goods NewGoods(GoodsData goodsData)
    {
        return new SeafoodGoods(goodsData);
    }
    public void SetTemBtn(bool isOn)
    {
        _seafoodsMotion.SetTemBtn(isOn);
    }
    public void SetOxyBtn(bool isOn)
    {
        _seafoodsMotion.SetOxyBtn(isOn);
    }
    public void SetOxyBtnBreath(bool isOn)
    {
        _seafoodsMotion.SetOxyBtnBreath(isOn);
    }
    public void SetTemBtnBreath(bool isOn)
    {
        _seafoodsMotion.SetTemBtnBreath(isOn);
    }
    public void SetBubble(bool isOn)
    {
        _seafoodsMotion.SetBubble(isOn);
    }
    public void NarrowGoodsAnchor()
    {
        _seafoodsMotion.NarrowGoodsAnchor();
    }

    #region 交互
    public override bool OnClick(Vector2 clickPos)
    {
        //温度按钮 氧气按钮的点击由motion处理
        bool returnVal = _seafoodsMotion.OnClick(clickPos);

        // The motion sets ControlType to Oxy only when the oxygen button is hit and to Tem on the
        // temperature button, so this branch runs just after an oxygen click.
        if (returnVal && _seafoodsMotion.ControlType == ESEAFOODCONTROLTYPE.Oxy)
        {//打氧按钮点击后海鲜加速
            SetSeafoodSpeed(2.5f);
            SeafoodBeginMove();//因为没温度按钮的引导需要重新启动
        }
        return returnVal;
    }
    public void OnPress(Vector2 pressPos)
    {
        _seafoodsMotion.OnPress(pressPos);
    }
    /// <summary>
    /// 点击时小鱼才有反映
    /// </summary>
    /// <param name="clickPos"></param>
    /// <returns></returns>
    public SeafoodGoods GetTouchSeafood(Vector2 clickPos)
    {
        // Items are tested in list order and the first one that reports a hit wins; null means no
        // item was touched.
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (_allGoods[i].OnClick(clickPos))
            {
                return _allGoods[i] as SeafoodGoods;
            }
        }
        return null;
    }
    #endregion

    #region 海鲜

    /// <summary>
    /// 设置海鲜的移动区域
    /// </summary>
    public void SetMoveBoundary(float left, float right, float front, float back)
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            (_allGoods[i] as SeafoodGoods).SetMoveBoundary(left, right, front, back);
        }
    }
    /// <summary>
    /// 注意这里是全面的位置 要分货架还是水面
    /// </summary>
    /// <returns></returns>
    public Vector3 GetWaterSurface()
    {
        return _seafoodsMotion.GetWaterSurface();
    }
    /// <summary>
    /// 海鲜开始游动
    /// </summary>
    public void SeafoodBeginMove()
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            (_allGoods[i] as SeafoodGoods).BeginMove();
        }
    }
    /// <summary>
    /// 改变海鲜的游动速度
    /// </summary>
    /// <param name="speed"></param>
    public void SetSeafoodSpeed(float speed)
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            (_allGoods[i] as SeafoodGoods).SetSpeed(speed);
        }
    }
    /// <summary>
    /// 海鲜有序上浮
    /// </summary>
    public void ShowHeart(Callback showHeartDone)
    {
        CoroutineManager.Instance.StartCoroutine(ShowHeartInOrder(showHeartDone));
    }
    IEnumerator ShowHeartInOrder(Callback showHeartDone)
    {
        // One wait object is reused for every step, and the 0.3 second pause follows only items
        // whose ShowHeart returned true, so three such items delay the callback by 0.9 seconds.
        WaitForSeconds wfs = new WaitForSeconds(0.3f);
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if ((_allGoods[i] as SeafoodGoods).ShowHeart())
                yield return wfs;
        }
        if (showHeartDone != null)
            showHeartDone();
    }

    public Vector3 GetOxyBtnPos()
    {
        return _seafoodsMotion.GetOxyBtnPos();
    }
    public Vector3 GetTemBtnPos()
    {
        return _seafoodsMotion.GetTemBtnPos();
    }
    public Vector3 GetTemCenterPos()
    {
        return _seafoodsMotion.GetTemCenterPos();
    }
    #endregion
}
