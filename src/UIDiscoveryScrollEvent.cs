/*
 * Turns vertical over-scroll of a ScrollRect into two callbacks: pulling past the top arms a
 * refresh, pulling past the bottom arms a load-more, and the armed action fires only when the drag
 * ends. The owner supplies both callbacks through Init and reports through AddToTheEnd when no
 * more data exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDiscoveryScrollEvent : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public enum DragEventType
    {
        NULL = 0,
        REFEVENT = 1,
        ADDEVENT = 2,
    }
    [SerializeField]
    private Text topTip;
    [SerializeField]
    private Text bottomTip;

    private ScrollRect scrollRect;

    private Callback _refreshEvent;
    private Callback _addNewEvent;
    private bool _addToTheEnd;
    private DragEventType _eventType = DragEventType.NULL;

    void Awake()
    {
        // Without a ScrollRect on the same object the component destroys itself, so the drag
        // handlers never run without one.
        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            Destroy(this);
        }
    }


    public void Init(Callback refEvent, Callback addEvent)
    {
        _refreshEvent = refEvent;
        _addNewEvent = addEvent;
    }
    public void AddToTheEnd(bool value)
    {
        _addToTheEnd = value;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (scrollRect.verticalNormalizedPosition > 0f)
        {
            // Above 1.1 the content is pulled more than 10% of the scroll range past the top; only
            // then does releasing trigger a refresh.
            if (scrollRect.verticalNormalizedPosition > 1.1)
            {
                topTip.text = "释放刷新";
                if (_refreshEvent != null)
                {
                    _eventType = DragEventType.REFEVENT;
                }
            }
            else
            {
                topTip.text = "下拉刷新";
                _eventType = DragEventType.NULL;
            }
        }
        else
        {
            // Once the owner reports the end, the bottom tip shows its end text and no load can be
            // armed.
            if (_addToTheEnd)
            {
                bottomTip.text = "我是有底线的";
            }
            else
            {
                if (scrollRect.verticalNormalizedPosition < -0.1)
                {
                    bottomTip.text = "释放加载更多";
                    if (_addNewEvent != null)
                    {
                        _eventType = DragEventType.ADDEVENT;
                    }
                }
                else
                {
                    bottomTip.text = "加载更多";
                    _eventType = DragEventType.NULL;
                }
            }
        }

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_eventType == DragEventType.REFEVENT)
        {
            if (_refreshEvent != null)
            {
               _refreshEvent();
            }
        }
        else if (_eventType == DragEventType.ADDEVENT)
        {
            if (_addNewEvent != null)
            {
                _addNewEvent();
            }
        }
        // Reset after every drag so the next drag has to arm an action again.
        _eventType = DragEventType.NULL;
    }
}
