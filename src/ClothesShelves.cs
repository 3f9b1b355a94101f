/*
 * Clothes shelf that mirrors its goods state and forwards input and collider work to its
 * ClothesShelvesMotion. InitMotion must run before SetCellCollider or RemoveCellCollider, because
 * it sets the typed motion reference they call. Presses spin the shelf model with the mouse, and
 * the query methods scan _allGoods for goods in the Buy state.
 */
using UnityEngine;

public class ClothesShelves : Shelves
{
    private ClothesShelvesMotion _clothesMoiton;

    public ClothesShelves(ShelvesData data) : base(data)
    {
    }

    public override void InitMotion(ShelvesMotion motion)
    {
        base.InitMotion(motion);
        // Holds the typed motion under its own field. It stays null if the motion passed in is not
        // a ClothesShelvesMotion.
        _clothesMoiton = _shelvesMotion as ClothesShelvesMotion;
    }

    public void ShelvesShow()
    {
        if (_shelvesMotion != null)
        {
            _shelvesMotion.gameObject.SetActive(true);
        }
    }

    public void ShelvesHide()
    {
        if (_shelvesMotion != null)
        {
            _shelvesMotion.gameObject.SetActive(false);
        }
    }

    public void OnPress(Vector2 pressPos)
    {
        if (_shelvesMotion != null)
        {
            // Turns the shelf about the world up axis through its own position. A Mouse X delta of
            // 1.5 turns it 3 degrees, and the negated axis sets the direction.
            _shelvesMotion.transform.RotateAround(_shelvesMotion.transform.position, -Vector3.up, 2 * Input.GetAxis("Mouse X"));
        }
    }

    protected override Goods NewGoods(GoodsData goodsData)
    {
        return new ClothesGoods(goodsData);
    }

    /// <summary>
    /// Returns true as soon as any goods is in the Buy state, and false for an empty shelf.
    /// </summary>
    public bool CheckExistBuyGoods()
    {
        bool exist = false;
        for (int i = 0; i < _allGoods.Count; i++)
        {
            if (_allGoods[i].GoodsState == EGOODSSTATE.Buy)
            {
                exist = true;
                break;
            }
        }
        return exist;
    }

    /// <summary>
    /// Returns the position of the first Buy goods that is in front of xVal and sets inFront to
    /// true. If there is none, it sets leftToRight from the first Buy goods checked against zVal,
    /// sets inFront to false and returns Vector3.zero. leftToRight is left unchanged when no goods
    /// is in the Buy state.
    /// </summary>
    public Vector3 GetBuyGoodsInFront(float xVal, float zVal, ref bool inFront, ref bool leftToRight)
    {
        for (int i = 0; i < _allGoods.Count; i++)
        {
            ClothesGoods goods = _allGoods[i] as ClothesGoods;
            if (goods.GoodsState == EGOODSSTATE.Buy)
            {
                if (goods.CheckGoodsInFront(xVal))
                {
                    inFront = true;
                    return goods.Position;
                }
            }
        }
        for (int i = 0; i < _allGoods.Count; i++)
        {
            ClothesGoods goods = _allGoods[i] as ClothesGoods;
            if (goods.GoodsState == EGOODSSTATE.Buy)
            {
                leftToRight = goods.CheckGoodsInLeft(zVal);
                break;
            }
        }
        inFront = false;
        return Vector3.zero;
    }

    public void SetCellCollider(float val)
    {
        _clothesMoiton.SetCellCollider(val);
    }

    public void RemoveCellCollider(int index)
    {
        _clothesMoiton.RemoveCellCollider(index);
    }
}
