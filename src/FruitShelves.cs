/*
 * Fruit shelf that treats tidy goods as Discard and handles the physics toggle and start and end
 * points for goods in the grounding list.
 */
using UnityEngine;

public class FruitShelves : Shelves
{
    public FruitShelves(ShelvesData data) : base(data)
    {
    }

    protected override EGOODSSTATE GetTidyGoodsState()
    {
        return EGOODSSTATE.Discard;
    }

    /// <summary>
    /// Affects only grounding goods that are FruitGoods. It does nothing if the grounding list is
    /// null.
    /// </summary>
    public void SetRigidbody(bool isOn)
    {
        if (_groundingGoodsList != null)
        {
            for (int i = 0; i < _groundingGoodsList.Count; i++)
            {
                FruitGoods fruitGoods = _groundingGoodsList[i] as FruitGoods;
                if (fruitGoods != null)
                {
                    fruitGoods.SetRigidbody(isOn);
                }
            }

        }
    }

    /// <summary>
    /// Returns the center of the first goods still in the Grounding state, or Vector3.zero for a
    /// null or empty list or when no such goods remains.
    /// </summary>
    public Vector3 GetGroundingStartPos()
    {
        if(_groundingGoodsList != null && _groundingGoodsList.Count > 0)
        {
            for (int i = 0; i < _groundingGoodsList.Count; i++)
            {
                if (_groundingGoodsList[i].GoodsState == EGOODSSTATE.Grounding)
                {
                    return _groundingGoodsList[i].CenterPosition;
                }
            }
        }
        return Vector3.zero;
    }

    public Vector3 GetGroundingEndPos()
    {
        if (_groundingGoodsList != null && _groundingGoodsList.Count > 0)
        {
            for (int i = 0; i < _groundingGoodsList.Count; i++)
            {
                if (_groundingGoodsList[i].GoodsState == EGOODSSTATE.Grounding)
                {
                    int cellIndex = _groundingGoodsList[i].InShelvesIndex;
                    // Unlike the drink shelf, no height offset is added, so the end point is the
                    // cell position itself.
                    return _shelvesMotion.GetCellPos(cellIndex);
                }
            }

        }
        return Vector3.zero;
    }
}
