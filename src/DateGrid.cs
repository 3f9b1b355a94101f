/*
 * Snaps a grid layout's vertical position to a whole cell row when a drag ends; the begin and drag
 * handlers do no work.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DateGrid : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public GridLayoutGroup Grid;
    /// <summary>拖拽开始要做的事</summary>
    public void OnBeginDrag(PointerEventData aEventData)
    {
        var temp = Grid.GetComponent<RectTransform>().anchoredPosition;
    }
    /// <summary>拖拽结束要做的事</summary>
    public void OnEndDrag(PointerEventData aEventData)
    {
        Vector2 pos = Grid.GetComponent<RectTransform>().anchoredPosition;
        var x = pos.x;
        var y = pos.y;
        if (y < 0)
            y = 0;
        // Example: with cell height 40 and y at 95, the row is 2, so y becomes 80; a negative y is
        // set to 0 first. Math.Round rounds halves to even.
        var row = (int)Math.Round(y / Grid.cellSize.y);
        y = Grid.cellSize.y * row;
        Grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
    }
    public void OnDrag(PointerEventData aEventData)
    {
    }
}
