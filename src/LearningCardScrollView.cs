/*
 * Builds a wrap-around card carousel. SetItemData makes one page per three card records and groups
 * their prefab names by bundle. LoadCardMesh loads each bundle and then spawns every page's 3D
 * meshes. Drags or the arrow buttons snap the content to a neighbouring slot, and after each snap
 * ResortPage moves an end page to the other end and re-centres on slot 1, so with more than two
 * pages the paging never runs out. _curPageIndex is the 1-based page number shown in the text and
 * the slider.
 */
using DG.Tweening;
using System; 
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI;
using UnityEngine.Rendering; 
using UnityEngine.EventSystems; 
using UnityFramework;

/// <summary>
/// 学习卡片的scrollview，只实现了页数有限制的循环
/// </summary>
public class LearningCardScrollView : UIScrollView
{
    [SerializeField]
    private UILearningCardPage _template;
    [SerializeField] 
    private Slider _pageSlider;
    [SerializeField] 
    private Text _pageText;

    private List<UILearningCardPage> _pageList;
   
    /// <summary>
    /// Maps a bundle name to the prefab names its cards need; both loading and disposal read it.
    /// </summary>
    private Dictionary<string, List<string>> _loadGoodsDic;
    /// <summary>
    /// Bundle loads still pending; LoadingCardMesh waits until this is back to zero.
    /// </summary>
    private int _loadCnt;
 
    private RectTransform _rectTrans;
    private ELEARNINGCARDDRAGMODE _dragMode;
    /// <summary>
    /// 1 ~ childCunt
    /// </summary>
    private int _curPageIndex;
    /// <summary>
    /// 播放的卡片
    /// </summary>
    private UILearningCardItem _curPlayItem;

    [SerializeField]
    private Camera _3dMaskUICam;

    protected override void Awake()
    {
        base.Awake();
        _pageList = new List<UILearningCardPage>();
        _loadGoodsDic = new Dictionary<string, List<string>>();
        _loadCnt = 0;
        _curPageIndex = 0;
        _rectTrans = GetComponent<RectTransform>();
        // Starting as LeftMove makes the first ResortPage, run right after SetItemData, move the
        // last page in front of page 1, so page 1 opens at slot 1 with the last page to its left.
        _dragMode = ELEARNINGCARDDRAGMODE.LeftMove;

        // Scales the 3D mask camera by root canvas width over 1920: a canvas 2400 wide multiplies
        // the orthographic size by 1.25.
        float maxHeight = UIManager.Instance.RootCanvas.GetComponent<RectTransform>().rect.width;
        float ws = maxHeight / 1920f;
        _3dMaskUICam.orthographicSize *= ws;
     
    }

    /// <summary>
    /// Each pass of the for loop fills one page with three records, using its two inner ++i steps
    /// plus the loop's own. With 7 records the pages get [0,1,2], [3,4,5] and [6], because the
    /// breaks end the loop when the list runs out mid-page. A card's list index becomes its item
    /// Index, which LearningCardClicked searches for.
    /// </summary>
    public void SetItemData()
    {
        for (int i = 0; i < XmlManager.Instance.CardData.CardDataList.Count; ++i)
        {
            UILearningCardPage page = Instantiate<UILearningCardPage>(_template, _content); ;
            // The page must be active before AddNewItem, which treats an inactive slot as free; on
            // an inactive page every card would land in the first slot.
            page.gameObject.SetActive(true);
            page.PageIndex = i + 1;
            _pageList.Add(page);
            AddNewLoadData(XmlManager.Instance.CardData.CardDataList[i]);
            page.AddNewItem(XmlManager.Instance.CardData.CardDataList[i], i, LearningCardClicked);
            if (++i >= XmlManager.Instance.CardData.CardDataList.Count)
            {
                break;
            }
            AddNewLoadData(XmlManager.Instance.CardData.CardDataList[i]);
            page.AddNewItem(XmlManager.Instance.CardData.CardDataList[i], i, LearningCardClicked);
            if (++i >= XmlManager.Instance.CardData.CardDataList.Count)
            {
                break;
            }
            AddNewLoadData(XmlManager.Instance.CardData.CardDataList[i]);
            page.AddNewItem(XmlManager.Instance.CardData.CardDataList[i], i, LearningCardClicked);
        }
        _pageSlider.minValue = 1;
        _pageSlider.maxValue = _pageList.Count;
        _curPageIndex = 1;
        _pageText.text = _curPageIndex + "/" + _pageList.Count;
    }

    /// <summary>
    /// 记录卡片需要加载的商品
    /// </summary>
    private void AddNewLoadData(CardData data)
    {
        // Null records are skipped. A PrefabName of "a,b" under bundle "x" appends both names to
        // x's list, even if they are already there.
        if (data != null)
        {
            string[] na = data.PrefabName.Split(',');
            if (_loadGoodsDic.ContainsKey(data.BundleName) == false) 
            {
                List<string> list = new List<string>(); 
                _loadGoodsDic.Add(data.BundleName, list); 
            } 
            for (int k = 0; k < na.Length; ++k)
            { 
                _loadGoodsDic[data.BundleName].Add(na[k]); 
            }
        }
    }

    /// <summary>
    /// After a forward snap (RightMove) the content stands at slot 2, so the first child moves to
    /// the end and the page on show drops back to slot 1. After a backward snap the last child
    /// moves to the front. Positions are then recached and the content jumps to slot 1 with
    /// _curIndex 1. Because the children shift by one cell as the content does, the page on show
    /// stays still. With two pages or fewer nothing rotates.
    /// </summary>
    public void ResortPage()
    {
        if (_pageList.Count <= 2)
        {
            return;
        }
        if(_dragMode == ELEARNINGCARDDRAGMODE.RightMove)
        {
            _content.transform.GetChild(0).SetAsLastSibling();
        }
        else if(_dragMode == ELEARNINGCARDDRAGMODE.LeftMove)
        {
            _content.transform.GetChild(_content.transform.childCount - 1).SetAsFirstSibling();
        }
        AddChildPosToCache();
        Vector3 pos = _content.localPosition;
        pos.x = _childrenPosList[1];
        _content.localPosition = pos;
        _curIndex = 1;
    }
    
    public void LoadCardMesh()
    {
        StartCoroutine(LoadingCardMesh());
    }

    public void DestroyCardMeshCache()
    {
        List<string> bundleNameList = new List<string>(_loadGoodsDic.Keys);
        for (int i = 0; i < bundleNameList.Count; ++i)
        {
            GoodsCache.Instance.DisposeResources(_loadGoodsDic[bundleNameList[i]]);
        }
    }

    /// <summary>
    /// 加载商品
    /// </summary>
    private IEnumerator LoadingCardMesh()
    {
        // Issues one load per bundle at "goods/" plus its name, asking for all its prefab names at
        // once. It then polls each fixed step until every callback has decremented _loadCnt. The
        // counter rises before Load, so a callback that fires immediately still balances. With no
        // bundles the meshes spawn at once.
        List<string> bundleNameList = new List<string>(_loadGoodsDic.Keys);
        for (int i = 0; i < bundleNameList.Count; ++i)
        {
            List<string> list = _loadGoodsDic[bundleNameList[i]];
            string[] goodsName = new string[list.Count];
            for (int n = 0; n < goodsName.Length; ++n)
            {
                goodsName[n] = list[n];
            }
            AssetItem goodsResItem = new AssetItem("goods/" + bundleNameList[i], goodsName)
            .SetHotUpdate(true)
            .SetFinishCallBack(LoadGoodsDone, null, null);
            ++_loadCnt;
            ResourcesManager.Instance.Load(goodsResItem);
        }
        WaitForFixedUpdate waitTimer = new WaitForFixedUpdate();
        while (_loadCnt > 0)
        {
            yield return waitTimer;
        }
        SpwanCardMesh();
    }

    /// <summary>
    /// On success, each requested asset is cached as a GameObject and the asset item is unloaded.
    /// Every outcome decrements _loadCnt, so a failed bundle cannot stall LoadingCardMesh.
    /// </summary>
    private void LoadGoodsDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.Loaded)
        {
            for (int i = 0; i < loadItem.AssetNameList.Count; ++i)
            {
                GoodsCache.Instance.AddNewGoodsRes(loadItem.AssetNameList[i], loadItem.AssetObjectDic[loadItem.AssetNameList[i]] as GameObject);
            }
            ResourcesManager.Instance.UnLoad(loadItem);
            --_loadCnt;
            Debug.Log("加载商品到缓存 成功");
        }
        else
        {
            Debug.Log("加载商品失败");
            --_loadCnt;
        }
    }

    private void SpwanCardMesh()
    {
        for (int i = 0; i < _pageList.Count; ++i)
        {
            _pageList[i].SpwanCardMesh();
        }
    }

    /// <summary>
    /// Slot 0 is at minus half the view width, and each further slot is one cell plus spacing
    /// further left. With width 1000, cell 800 and spacing 200 this gives -500, -1500, -2500 and so
    /// on, for childCount - _pageCnt + 1 entries.
    /// </summary>
    protected override void AddChildPosToCache()
    {
        _childrenPosList.Clear();
        float minx = -_rectTrans.rect.width * 0.5f;
        _childrenPosList.Add(minx);
        for (int i = 0; i < _content.childCount - _pageCnt; ++i)
        {
            minx -= (_grid.cellSize.x + _grid.spacing.x);
            _childrenPosList.Add(minx);
        }
    }

    //拖拽结束的回调
    public override void OnEndDrag(PointerEventData eventData)
    {
        // A drag that ends mid-snap is ignored; otherwise Update animates to the slot
        // FindClosestPos picks.
        if (_moving)
        {
            return;
        }
        _toCenter = true;
        _press = false;

        _targetPos = FindClosestPos(_content.localPosition.x);
        
    }

    /// <summary> 找到当前应该到哪一个Pos位置，并且pageIndex +（-）1，并且判断当前处于哪一页 </summary> 
    protected override float FindClosestPos(float currentPos)
    {
        // The snap threshold is 6% of the view width. With width 1000 and the slot at -1500, a
        // content x of -1580 gives offsetX 80, which is at least 60, so the snap goes to the next
        // slot and the page number goes up, wrapping from the last page to 1. An x of -1440 gives
        // -60 and goes back instead. Smaller moves snap back with Unchange. If a slot index is
        // outside the cache, the content stays where it is.
        if (_childrenPosList.Count <= _curIndex || _curIndex < 0)
        {
            return _content.transform.localPosition.x;
        }
        float offsetX = _childrenPosList[_curIndex] - currentPos;
        if (offsetX >= _rectTrans.rect.width * 0.06f) //向左拖
        {
            if (_childrenPosList.Count <= _curIndex + 1 || _curIndex + 1 < 0)
            {
                return _content.transform.localPosition.x;
            }
            _dragMode = ELEARNINGCARDDRAGMODE.RightMove;
            ++_curPageIndex;
            if (_curPageIndex > _pageList.Count)
            {
                _curPageIndex = 1;
            }
            _pageText.text = _curPageIndex + "/" + _pageList.Count;
            _pageSlider.value = _curPageIndex;
            return _childrenPosList[++_curIndex];
        }
        else if (offsetX <= -_rectTrans.rect.width * 0.06f) //向右拖
        {
            if (_childrenPosList.Count <= _curIndex - 1 || _curIndex - 1 < 0)
            {
                return _content.transform.localPosition.x;
            }
            _dragMode = ELEARNINGCARDDRAGMODE.LeftMove;
            --_curPageIndex;
            if (_curPageIndex < 1)
            {
                _curPageIndex = _pageList.Count;
            }
            _pageText.text = _curPageIndex + "/" + _pageList.Count;
            _pageSlider.value = _curPageIndex;
            return _childrenPosList[--_curIndex];
        }
        _dragMode = ELEARNINGCARDDRAGMODE.Unchange;
        return _childrenPosList[_curIndex];
    }
    
    protected override void Update()
    {
        // Each frame closes the fraction _centerSpeed × deltaTime of the remaining gap. Within 5%
        // of the view width it jumps to the target, ends the move and rotates pages unless the
        // snap kept the same slot.
        if (_toCenter)
        {
            _moving = true;
            Vector3 pos = _content.localPosition;
            pos.x = Mathf.Lerp(_content.localPosition.x, _targetPos, _centerSpeed * Time.deltaTime);

            _content.localPosition = pos;
            if (Mathf.Abs(_content.localPosition.x - _targetPos) < 0.05f * _rectTrans.rect.width)
            {
                _moving = false;
                pos.x = _targetPos;
                _content.localPosition = pos;
                _toCenter = false;
                if (_dragMode != ELEARNINGCARDDRAGMODE.Unchange)
                {
                    ResortPage();
                }
            }
        }
    }

    protected override void OnLastBtnClicked()
    {
        // The back arrow does what a backward drag does: it wraps the page number from 1 to the
        // last page. It is refused while moving or at slot 0.
        if (_moving)
        {
            return;
        }
        if (_curIndex <= 0)
        {
            return;
        }
        --_curIndex;
        _targetPos = _childrenPosList[_curIndex];
        --_curPageIndex;
        if (_curPageIndex < 1)
        {
            _curPageIndex = _pageList.Count;
        }
        _pageText.text = _curPageIndex + "/" + _pageList.Count;
        _pageSlider.value = _curPageIndex;
        _dragMode = ELEARNINGCARDDRAGMODE.LeftMove;
        _toCenter = true;
    }

    protected override void OnNextBtnClicked()
    {
        if (_moving)
        {
            return;
        }
        if (_curIndex >= _childrenPosList.Count - 1)
        {
            return;
        }
        ++_curIndex;
        _targetPos = _childrenPosList[_curIndex];
        ++_curPageIndex;
        if (_curPageIndex > _pageList.Count)
        {
            _curPageIndex = 1;
        }
        _pageText.text = _curPageIndex + "/" + _pageList.Count;
        _pageSlider.value = _curPageIndex;
        _dragMode = ELEARNINGCARDDRAGMODE.RightMove;
        _toCenter = true;
    }

    private void LearningCardClicked(int index)
    {
        // Tapping the card that is already playing does nothing. Tapping another card stops the
        // playing one, finds the new card by its list index on the first page holding it, plays it
        // and reports a card_select event with its Chinese name.
        if (_curPlayItem != null)
        {
            if (_curPlayItem.Index == index)
            {
                return;
            }
            _curPlayItem.StopAudio();
        }
        for (int i = 0; i < _pageList.Count; ++i)
        {
            _curPlayItem = _pageList[i].GetItem(index);
            if (_curPlayItem != null)
            {
                break;
            }
        }
        if (_curPlayItem != null)
        {
            _curPlayItem.PlayAudio(AudioPlayDone);
            UmengHandle.Instance.Event(UmengEvent.card_select, _curPlayItem.ChineseName);
        }
    }
    
    private void AudioPlayDone()
    {
        // Cleared when the English clip ends, so the same card can be played again.
        _curPlayItem = null;
    }

    protected override void OnApplicationFocus(bool focus)
    {
        // Losing focus mid-drag snaps as if the drag had ended, so the content is not left between
        // slots.
        if (!focus)
        {
            if (_press)
            {
                _toCenter = true;
                _targetPos = FindClosestPos(_content.localPosition.x);
            }
        }
    }
}
