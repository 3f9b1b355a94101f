/*
 * The shopping list shown while a customer shops: the customer's score and one item per line of
 * the list; the parts of a cake or an ice make one item under their combined name, as its buy
 * step names it. Tapping an item sends the customer to that item's shelf (2013). It hears 1006
 * (clear the list), 1007 (show only the lines of the shelf being shopped, None for all) and 1008
 * (an item is bought in full). Bought goods fly into their item.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIShoppingList : UIBase
{
    /// <summary>
    /// Seconds that bought goods take to reach their item. ObjFlyToShoppingList returns this value
    /// so callers can wait for the flight to end.
    /// </summary>
    private const float FlyTime = 0.5f;

    [SerializeField] private UICustomerScoreSlider _customerSlider;
    [SerializeField] private UISingleGoodsItem _itemPfb;
    [SerializeField] private Transform _itemRoot;

    /// <summary>
    /// Every shown line, in list order. A cake or ice item adds each of its parts here as a
    /// separate line.
    /// </summary>
    private readonly List<ShoppingListData> _lists = new List<ShoppingListData>();
    /// <summary>
    /// Keyed both by goods name and by combined name, so the parts of a combined item and its
    /// combined name all point at the same item.
    /// </summary>
    private readonly Dictionary<string, UISingleGoodsItem> _items = new Dictionary<string, UISingleGoodsItem>();
    /// <summary>
    /// Maps each combined name to its part names in list order. ShowItem rebuilds a combined item
    /// from this.
    /// </summary>
    private readonly Dictionary<string, List<string>> _combineParts = new Dictionary<string, List<string>>();
    /// <summary>
    /// Set by GetShoppingListTargetTrans and read by ObjFlyToShoppingList, so the target must be
    /// requested before the flight starts.
    /// </summary>
    private Transform _flyTarget;

    public override void OnCreate()
    {
        base.OnCreate();
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UIShoppingList_Reset, ResetList);
        BroadcastManager.AddListener<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, Filter);
        BroadcastManager.AddListener<string>((ushort)EBROADCASTEVENT_UI.UIShoppingList_GoodsBuyEnough, GoodsBuyEnough);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Each listener is removed with the same method it was added with in OnCreate, which
        // BroadcastManager matches by delegate equality.
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UIShoppingList_Reset, ResetList);
        BroadcastManager.RemoveListener<ESHELVESTYPE>((ushort)EBROADCASTEVENT_UI.UIShoppingList_Filter, Filter);
        BroadcastManager.RemoveListener<string>((ushort)EBROADCASTEVENT_UI.UIShoppingList_GoodsBuyEnough, GoodsBuyEnough);
    }

    /// <summary>
    /// The back button does nothing while the list is shown.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    public void SetCustomerInfo(Customer customer)
    {
        _customerSlider.Init(customer);
    }

    public void SetMesh(ShoppingListData[] lists)
    {
        // Items from an earlier list are destroyed first, so calling this again replaces the whole
        // list.
        ResetList();
        for (int i = 0; i < lists.Length; i++)
        {
            ShoppingListData data = lists[i];
            UISingleGoodsItem item = Instantiate(_itemPfb, _itemRoot);
            string itemName = data.GoodsName;
            if (data.ShelvesType == ESHELVESTYPE.Cake || data.ShelvesType == ESHELVESTYPE.Ice)
            {
                List<string> parts = new List<string>();
                // Takes the whole run of consecutive lines of this shelf type. For Cake a, Cake b,
                // Milk c it leaves i at 2 after adding a and b; the i-- below sets it to 1, so the
                // outer i++ lands on Milk c.
                for (; i < lists.Length && lists[i].ShelvesType == data.ShelvesType; i++)
                {
                    parts.Add(lists[i].GoodsName);
                    _lists.Add(lists[i]);
                    _items[lists[i].GoodsName] = item;
                }
                i--;
                // Joins the part names with nothing between them, so a and b give ab.
                itemName = string.Concat(parts);
                _combineParts[itemName] = parts;
            }
            else
            {
                _lists.Add(data);
            }
            // The done state and the tap target both come from the run's first line, data.
            ShowItem(item, itemName, data.Done);
            item.GetComponent<Button>().onClick.AddListener(() => OnItemClick(data));
            _items[itemName] = item;
        }
    }

    private void ShowItem(UISingleGoodsItem item, string itemName, bool isDone)
    {
        if (!_combineParts.TryGetValue(itemName, out List<string> parts))
        {
            item.Init(GoodsCache.Instance.GetGoodsRes(itemName), isDone);
            return;
        }
        // A new parent object, named after the combined item, holds one resource per part.
        Transform combine = new GameObject(itemName).transform;
        for (int i = 0; i < parts.Count; i++)
        {
            GoodsCache.Instance.GetGoodsRes(parts[i]).transform.SetParent(combine, false);
        }
        item.Init(combine, isDone, itemName);
    }

    public Transform GetShoppingListTargetTrans(string goodsName)
    {
        _items.TryGetValue(goodsName, out UISingleGoodsItem item);
        // An unknown name clears _flyTarget, so the next flight returns 0 and moves nothing.
        _flyTarget = item == null ? null : item.transform;
        return _flyTarget;
    }

    /// <summary>
    /// Flies the object into the item last asked for and hides it there; returns the flight time.
    /// </summary>
    public float ObjFlyToShoppingList(GameObject obj)
    {
        if (_flyTarget == null)
        {
            return 0f;
        }
        obj.transform.DOMove(_flyTarget.position, FlyTime).SetEase(Ease.Linear).OnComplete(() => obj.SetActive(false));
        return FlyTime;
    }

    public void ShowClickShoppingListGuide()
    {
        // Finds the first line not yet done. A cake or ice part is stored in _items under its own
        // name, so the lookup below also works for combined items.
        ShoppingListData data = _lists.Find(d => !d.Done);
        if (data != null && !GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickShoppingList))
        {
            Vector3 pos = UIManager.Instance.UICamera().WorldToScreenPoint(_items[data.GoodsName].transform.position);
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickShoppingList, EGUIDETYPE.Click, -1, pos);
        }
    }

    private void OnItemClick(ShoppingListData data)
    {
        if (data.Done)
        {
            return;
        }
        // The first tap while the click guide is still unseen closes the guide and records it, so
        // it is not shown again.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickShoppingList))
        {
            GuideManager.Instance.CloseGuide();
            GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickShoppingList, true);
        }
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.CustomerGotoShelves, data.ShelvesType);
    }

    private void ResetList()
    {
        foreach (UISingleGoodsItem item in _items.Values)
        {
            Destroy(item.gameObject);
        }
        _items.Clear();
        _combineParts.Clear();
        _lists.Clear();
    }

    private void Filter(ESHELVESTYPE type)
    {
        for (int i = 0; i < _lists.Count; i++)
        {
            // Shoeshats lines show under the Clothes filter, and None shows every line.
            ESHELVESTYPE itemType = _lists[i].ShelvesType == ESHELVESTYPE.Shoeshats ? ESHELVESTYPE.Clothes : _lists[i].ShelvesType;
            _items[_lists[i].GoodsName].gameObject.SetActive(type == ESHELVESTYPE.None || itemType == type);
        }
    }

    private void GoodsBuyEnough(string goodsName)
    {
        // A combined name redraws the item from all its parts. A part's own name redraws it from
        // that part alone, because ShowItem finds no parts under it.
        if (_items.TryGetValue(goodsName, out UISingleGoodsItem item))
        {
            ShowItem(item, goodsName, true);
        }
    }
}
