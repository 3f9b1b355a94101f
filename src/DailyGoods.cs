/*
 * Goods subtype for daily goods that adds nothing to its base.
 */
using UnityFramework;

public class DailyGoods : Goods
{
    public DailyGoods(GoodsData data)
        : base(data)
    {
    }
}
