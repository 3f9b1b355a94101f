/*
 * Runs the cash payment step, where the player drags spawned money notes from UI slots onto a
 * target transform in the scene. Other code drives it through broadcast events that spawn or
 * destroy the notes and toggle a marker effect; these listeners exist only between OnVisible and
 * OnStop. A press on a note's hit image grabs it, OnDrag keeps it under the pointer, and
 * OnPointerUp raycasts at the drop point to either attach the note to the target or send it back.
 * Once every note is attached, PayCashDone is broadcast. SetTargetPoint must be called before
 * notes spawn, since spawning and dropping read the target's position.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityFramework;

public class UISettlement : UIBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [SerializeField]
    private Transform[] _moneyPos;
    [SerializeField]
    private MoneyMotion _moneyTemplate;
    [SerializeField]
    private GameObject _moneyPosEff;
    private List<MoneyMotion> _moneyList;
    private MoneyMotion _curMoney;
    private float _moneyZ;
    private Vector3 _offset;
    private Camera _uiCam;
    private int _moneyCnt;
    private Transform _moneyTargetPoint;

    public void SetTargetPoint(Transform trans)
    {
        _moneyTargetPoint = trans;
    }

    /// <summary>
    /// pos is a screen point converted through the UI camera, so its z sets how far from that
    /// camera the marker ends up.
    /// </summary>
    public void SetMoneyPosEffPosition(Vector3 pos)
    {
        _moneyPosEff.transform.position = _uiCam.ScreenToWorldPoint(pos);
    }

    public override void OnCreate()
    {
        base.OnCreate();
        _uiCam = UIManager.Instance.UICamera();
        _moneyList = new List<MoneyMotion>();
        Renderer renderer = _moneyTemplate.GetComponentInChildren<Renderer>(true);
        // Half the template's rendered height. Drag and drop subtract it so the note hangs that
        // far below the pointer, and the drop raycast adds it back so the hit test runs at the
        // pointer itself.
        _offset = new Vector3(0f, renderer.bounds.extents.y, 0f);
        _moneyPosEff.SetActive(false);
    }

    public override void OnVisible()
    {
        base.OnVisible();
        // OnStop removes these same delegates, so events sent while the panel is hidden reach
        // nothing here.
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UISettlement_SpawnMoney, SpawnMoney);
        BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UISettlement_DestroyMoney, DestroyMoney);
        BroadcastManager.AddListener<bool>((ushort)EBROADCASTEVENT_UI.UISettlement_SetMoneyPosEff, SetMoneyPosEff);
    }

    public override void OnStop()
    {
        base.OnStop();
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UISettlement_SpawnMoney, SpawnMoney);
        BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UISettlement_DestroyMoney, DestroyMoney);
        BroadcastManager.RemoveListener<bool>((ushort)EBROADCASTEVENT_UI.UISettlement_SetMoneyPosEff, SetMoneyPosEff);
    }

    public override void OnBackPressed()
    {
    }

    private void OnCashBtnClicked()
    {
        UIManager.Instance.CloseUI(this);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.SelectCashPayment);
    }

    private void OnMobileBtnClicked()
    {
        UIManager.Instance.CloseUI(this);
        BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.SelectMobilePayment);
    }

    private void SetMoneyPosEff(bool isShow)
    {
        _moneyPosEff.SetActive(isShow);
    }

    private void SpawnMoney()
    {
        // Two notes per payment. posIndex wraps, so with a single slot both notes go to slot 0
        // (i=1 gives posIndex 1, which is not below Length 1, so it resets to 0).
        _moneyCnt = 2;
        int posIndex = 0;
        _moneyList.Clear();
        for (int i = 0; i < _moneyCnt; i++)
        {
            MoneyMotion money = GameObject.Instantiate(_moneyTemplate);
            if (posIndex >= _moneyPos.Length)
            {
                posIndex = 0;
            }
            money.transform.SetParent(_moneyPos[posIndex]);
            money.transform.ResetLocal();
            money.transform.localScale = new Vector3(560f, 560f, 0f);
            money.gameObject.SetActive(true);
            money.SetBreath(true);
            posIndex++;
            _moneyList.Add(money);
        }

        // The guide gesture starts 50 world units above the first note, in UI-camera screen space.
        // It ends at the target as seen by the main camera.
        Vector3 guideOriginalPos = _uiCam.WorldToScreenPoint(_moneyList[0].transform.position + new Vector3(0f, 50f, 0f));
        // The first time, a full drag guide is shown toward a point offset from the target. After
        // the guide is marked done, only an auto-show hint is armed, with 8f passed along.
        if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragMoney))
        {
            Vector3 guideTargetPos = GameManager.Instance.MainCamera.WorldToScreenPoint(_moneyTargetPoint.position + new Vector3(-0.4f, 0f, -1.5f));
            GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_DragMoney, EGUIDETYPE.Drag, -1, guideOriginalPos, guideTargetPos, EGESTURESHOWTYPE.Normal);
        }
        else
        {
            Vector3 guideTargetPos = GameManager.Instance.MainCamera.WorldToScreenPoint(_moneyTargetPoint.position);
            GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragMoney, EGUIDETYPE.Drag, 8f, guideOriginalPos, guideTargetPos);
        }
    }

    private void DestroyMoney()
    {
        for (int i = 0; i < _moneyList.Count; i++)
        {
            GameObject.Destroy(_moneyList[i].gameObject);
        }
        _moneyList.Clear();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only one note can be held at a time; OnPointerUp sets this flag back.
        if (!_handelAble)
        {
            return;
        }

        for(int i = 0; i < _moneyList.Count; i++)
        {
            if (eventData.pointerPressRaycast.gameObject == _moneyList[i].HitImage.gameObject)
            {
                _handelAble = false;
                _curMoney = _moneyList[i];
                _curMoney.SetBreath(false);
                // Stores the note's screen depth so OnDrag and OnPointerUp convert the pointer
                // back at the same distance from the UI camera.
                _moneyZ = UIManager.Instance.UICamera().WorldToScreenPoint(_curMoney.transform.position).z;

                if (GuideManager.Instance.GuideShow)
                {
                    GuideManager.Instance.CloseGuide();
                }
                else
                {
                    GuideManager.Instance.BreakAutoShow();
                }
                break;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Reset on every release, whether or not a note was grabbed.
        _handelAble = true;
        if(_curMoney != null)
        {
            Vector3 pos = _uiCam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, _moneyZ));
            _curMoney.transform.position = pos - _offset;

            Vector2 hitPos = _uiCam.WorldToScreenPoint(_curMoney.transform.position + _offset);
            Vector3 tempVector = Vector3.zero;
            // The drop counts only if the ray hits exactly the target transform; any other hit or
            // no hit sends the note back.
            Transform hitTransform = CommonUtil.RayHitTransform(hitPos, ref tempVector);

            if (hitTransform != null && hitTransform.Equals(_moneyTargetPoint))
            {
                // An accepted note moves to the Default layer and sits at the target's local
                // origin. Pay marks it so the hint search below skips it.
                GameObjectTool.ChangeChildrenLayerTo(_curMoney.gameObject, "Default");
                _curMoney.transform.SetParent(_moneyTargetPoint);
                _curMoney.transform.ResetLocal();
                _curMoney.Pay = true;
                // Decremented only on a successful drop, so two accepted drops take the count from
                // 2 to 0.
                _moneyCnt--;
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragMoney))
                {
                    GuideManager.Instance.CloseGuide();
                    GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_DragMoney, true);
                }
                GameStepBase.PlaySound("sound/effect", "common_click", true);
            }
            else
            {
                // A rejected note returns through ResetPos and resumes breathing. The drag guide
                // resumes only while the guide is still unfinished.
                _curMoney.ResetPos();
                _curMoney.SetBreath(true);
                if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragMoney))
                {
                    GuideManager.Instance.ResumeDragGuide();
                }
            }
            _curMoney = null;

            if(_moneyCnt <= 0)
            {
                Debug.Log("购买成功");
                BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.PayCashDone);
            }
            else
            {
                // Once the guide is done, the hint is re-armed from the first note not yet paid.
                if (GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_DragMoney))
                {
                    Vector3 position = Vector3.zero;
                    for (int i = 0; i < _moneyList.Count; i++)
                    {
                        if (!_moneyList[i].Pay)
                        {
                            position = _moneyList[i].transform.position;
                            break;
                        }
                    }
                    Vector3 guideOriginalPos = _uiCam.WorldToScreenPoint(position + new Vector3(0f, 50f, 0f));
                    Vector3 guideTargetPos = GameManager.Instance.MainCamera.WorldToScreenPoint(_moneyTargetPoint.position);
                    GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_DragMoney, EGUIDETYPE.Drag, 8f, guideOriginalPos, guideTargetPos);
                }
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Does nothing unless OnPointerDown grabbed a note.
        if (_curMoney != null)
        {
            Vector3 pos = _uiCam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, _moneyZ)) - _offset;
            _curMoney.transform.position = pos;
        }
    }
}
