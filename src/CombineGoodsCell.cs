/*
 * Clickable shelf cell that groups several goods into one combined object. Goods are added, their
 * names are joined into GoodsName, and a combined GameObject is parented to the cell. A click
 * counts only when the ray hits this very cell, and its collider can be switched off. The combined
 * object can be copied, and a wrong pick plays a short bounce-and-shake on it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class CombineGoodsCell : MotionComponent
{
    private List<Goods> _goodsList;

    private GameObject _obj;

    private Collider _collider;

    public List<Goods> GoodsList
    {
        get { return _goodsList; }
    }

    public string GoodsName { get;set;}


    private void Awake()
    {
        _goodsList = new List<Goods>();
        _collider = GetComponent<Collider>();
    }

    public void AddGoods(Goods goods)
    {
        _goodsList.Add(goods);
    }

    /// <summary>
    /// Appends each goods name, in list order, onto the current GoodsName, so the result depends on
    /// the AddGoods calls made before it.
    /// </summary>
    public void SetGoodsName()
    {
        for (int i = 0; i < _goodsList.Count; i++)
        {
            GoodsName += _goodsList[i].GoodsName;
        }
        Debug.Log("combine cell goodsname:" + GoodsName);
    }

    public void SetCombineObj(GameObject obj)
    {
        _obj = obj;
        _obj.transform.SetParent(transform);
        _obj.transform.ResetLocal();
    }

    public override bool OnClick(Vector2 clickPos)
    {
        base.OnClick(clickPos);
        bool isSelected = false;

        Vector3 hitPos = Vector3.zero;
        //获取点击坐标的射线检测碰撞物体
        Transform t = CommonUtil.RayHitTransform(clickPos, ref hitPos);

        if (t != null)
        {
            CombineGoodsCell cell = t.GetComponent<CombineGoodsCell>();
            //需判断物体与Cell上脚本是否为同一脚本
            if (cell != null && cell.Equals(this))
            {
                return true;
            }
        }

        return isSelected;
    }

    public void SetCollider(bool isOn)
    {
        _collider.enabled = isOn;
    }

    public GameObject CopyCombineGoods()
    {
        var copyObj = Instantiate(_obj,transform);
        copyObj.transform.ResetLocal();
        return copyObj;
    }

    public float DoSelectErrorAnim()
    {
        if (_obj == null)
        {
            return 0.0f;
        }
        Sequence s = DOTween.Sequence();
        // The three steps take 0.2 + 0.3 + 0.1 = 0.6 seconds, the value returned below so callers
        // can wait for it. With no combined object nothing plays and 0 is returned.
        s.Append(_obj.transform.DOLocalMoveY(0.05f, 0.2f)).
            Append(_obj.transform.DOShakePosition(.3f, 0.05f, 10, 90, false)).
            Append(_obj.transform.DOLocalMoveY(0.0f, 0.1f));
        s.Play();
        //返回整个动画播放时间
        return 0.6f;
    }
}
