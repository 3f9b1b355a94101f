/*
 * Goods subtype for clothes that adds two position checks on its motion object: whether its x is
 * at or below a given limit, and whether its z is at or above one.
 */
using UnityEngine;
using UnityFramework;

public class ClothesGoods : Goods
{
    public ClothesGoods(GoodsData data)
        : base(data)
    {
    }

    public bool CheckGoodsInFront(float xVal)
    {
        if (_motion.transform.position.x <= xVal)
        {
            return true;
        }
        return false;
    }

    public bool CheckGoodsInLeft(float zVal)
    {
        if (_motion.transform.position.z >= zVal)
        {
            return true;
        }
        return false;
    }
}
