/*
 * Places bought goods into a package's slots one at a time. The constructor takes the package's
 * last position group and also keeps a list of that group's slots whose object names lack "nut".
 * SetGoods parents each item to the next slot from the full or the filtered list, starts it at
 * initPos and tweens it into place. CheckFull compares the shared slot index with the size of the
 * list that matches the bag's goods.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BuyBag
{
    private int _cell;
    public int CellIndex { get { return _cell; } }
    private Goods _currentGoods;
    public Goods CurrentGoods { get { return _currentGoods; } }

    private PackageGameObj _obj;
    public PackageGameObj PackageGameObj { get { return _obj; } }
    public GameObject Cover { get { return _obj.Cover; } }

    private GoodsGroupGameObj _posGroup;
    private int _posIndex;

    private List<Transform> _goodsTransWithoutNut;

    public BuyBag(PackageGameObj package, int cellIndex, Goods goods)
    {
        _obj = package;
        _posGroup = _obj.PosGroups[_obj.PosGroups.Length - 1];
        _cell = cellIndex;
        _currentGoods = goods;
        _posIndex = 0;
        _goodsTransWithoutNut = new List<Transform>();
        // With six slots of which two are named with "nut", the filtered list holds four, so a bag
        // of non-nut goods is full after four placements and a nut bag after six.
        for (int i = 0; i < _posGroup.AllGoodsTrans.Length; i++)
        {
            if (!_posGroup.AllGoodsTrans[i].gameObject.name.Contains("nut"))
            {
                _goodsTransWithoutNut.Add(_posGroup.AllGoodsTrans[i]);
            }
        }
    }

    public void SetPos(Transform trans)
    {
        _obj.transform.SetParent(trans);
        _obj.transform.ResetLocal();
    }

    public void SetGoods(GameObject goods, Transform initPos, bool isCandy = false, bool isCandyBar = false, bool isNut = false)
    {
        if (CheckFull())
        {
            GameObject.Destroy(goods);
            return;
        }
        goods.transform.SetParent(isNut ? _posGroup.AllGoodsTrans[_posIndex] : _goodsTransWithoutNut[_posIndex]);
        goods.transform.localScale = Vector3.one;
        goods.transform.localRotation = Quaternion.identity;
        goods.transform.position = initPos.position;
        Transform posTrans = isNut ? _posGroup.AllGoodsTrans[_posIndex] : _goodsTransWithoutNut[_posIndex];
        Vector3 endPos = posTrans.position;
        if (isCandy)
        {
            // Candy looks under the slot for a child named BarPos or CandyPos and takes its angle
            // and end point; without one it lands on the slot itself.
            Transform carndyPos = posTrans.Find(isCandyBar ? "BarPos" : "CandyPos");
            if (null != carndyPos)
            {
                goods.transform.localEulerAngles = carndyPos.localEulerAngles;
                endPos = carndyPos.position;
            }
        }
        float time = isNut ? 0.1f : 0.29f;
        // The index advances only when the move finishes, so CheckFull and the next target slot
        // count only completed moves.
        goods.transform.DOMove(endPos, time).OnComplete(() =>
            {
                _posIndex++;
            });
    }

    public bool CheckFull()
    {
        if (CurrentGoods.GoodsName.Contains("nut"))
        {
            return _posIndex >= _posGroup.AllGoodsTrans.Length;
        }
        return _posIndex >= _goodsTransWithoutNut.Count;
    }

    public bool CheckBeClicked(Vector2 clickPos)
    {
        return _obj.CheckBeClicked(clickPos);
    }
}
