/*
 * Turns a horizontal ScrollRect into paged scrolling that snaps to fixed page positions.
 * SetPageARR spreads the page stops evenly over the normalized range 0..1 and stores the
 * page-change callback. While no drag or mouse press is active, Update eases
 * horizontalNormalizedPosition toward _targetPos. The drag handlers record the pointer's start and
 * end x. On release, the nearest page is chosen, nudged one page in the swipe direction if it is
 * still the current page, and reported through the callback. A focus change in the middle of a
 * drag snaps at once to the nearest page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollPermitModule : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{

    #region Private Member

    // 目标位置
    private float _targetPos = 1;

    #endregion

    #region Public Member

    #region Page Array

    /// <summary>
    /// 页数数组
    /// </summary>
    public List<float> _pageArr = new List<float>();
    public Scrollbar ScrollBar;

    #endregion

    #region ScrollRect Component

    /// <summary>
    /// ScrollRect
    /// </summary>
    public ScrollRect _scrollRect;

    #endregion

    #endregion

    #region Private Member

    /// <summary>
    /// 是否正在拖拽
    /// </summary>
    private bool _isDrag = false;

    /// <summary>
    /// 手离开屏幕后的索引
    /// </summary>
    private int currentIndex = 0;

    /// <summary>
    /// 鼠标 Begin 记录位置
    /// </summary>
    private float mouseBeginX = 0;

    /// <summary>
    /// 鼠标 End 记录位置
    /// </summary>
    private float mouseEndX = 0;

    #endregion

    /// <summary>
    /// 鼠标停止后 当前页码回调
    /// </summary>
    private Callback<int> touchEndCallback;

    #region Unity Method

    void Start()
    {
        Init();
    }

    #endregion

    #region Public Method

    /// <summary>
    /// 初始化滚动条的个数和位置
    /// </summary>
    public void Init()
    {
        // Needs _pageArr to be filled. Start calls this too, so if SetPageARR has not run yet, it
        // only logs an error and resets the mouse fields.
        if (_pageArr.Count > 0)
        {
            _targetPos = _pageArr[0];
            _scrollRect.horizontalNormalizedPosition = 0;
            currentIndex = 0;
        }
        else
        {
            Debug.LogError("List is not Init...");
        }
        mouseBeginX = 0;
        mouseEndX = 0;
    }

    /// <summary>
    /// 根据传入的页数，生成数组滑动组件
    /// </summary>
    /// <param name="count"></param>
    public void SetPageARR(float count, Callback<int> callback)
    {

        touchEndCallback = callback;
        _pageArr.Clear();
        // Stops are evenly spaced. For example, count 4 gives perPos = 1/3 and stops 0, 0.333,
        // 0.667, 1.
        float perPos = 1 / (count - 1);
        for (int i = 0; i < count; i++)
        {
            _pageArr.Add(perPos * i);
        }
        // The last stop is forced to exactly 1, so float rounding in perPos * i cannot leave the
        // final page short of the right edge.
        _pageArr[_pageArr.Count - 1] = 1;

        _targetPos = _pageArr[0];
        Init();
    }

    /// <summary>
    /// 拖拽结束后运算
    /// </summary>
    void OnEndDrag()
    {
        float tempPos = _scrollRect.horizontalNormalizedPosition;
        float maxPos = 1f;
        int tempCount = 0;
        // Finds the nearest stop. maxPos starts at 1, the widest possible gap, and the strict <
        // keeps the lower index on a tie. Position 0.45 with stops 0, 0.333, 0.667, 1 picks index
        // 1.
        for (int i = 0; i < _pageArr.Count; i++)
        {
            float offectPos = Mathf.Abs(tempPos - _pageArr[i]);
            if (offectPos < maxPos)
            {
                maxPos = offectPos;
                tempCount = i;
            }
        }
        // A short swipe that stays nearest the current page still turns one page. A finger moving
        // left (begin x > end x) goes to the next page, and a finger moving right goes to the
        // previous one, clamped to valid indexes. On page 1 at 0.40, a left swipe targets page 2.
        if (currentIndex == tempCount)
        {
            if (mouseBeginX > mouseEndX)
            {
                tempCount = Mathf.Clamp(tempCount + 1, 0, _pageArr.Count - 1);
            }
            if (mouseBeginX < mouseEndX)
            {
                tempCount = Mathf.Clamp(tempCount - 1, 0, _pageArr.Count - 1);
            }
        }
        currentIndex = tempCount;
        _targetPos = _pageArr[currentIndex];
        // Cleared so a later release without a begin event cannot reuse stale positions.
        mouseEndX = 0;
        mouseBeginX = 0;
        _isDrag = false;
        if (touchEndCallback != null)
        {
            touchEndCallback(currentIndex);
        }

    }
    /// <summary>
    /// 程序外域切换
    /// </summary>
    void OnApplicationFocusHandle()
    {
        float tempPos = _scrollRect.horizontalNormalizedPosition;
        float maxPos = 1f;
        int tempCount = 0;
        for (int i = 0; i < _pageArr.Count; i++)
        {
            float offectPos = Mathf.Abs(tempPos - _pageArr[i]);
            if (offectPos < maxPos)
            {
                maxPos = offectPos;
                tempCount = i;
            }
        }
        currentIndex = tempCount;
        StopIn(currentIndex);
        mouseEndX = 0;
        mouseBeginX = 0;
        _isDrag = false;
        if (touchEndCallback != null)
        {
            touchEndCallback(currentIndex);
        }

    }
    void Update()
    {
        // Snapping pauses while the user drags or holds the primary button, so the easing never
        // fights the finger. Each frame covers 10% of the remaining gap: going from 0 to 1 gives
        // 0.1, then 0.19, then 0.271.
        if (!_isDrag && !Input.GetMouseButton(0))
        {
            float tempPos = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _targetPos, 0.1f);
            _scrollRect.horizontalNormalizedPosition = tempPos;
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // Only a drag in progress is handled, since the end-drag event may not arrive once focus
        // leaves during the drag.
        if (_isDrag)
        {
            OnApplicationFocusHandle();
        }
    }

    /// <summary>
    /// 切换某一页
    /// </summary>
    /// <param name="index"></param>
    public void GoTo(int index)
    {
        _isDrag = false;
        // Animated through Update. index must be within _pageArr, or the List indexer throws.
        _targetPos = _pageArr[index];
        currentIndex = index;
    }


    /// <summary>
    /// 立即切换到某一页
    /// </summary>
    /// <param name="index"></param>
    public void StopIn(int index)
    {
        _isDrag = false;
        // Unlike GoTo, this sets the scroll position immediately, so no easing follows.
        float tempPos = _pageArr[index];
        _targetPos = _pageArr[index];
        _scrollRect.horizontalNormalizedPosition = tempPos;
        currentIndex = index;
    }

    public void OnDrag(PointerEventData eventData)
    {
        _isDrag = true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        _isDrag = true;
        mouseBeginX = Input.mousePosition.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // The release x is recorded before the parameterless overload compares it with
        // mouseBeginX.
        mouseEndX = Input.mousePosition.x;
        OnEndDrag();

    }

    #endregion
}
