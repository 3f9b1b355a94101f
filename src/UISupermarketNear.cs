/*
 * HUD for the near supermarket view: a return button, up/down guideposts the player taps, and
 * left/right guideposts that show a disabled state. Guidepost broadcasts are subscribed in
 * OnVisible and removed in OnStop, so they only reach the view while it is visible; OnStop also
 * hides the up/down guideposts. The view works with GuideManager's tutorial: it shows tap guides
 * that point at the right and down guideposts, and it closes the matching guide when the player
 * acts or the guidepost goes away. A tap on either up/down guidepost broadcasts CustomerUpOrDown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityFramework;

public class UISupermarketNear : UIBase, IPointerDownHandler
{
    [SerializeField] private Button _returnBtn;


    /// <summary>
    /// OnPointerDown compares the raycast hit object to these fields directly. A tap only counts
    /// when the hit graphic is this exact object, not one of its children.
    /// </summary>
    [SerializeField] private GameObject _upGuidepost;
    [SerializeField] private GameObject _downGuidepost;
    /// <summary>
    /// 左右按钮禁用态显示
    /// </summary>
    [SerializeField] private GameObject _leftGuidepost;
    [SerializeField] private GameObject _rightGuidepost;

    /// <summary>
    /// 系统调用-组件初始化
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();
        _returnBtn.onClick.AddListener(OnReturnBtnClicked);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        BroadcastManager.AddListener<bool>((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, ShowGuidepost);
        BroadcastManager.AddListener<bool>((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, SetLeftGuidepostState);
        BroadcastManager.AddListener<bool>((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, SetRightGuidepostState);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UISupermarketNear_HideGuidepost, HideGuidepost);
    }

    public override void OnStop()
    {
        base.OnStop();
        // Hiding happens before the listeners are removed, which also closes the down-move guide
        // if it is showing.
        HideGuidepost();
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCASTEVENT_UI.UISupermarketNear_ShowGuidepost, ShowGuidepost);
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetLeftGuidepost, SetLeftGuidepostState);
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCASTEVENT_UI.UISupermarketNear_SetRightGuidepost, SetRightGuidepostState);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UISupermarketNear_HideGuidepost, HideGuidepost);
    }

    public override void OnBackPressed() { }

    private void OnReturnBtnClicked()
    {
        if (_handelAble)
        {
            // The quit broadcast is sent first, then any tutorial guide, effect or auto-show still
            // running is torn down.
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.OnBtnQuitShoppingClick);
            if (GuideManager.Instance.GuideShow)
            {
                GuideManager.Instance.CloseGuide();
            }
            if (GuideManager.Instance.EffectShow)
            {
                GuideManager.Instance.CloseEffect();
            }
            if (GuideManager.Instance.AutoShow)
            {
                GuideManager.Instance.BreakAutoShow(false);
            }
        }
    }


    public void SetLeftGuidepostState(bool isOn)
    {
        _leftGuidepost.gameObject.SetActive(isOn);
    }

    public void SetRightGuidepostState(bool isOn)
    {
        _rightGuidepost.gameObject.SetActive(isOn);
        // Hiding the right guidepost closes the tutorial guide only when the right-move guide is
        // the current one.
        if (!isOn && GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_CustomerRightMove)
        {
            GuideManager.Instance.CloseGuide();
        }
    }

    public void ShowGuidepost(bool isUp)
    {
        // This method only shows the chosen guidepost and never hides the other, so both can be
        // visible at once. HideGuidepost clears both.
        if (isUp)
        {
            _upGuidepost.SetActive(true);
        }
        else
        {
            _downGuidepost.SetActive(true);
        }
    }

    private void HideGuidepost()
    {
        _upGuidepost.SetActive(false);
        _downGuidepost.SetActive(false);
        // Only the down-move guide is closed here, including when an up guidepost is being hidden.
        if (GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_CustomerDownMove)
        {
            GuideManager.Instance.CloseGuide();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GameObject curRaycast = eventData.pointerCurrentRaycast.gameObject;
        if (curRaycast.Equals(_upGuidepost) || curRaycast.Equals(_downGuidepost))
        {
            // The down-move tutorial step is marked done on the first tap while it is showing and
            // not yet recorded. A tap on either guidepost completes it; later taps only hide and
            // broadcast.
            if (GuideManager.Instance.GuideShow
                && !GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_CustomerDownMove)
                && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_CustomerDownMove)
            {
                GuideManager.Instance.CloseGuide();
                GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_CustomerDownMove,true);
            }
            HideGuidepost();
            BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.CustomerUpOrDown);
        }
    }

    public void ShowRightBtnGuide()
    {
        if (!_rightGuidepost.activeInHierarchy)
        {
            return;
        }
        Vector3 rightBtnScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(_rightGuidepost.transform.position);
        // The right guidepost's screen position comes from the UI camera, and the gesture is drawn
        // pointing from the left.
        GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_CustomerRightMove, EGUIDETYPE.Click, -1, rightBtnScreenPos, Vector3.zero, EGESTURESHOWTYPE.Left);
    }

    public void ShowDownBtnGuide()
    {
        if (!_downGuidepost.activeInHierarchy)
        {
            return;
        }
        Vector3 downBtnScreenPos =
            UIManager.Instance.UICamera()
                .WorldToScreenPoint(_downGuidepost.transform.position + new Vector3(0f, 50f, 0f));
        GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_CustomerDownMove, EGUIDETYPE.Click, -1,
            downBtnScreenPos, Vector3.zero, EGESTURESHOWTYPE.Up);
    }

    public bool HitRightBtn(Vector2 screenPos)
    {
        // Hit test by screen distance, not by the button's shape. Example: with the guidepost at
        // (900,300), a tap at (930,340) is exactly 50 away and counts. The guidepost's active
        // state is not checked.
        Vector2 rightBtnScreenPos = UIManager.Instance.UICamera().WorldToScreenPoint(_rightGuidepost.transform.position);
        return Vector2.Distance(rightBtnScreenPos, screenPos) <= 50f;
    }

    public void SetReturnBtnState(bool isOn)
    {
        _returnBtn.gameObject.SetActive(isOn);
    }
}
