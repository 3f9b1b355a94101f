/*
 * Shelf type that adds no behaviour and only passes its data to the Shelves base.
 */
using UnityEngine;

public class DailyUseShelves : Shelves
{
    public DailyUseShelves(ShelvesData data) : base(data)
    {
    }
}
