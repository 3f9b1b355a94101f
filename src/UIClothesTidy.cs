/*
 * Runs the dressing screen. SetMesh sorts clothes by name into head, upper, lower and foot lists,
 * and gives each list to every ClothesListScrollView with that BodyPartType. Body part toggles
 * show the matching list's parent and record it as the current view. Pressing the left or right
 * button starts a loop that broadcasts a model rotation every fixed update until the pointer is
 * released. The finish button closes guides, stops coroutines, disables toggles and items, and
 * broadcasts quitting. The Show methods point tutorial guides at the second toggle, the current
 * list or the finish button.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityFramework;

public class UIClothesTidy : UIBase, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
{
	[SerializeField]
	private Button _finishBtn;

	[SerializeField]
	private RectTransform _leftBtn;

	[SerializeField]
	private RectTransform _rightBtn;

	[SerializeField]
	private Toggle[] _bodyPartTges;

	[SerializeField]
	private ClothesListScrollView[] _bodyPartList;

	private int _curViewIndex;

	private bool _press;

	public void SetLeftRightBtnPos(Vector3 pos)
	{
		Vector3 screenPos = GameManager.Instance.MainCamera.WorldToScreenPoint(pos);
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), screenPos, UIManager.Instance.UICamera(), out localPoint);
		// The buttons sit 345 left and 375 right of the model's point in this panel's local space,
		// both raised 200: a model at (0,0) puts them at (-345,200) and (375,200).
		_leftBtn.localPosition = new Vector2(localPoint.x - 345f, localPoint.y + 200f);
		_rightBtn.localPosition = new Vector2(localPoint.x + 375f, localPoint.y + 200f);
	}

	public override void OnCreate()
	{
		base.OnCreate();
		_finishBtn.onClick.AddListener(OnFinishBtnClicked);
		for (int i = 0; i < _bodyPartTges.Length; i++)
		{
			// Each listener gets its own copy of the index; capturing i directly would hand every
			// listener the final loop value.
			int iTmp = i;
			_bodyPartTges[i].onValueChanged.AddListener(delegate(bool isOn)
			{
				OnBodyPartTgeValueChanged(isOn, iTmp);
			});
		}
	}

	public override void OnVisible()
	{
		base.OnVisible();
		_press = false;
		// Every showing resets to the first list, with all others hidden.
		_bodyPartList[0].transform.parent.gameObject.SetActive(true);
		_curViewIndex = 0;
		for (int i = 1; i < _bodyPartList.Length; i++)
		{
			_bodyPartList[i].transform.parent.gameObject.SetActive(false);
		}
		FinishBtnDoBreath();
	}

	public override void OnBackPressed()
	{
	}

	private void FinishBtnDoBreath()
	{
		_finishBtn.transform.DOKill();
		_finishBtn.transform.DOBlendableScaleBy(new Vector3(0.15f, 0.15f, 0f), 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
	}

	private void OnFinishBtnClicked()
	{
		if (GuideManager.Instance.GuideShow)
		{
			GuideManager.Instance.CloseGuide();
		}
		if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothFinishBtn))
		{
			GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickClothFinishBtn, true);
		}
		if (GuideManager.Instance.AutoShow)
		{
			GuideManager.Instance.BreakAutoShow(false);
		}
		// This ends any rotation loop and any pending delayed guide.
		StopAllCoroutines();
		_finishBtn.interactable = false;
		for (int i = 0; i < _bodyPartTges.Length; i++)
		{
			_bodyPartTges[i].interactable = false;
		}
		for (int j = 0; j < _bodyPartList.Length; j++)
		{
			_bodyPartList[j].SetButtonUnClick();
		}
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.QuitClothesTidy);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.pointerPressRaycast.gameObject.Equals(_rightBtn.gameObject))
		{
			// Each press starts its own loop, but all loops share _press, so one release stops
			// them all.
			_press = true;
			StartCoroutine(RotationAround(1));
		}
		else if (eventData.pointerPressRaycast.gameObject.Equals(_leftBtn.gameObject))
		{
			_press = true;
			StartCoroutine(RotationAround(-1));
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_press = false;
	}

	private void OnBodyPartTgeValueChanged(bool isOn, int index)
	{
		if (isOn)
		{
			// Once a toggle is on, the group stops allowing all toggles to be off.
			if (_bodyPartTges[index].group.allowSwitchOff)
			{
				_bodyPartTges[index].group.allowSwitchOff = false;
			}
			if (_bodyPartList.Length > index && _bodyPartList[index] != null)
			{
				_bodyPartList[index].transform.parent.gameObject.SetActive(true);
			}
			// The first toggle switch marks the first-UI guide done and closes the guide; later
			// switches break a running auto-show.
			if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothFirstUI))
			{
				GuideManager.Instance.CloseGuide();
				GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickClothFirstUI, true);
			}
			else if (GuideManager.Instance.AutoShow)
			{
				GuideManager.Instance.BreakAutoShow(true);
			}
			_bodyPartList[index].ShowClickFirstUIGuide();
			_curViewIndex = index;
		}
		else if (_bodyPartList.Length > index && _bodyPartList[index] != null)
		{
			_bodyPartList[index].transform.parent.gameObject.SetActive(false);
		}
	}

	private IEnumerator RotationAround(int direction)
	{
		// One WaitForFixedUpdate is reused, and direction is +1 for the right button and -1 for
		// the left.
		WaitForFixedUpdate wffu = new WaitForFixedUpdate();
		while (_press)
		{
			BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ModelRotateAround, direction);
			yield return wffu;
		}
	}

	public void SetMesh(List<GoodsData> clothesList)
	{
		List<GoodsData> headList = new List<GoodsData>();
		List<GoodsData> upperList = new List<GoodsData>();
		List<GoodsData> lowerList = new List<GoodsData>();
		List<GoodsData> footList = new List<GoodsData>();
		for (int i = 0; i < clothesList.Count; i++)
		{
			// The first matching part name wins; names matching none are dropped.
			if (clothesList[i].Name.Contains("head"))
			{
				headList.Add(clothesList[i]);
			}
			else if (clothesList[i].Name.Contains("upper"))
			{
				upperList.Add(clothesList[i]);
			}
			else if (clothesList[i].Name.Contains("lower"))
			{
				lowerList.Add(clothesList[i]);
			}
			else if (clothesList[i].Name.Contains("foot"))
			{
				footList.Add(clothesList[i]);
			}
		}
		for (int j = 0; j < _bodyPartList.Length; j++)
		{
			// Views with any other body part type get no items.
			switch (_bodyPartList[j].BodyPartType)
			{
			case EBODYPARTTYPE.Head:
				_bodyPartList[j].SetMesh(headList);
				break;
			case EBODYPARTTYPE.Upper:
				_bodyPartList[j].SetMesh(upperList);
				break;
			case EBODYPARTTYPE.Lower:
				_bodyPartList[j].SetMesh(lowerList);
				break;
			case EBODYPARTTYPE.Foot:
				_bodyPartList[j].SetMesh(footList);
				break;
			}
		}
	}

	public void ShowSecondUIClickGuide()
	{
		StartCoroutine(DelayShowGuide());
	}

	public void ShowFirstUIClickGuide()
	{
		_bodyPartList[_curViewIndex].ShowClickFirstUIGuide();
	}

	private IEnumerator DelayShowGuide()
	{
		yield return new WaitForSeconds(0.1f);
		// After a 0.1 second delay the guide targets the second toggle.
		Vector3 pos = UIManager.Instance.UICamera().WorldToScreenPoint(_bodyPartTges[1].transform.position);
		GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickClothFirstUI, EGUIDETYPE.Click, -1, pos);
	}

	public void ShowFinishBtnClickGuide()
	{
		Vector3 pos = UIManager.Instance.UICamera().WorldToScreenPoint(_finishBtn.transform.position);
		GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickClothFinishBtn, EGUIDETYPE.Click, -1, pos);
	}

	public void ShowFinishBtnClickEffect()
	{
		// Any running auto-show is broken before the finish button's effect is set up with 8f.
		GuideManager.Instance.BreakAutoShow(false);
		Vector3 pos = UIManager.Instance.UICamera().WorldToScreenPoint(_finishBtn.transform.position);
		GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickClothFinishBtn, EGUIDETYPE.Click, 8f, pos);
	}
}
