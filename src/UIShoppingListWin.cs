/*
 * The window that offers a customer's shopping list before shopping starts: the customer's score,
 * an item per line of the list, and the OK and cancel buttons whose callbacks the caller gives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIShoppingListWin : UIBase
{
    [SerializeField] private UICustomerScoreSlider _customerSlider;
    [SerializeField] private UISingleGoodsItem _itemPfb;
    [SerializeField] private Transform _itemRoot;
    [SerializeField] private Button _okBtn;
    [SerializeField] private Button _cancelBtn;

    private Callback _onOk;
    private Callback _onCancel;

    public override void OnCreate()
    {
        base.OnCreate();
        _okBtn.onClick.AddListener(OnOkClick);
        _cancelBtn.onClick.AddListener(OnCancelClick);
    }

    public override void OnBackPressed()
    {
        OnCancelClick();
    }

    /// <summary>
    /// showDone marks each item with its done flag as the line stands.
    /// </summary>
    public void Init(bool showDone, Customer customer, Callback onOk, Callback onCancel)
    {
        _onOk = onOk;
        _onCancel = onCancel;
        _customerSlider.Init(customer);
        ShoppingListData[] lists = customer.GetShoppingList();
        for (int i = 0; i < lists.Length; i++)
        {
            UISingleGoodsItem item = Instantiate(_itemPfb, _itemRoot);
            item.Init(GoodsCache.Instance.GetGoodsRes(lists[i].GoodsName), showDone && lists[i].Done);
        }
    }

    public void ShowClickOkGuide()
    {
        Vector3 pos = UIManager.Instance.UICamera().WorldToScreenPoint(_okBtn.transform.position);
        GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickCustomer, EGUIDETYPE.Click, -1, pos);
    }

    private void OnOkClick()
    {
        if (_handelAble && _onOk != null)
        {
            _onOk();
        }
    }

    private void OnCancelClick()
    {
        if (_handelAble && _onCancel != null)
        {
            _onCancel();
        }
    }
}
