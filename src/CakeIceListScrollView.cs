/*
 * Shows a list of goods items, each with its own 3D model, inside the base scroll view, and
 * reports picks and scrolling. SetMesh builds the items from goods data. A click records the last
 * selection and broadcasts the item's goods name. GetItemPos avoids that selection when it picks a
 * position from up to four items starting at the base's _curIndex. Drag and page-button input is
 * ignored while the base _moving flag is set; otherwise it raises the begin callback, and the end
 * callback fires when the base finishes centering.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class CakeIceListScrollView : UIScrollView
{
    [SerializeField]
    private UIGoodsItem _goodsItemTemplate;
    /// <summary>
    /// Filled only by SetMesh, which appends to it; each item's Index is its position in this list.
    /// </summary>
    private List<UIGoodsItem> _itemList;
    [SerializeField]
    private Camera _3dMaskUICam;

    /// <summary>
    /// 拖动事件
    /// </summary>
    private Callback _beginDrag;
    private Callback _moveEndDrag;
    /// <summary>
    /// Index of the last clicked item, or -1 before any click; GetItemPos leaves it out when it
    /// picks.
    /// </summary>
    private int _lastSelect;

    protected override void Awake()
    {
        base.Awake();
        _itemList = new List<UIGoodsItem>();
        _lastSelect = -1;

        //适配3d模型相机的视角平面
        float canvasWidth = UIManager.Instance.RootCanvas.GetComponent<RectTransform>().rect.width;
        // Scales the camera's serialized size by canvas width over 1920, e.g. a 1440-wide canvas
        // gives 0.75 of the size; this multiplies once per Awake.
        _3dMaskUICam.orthographicSize *= canvasWidth / 1920;
    }

    public void SetMesh(List<GoodsData> data)
    {
        //给每个item创建模型，同时挂上相机
        for (int i = 0; i < data.Count; i++)
        {
            GoodsMotion goods = GoodsCache.Instance.GetGoodsRes(data[i].Name);
            goods.BeSingle();
            goods.SetUIShow();
            UIGoodsItem item = Instantiate(_goodsItemTemplate, _content);
            _itemList.Add(item);
            item.OnInit(data[i].Name);
            // The index matches the list position, so CakeIceItemClicked can find the item again
            // from the clicked index.
            item.Index = _itemList.Count - 1;
            item.ClickEvent = new Callback<int>(CakeIceItemClicked);
            item.SetMeshItem(goods.gameObject);
        }
        // Scrolling is enabled only when there are more items than _pageCnt.
        _scrollView.enabled = _itemList.Count > _pageCnt;
        AddChildPosToCache();
    }

    private void CakeIceItemClicked(int index)
    {
        // Out-of-range or destroyed items are ignored and leave _lastSelect unchanged.
        if (_itemList.Count > index && _itemList[index] != null)
        {
            _lastSelect = index;
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.SelectCakeOrIceOnePart, _itemList[index].GoodsName);
        }
    }

    public Vector3 GetItemPos(bool first = false)
	{
        if (first)
        {
            // With first set, the item at _curIndex is returned with no random choice.
            return _itemList[_curIndex].transform.position;
        }
        //格子不满足4个时，记得选末尾
        int maxIndx = _itemList.Count >= _curIndex + 4 ? _curIndex + 4 : _itemList.Count;
        List<int> randIndx = new List<int>();
        for (int i = _curIndex; i < maxIndx; i++)
        {
            if (i != _lastSelect)
            {
                randIndx.Add(i);
            }
        }
        int randIndex = randIndx.Count > 0 ? randIndx[Random.Range(0, randIndx.Count)] : maxIndx - 1;
        return _itemList[randIndex].transform.position;
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Input during movement is dropped before the base runs, so _beginDrag does not fire; the
        // two page buttons below follow the same rule.
        if(_moving)
            return;
        base.OnBeginDrag(eventData);
        if (_beginDrag != null)
        {
            _beginDrag();
        }
    }
    protected override void OnLastBtnClicked()
    {
        if (_moving)
            return;
        base.OnLastBtnClicked();
        if (_beginDrag != null)
        {
            _beginDrag();
        }
    }
    protected override void OnNextBtnClicked()
    {
        if (_moving)
            return;
        base.OnNextBtnClicked();
        if (_beginDrag != null)
        {
            _beginDrag();
        }
    }
    protected override void ToCenterDone()
    {
        base.ToCenterDone();
        if (_moveEndDrag != null)
        {
            _moveEndDrag();
        }
    }

    /// <summary>
    /// Replaces any earlier callback rather than adding to it; RegisterMoveEndCallback works the
    /// same way.
    /// </summary>
    public void RegisterBeginDragCallback(Callback begigDragCb)
    {
        _beginDrag = begigDragCb;
    }

    public void RegisterMoveEndCallback(Callback moveEndCb)
    {
        _moveEndDrag = moveEndCb;
    }
}
