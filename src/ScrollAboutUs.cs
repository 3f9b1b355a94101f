/*
 * Snaps a vertical scroll view to the nearest of three page stops, 1, 0.5 and 0, after the pointer
 * is released, and eases toward that stop every frame while nothing is held.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class ScrollAboutUs: MonoBehaviour
{
    public Scrollbar ScrollBar;
    private ScrollRect _scrollRect;
    private bool _isDrag;
    private float _targetPos = 1;
    private List<float> _pageArr;
    private float _prPosY;
    
    private void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _pageArr = new List<float> {1, 0.5f, 0};
    }
    
    /// <summary>
    /// Example: released at 0.3, the distances are 0.7, 0.2 and 0.3, so the stop is 0.5. If every
    /// distance is 1 or more, index 0 is kept.
    /// </summary>
    void OnEndDrag()
    {
        var pos = _scrollRect.verticalNormalizedPosition;
        float Minpos = 1;
        int Index = 0;
        for (int i = 0; i < _pageArr.Count; i++)
        {
            var tempmin = Mathf.Abs(pos - _pageArr[i]);
            if (tempmin < Minpos)
            {
                Minpos = tempmin;
                Index = i;
            }
        }
        _targetPos = _pageArr[Index];
        _isDrag = false;
    }

    private void Update()
    {
        if (_isDrag && Input.GetMouseButtonUp(0))
        {
            OnEndDrag();
        }
        if (!_isDrag && !Input.GetMouseButton(0))
        {
            // Each frame covers 10 percent of the remaining gap, so the easing speed depends on
            // the frame rate.
            var temppos = Mathf.Lerp(_scrollRect.verticalNormalizedPosition, _targetPos, 0.1f);
            _scrollRect.verticalNormalizedPosition = temppos;
        }
        // Checked last, so a press is first tested for release on the next frame.
        if (Input.GetMouseButtonDown(0))
        {
            _prPosY = _scrollRect.verticalNormalizedPosition;
            _isDrag = true;
        }
    }
}
