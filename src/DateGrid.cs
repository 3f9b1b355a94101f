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
        Vector2 temp = Grid.GetComponent<RectTransform>().anchoredPosition;
        var tempx = temp.x;
        var tempy = temp.y;
        if (tempy < 0)
            tempy = 0;
        var temp1 = (int)Math.Round(tempy / Grid.cellSize.y);
        tempy = Grid.cellSize.y * temp1;
        Grid.GetComponent<RectTransform>().anchoredPosition = new Vector2(tempx, tempy);
    }
    public void OnDrag(PointerEventData aEventData)
    {
    }
}
