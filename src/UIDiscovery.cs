/*
 * Shows a portrait discovery screen: one randomly chosen ad cell, fixed news and hot slots, and a
 * grid of table cells filled page by page from ProxyNetData. Pull-down and pull-up gestures from
 * UIDiscoveryScrollEvent call ScrollViewRefresh and ScrollViewAddNew. Each of these registers a
 * one-shot Discovery_TablePage listener before asking ProxyNetData to fetch, and that listener
 * either rebuilds everything or appends the page at curIndex. Grid cells are recycled through a
 * pool queue, and the scroll content height is grown by hand to fit them. OnCreate must run before
 * OnVisible, because it builds the pools and finds the ScrollRect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIDiscovery : UIBase
{

    [SerializeField]
    private Button backBtn;

    [SerializeField]
    private UIDiscoveryScrollEvent scrollEvent;
    [SerializeField]
    private UIDiscoveryTableCell adItem;
    [SerializeField]
    private UIDiscoveryTableCell[] newsItems;
    [SerializeField]
    private UIDiscoveryTableCell[] hotItems;
    [SerializeField]
    private GridLayoutGroup gridRoot;
    [SerializeField]
    private UIDiscoveryTableCell tableCellTemplate;

    /// <summary>
    /// Base content height restored on every table rebuild; each appended cell adds ScrollItemY
    /// (280) to it.
    /// </summary>
    private float ScrollRectY = 1420f;
    private float ScrollItemY = 280f;

    private ScrollRect ScrollRect;
    /// <summary>
    /// Cleared once a page request comes back without data, so pull-up stops loading until the next
    /// full refresh.
    /// </summary>
    private bool _addNewAble = true;

    private List<UIDiscoveryTableCell> _tableCells;
    /// <summary>
    /// Hidden cells parked under this transform, reused before any new clone is made.
    /// </summary>
    private Queue<UIDiscoveryTableCell> _loadedCells;

    /// <summary>
    /// Page key in DiscoveryValue last requested or shown; a refresh starts again at page 0.
    /// </summary>
    private int curIndex;
    private ScreenOrientation _curScreenOrientation;
    private Vector2 _curReferenceResolution;

    private CanvasGroup _canvasSelf;
    public override void OnCreate()
    {
        base.OnCreate();
        _canvasSelf = GetComponent<CanvasGroup>();
        // Pull-down maps to a full reload and pull-up to loading the next page.
        scrollEvent.Init(ScrollViewRefresh, ScrollViewAddNew);
        ScrollRect = scrollEvent.GetComponent<ScrollRect>();
        _tableCells = new List<UIDiscoveryTableCell>();
        _loadedCells = new Queue<UIDiscoveryTableCell>();
        backBtn.onClick.AddListener(OnBackBtnClicked);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // Kept invisible until AppearAnimation restores alpha, so layout in the old orientation is
        // not seen.
        _canvasSelf.alpha = 0f;
        Refresh(); 
        AudioManager.Instance.PushMusic();
        GameManager.Instance._isIgnoreRestTime = true;
    }

    public override void OnStop()
    {
        base.OnStop();
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ResumeOutsideAudio);
        AudioManager.Instance.PlayMusic();
        GameManager.Instance._isIgnoreRestTime = false;
    }

    public override void OnBackPressed()
    {
        UIManager.Instance.CloseUI(this);
    }

    private void OnBackBtnClicked()
    {
        UIManager.Instance.CloseUI(EUITYPE.Discovery);
    }
    public override System.Collections.IEnumerator AppearAnimation()
    {
        base.AppearAnimation();
        _canvasSelf.alpha = 0f;
        // Rotates to portrait and waits 0.2 s before showing, giving the layout time to follow the
        // new orientation.
        Screen.orientation = ScreenOrientation.Portrait;
        yield return new WaitForSeconds(0.2f);
        _canvasSelf.alpha = 1f;
    }

    public override void DisappearAnimation(Callback finishAction)
    {
        StartCoroutine(IEDisappearAnimation(finishAction));
    }

    private System.Collections.IEnumerator IEDisappearAnimation(Callback finishAction)
    {
        // Rotates back to landscape, waits 0.2 s, hides, then lets the base class finish closing
        // through finishAction.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        yield return new WaitForSeconds(0.2f);
        _canvasSelf.alpha = 0f;
        base.DisappearAnimation(finishAction);
    }


    #region TableCell Refresh
    private void Refresh()
    {
        // A null ad list closes the screen; an empty one only leaves the ad cell untouched.
        if (ProxyNetData.Instance.DiscoveryAd == null)
        {
            UIManager.Instance.CloseUI(this);
            return;
        }
        _addNewAble = true;
        if (ProxyNetData.Instance.DiscoveryAd.Count > 0)
        {
            // The int overload excludes the upper bound, so with 4 ads randindex is 0 to 3.
            int randindex = UnityEngine.Random.Range(0, ProxyNetData.Instance.DiscoveryAd.Count);
            adItem.Init(ProxyNetData.Instance.DiscoveryAd[randindex], OnCellClick);
        }
        // Fills at most newsItems.Length slots; with 3 slots and 2 entries the third slot keeps
        // what it showed before, as does a slot whose entry is null.
        for (int i = 0; i < newsItems.Length; i++)
        {
            if (ProxyNetData.Instance.DiscoveryNew.Count <= i)
            {
                break;
            }
            DiscoveryInfo info = ProxyNetData.Instance.DiscoveryNew[i];
            if (info != null)
            {
                newsItems[i].Init(info, OnCellClick);
            }
        }

        for (int i = 0; i < hotItems.Length; i++)
        {
            if (ProxyNetData.Instance.DiscoveryHot.Count <= i)
            {
                break;
            }
            DiscoveryInfo info = ProxyNetData.Instance.DiscoveryHot[i];
            if (info != null)
            {
                hotItems[i].Init(info, OnCellClick);
            }
        }
        RefreshTable();
    }

    private void RefreshTable()
    {
        ScrollRect.content.sizeDelta = new Vector3(0, ScrollRectY, 0);
        // There is no increment: each pass removes index 0, so the loop drains the list, hiding
        // and reparenting every cell back into the pool.
        for (int i = 0; i < _tableCells.Count;)
        {
            _tableCells[i].gameObject.SetActive(false);
            _tableCells[i].transform.SetParent(transform);
            _loadedCells.Enqueue(_tableCells[i]);
            _tableCells.RemoveAt(i);
        }
        curIndex = 0;
        _addNewAble = true;
        // Resets the bottom tip from its end-of-list state, matching _addNewAble being true again.
        scrollEvent.AddToTheEnd(false);
        if (ProxyNetData.Instance.DiscoveryValue.Count > 0)
        {
            // Only page 0 is shown here; later pages arrive through ScrollViewAddNew.
            List<DiscoveryInfo> info = ProxyNetData.Instance.DiscoveryValue[curIndex];
            AddTableCells(info);
        }
    }

    private void AddTableCells(List<DiscoveryInfo> info)
    {
        // Tops up the pool first so the Dequeue calls below cannot run out.
        CloneTableCell(info.Count);
        for (int i = 0; i < info.Count; i++)
        {
            UIDiscoveryTableCell cell = _loadedCells.Dequeue();
            cell.Init(info[i], OnCellClick);
            // Named from the grid's child count before reparenting, so names follow position in
            // the grid.
            cell.name = gridRoot.transform.childCount.ToString();
            cell.gameObject.SetActive(true);
            cell.transform.SetParent(gridRoot.transform);
            cell.transform.localRotation = Quaternion.Euler(Vector3.zero);
            _tableCells.Add(cell);
        }
        // Grows from the current content height: after a refresh to 1420, a page of 6 cells gives
        // 1420 + 6 * 280 = 3100.
        float height = ScrollRect.content.rect.height + info.Count * ScrollItemY;
        ScrollRect.content.sizeDelta = new Vector3(0, height, 0);
    }

    private void CloneTableCell(int infoCount)
    {
        // Only the shortfall is cloned: with 2 pooled cells and 5 needed, 3 are instantiated,
        // hidden and queued.
        if (infoCount > _loadedCells.Count)
        {
            int needClone = infoCount - _loadedCells.Count;
            for (int i = 0; i < needClone; i++)
            {
                UIDiscoveryTableCell ce = GameObject.Instantiate(tableCellTemplate, transform);
                ce.gameObject.SetActive(false);
                _loadedCells.Enqueue(ce);
            }
        }
    }

    private void ScrollViewRefresh()
    {
        // Added before InitDiscover so the completion broadcast cannot be missed;
        // OnRequestRefreshData removes it again.
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, OnRequestRefreshData);
        ProxyNetData.Instance.InitDiscover();
    }


    private void ScrollViewAddNew()
    {
        if (_addNewAble)
        {
            BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, OnRequestPageData);
            // Advanced before the fetch; OnRequestPageData reads this key and steps back if it is
            // absent.
            curIndex++;
            ProxyNetData.Instance.InitDiscover();
        }
    }

    private void OnRequestPageData()
    {
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, OnRequestPageData);
        if (ProxyNetData.Instance.DiscoveryValue.ContainsKey(curIndex))
        {
            List<DiscoveryInfo> info = ProxyNetData.Instance.DiscoveryValue[curIndex];
            AddTableCells(info);
        }
        else
        {
            // A missing page rolls the index back, blocks further loads and switches the bottom
            // tip to its end text.
            curIndex--;
            _addNewAble = false;
            scrollEvent.AddToTheEnd(true);
        }

    }

    private void OnRequestRefreshData()
    {
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.Discovery_TablePage, OnRequestRefreshData);
        Refresh();
    }

    private void OnCellClick(string url, string title)
    {
        if (!CmdNetStageWarring.CheckNetStage())
        {
            DeviceEventHandle.Instance.CallFunction("MakeToast", "当前没有网络哦~");
            return;
        }
        GC.Collect();
        // Only URLs containing "http" open a web view; null or other values do nothing after the
        // network check.
        if (url != null && url.Contains("http"))
        {
            DeviceEventHandle.Instance.CallFunction("ShowWebView", url, title);
        }
    }
    #endregion
}
