/*
 * Builds and runs one scrolling list of clothing items for a single body part. SetMesh makes one
 * item per GoodsData from a template under the scroll content, and each item's click reaches
 * ClothesItemClicked. That handler broadcasts the item's goods name together with this list's body
 * part type. The handlers for drag, page buttons and centring also drive the
 * Guide_ClickClothSecondUI tutorial. While that guide is not yet done they close or resume it;
 * once it is done they break its auto-show. Awake must run before SetMesh, because Awake creates
 * the item list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ClothesListScrollView : UIScrollView
{
	[SerializeField]
	private EBODYPARTTYPE _bodyPartType;

	[SerializeField]
	private UIGoodsItem _clothesItemTemplate;

	private List<UIGoodsItem> _itemList;

	private int _lastSelect;

	[SerializeField]
	private Camera _3dMaskUICam;

	public EBODYPARTTYPE BodyPartType
	{
		get
		{
			return _bodyPartType;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_itemList = new List<UIGoodsItem>();
		// The ortho size is scaled by the root canvas width over 1920, so a 960-wide canvas halves
		// the mask camera's size.
		float width = UIManager.Instance.RootCanvas.GetComponent<RectTransform>().rect.width;
		_3dMaskUICam.orthographicSize *= width / 1920f;
	}

	public void SetMesh(List<GoodsData> data)
	{
		for (int i = 0; i < data.Count; i++)
		{
			// The goods resource is prepared for UI display before the new item takes its game
			// object as the shown mesh.
			GoodsMotion goodsRes = GoodsCache.Instance.GetGoodsRes(data[i].Name);
			goodsRes.BeSingle(null, -1);
			goodsRes.SetUIShow();
			UIGoodsItem uIGoodsItem = Object.Instantiate(_clothesItemTemplate, _content);
			_itemList.Add(uIGoodsItem);
			uIGoodsItem.OnInit(data[i].Name);
			// Index is the item's position in _itemList, which ClothesItemClicked uses to look it
			// up again; items from later SetMesh calls keep counting on from the earlier ones.
			uIGoodsItem.Index = _itemList.Count - 1;
			uIGoodsItem.ClickEvent = ClothesItemClicked;
			uIGoodsItem.SetMeshItem(goodsRes.gameObject);
		}
		// Scrolling is turned on only when items exceed one page: with a _pageCnt of 4, four items
		// leave it off and five turn it on.
		_scrollView.enabled = _itemList.Count > _pageCnt;
		AddChildPosToCache();
	}

	public void SetButtonUnClick()
	{
		for (int i = 0; i < _itemList.Count; i++)
		{
			_itemList[i].SetButtonUnClick();
		}
	}

	private void ClothesItemClicked(int index)
	{
		// Out-of-range indexes and destroyed items are ignored.
		if (_itemList.Count > index && _itemList[index] != null)
		{
			_lastSelect = index;
			BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ModelWearOrTakeoffClothes, _itemList[index].GoodsName, _bodyPartType);
			// The first real click marks the guide done and closes it if it is the one currently
			// on screen.
			if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothSecondUI))
			{
				GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickClothSecondUI, true);
				if (GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_ClickClothSecondUI)
				{
					GuideManager.Instance.CloseGuide();
				}
			}
		}
	}

	public void ShowClickFirstUIGuide()
	{
		StartCoroutine(DelayShowGuide());
	}

	private IEnumerator DelayShowGuide()
	{
		// After a 0.1 second delay the guide is placed on the first item's screen point, so the
		// list must already hold at least one item.
		yield return new WaitForSeconds(0.1f);
		if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothSecondUI) && !GuideManager.Instance.GuideShow)
		{
			Vector3 pos = UIManager.Instance.UICamera().WorldToScreenPoint(_itemList[0].transform.position);
			GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickClothSecondUI, EGUIDETYPE.Click, -1, pos);
		}
	}

	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// Drags and page buttons are ignored while the view is still moving.
		if (!_moving)
		{
			base.OnBeginDrag(eventData);
			if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothSecondUI))
			{
				GuideManager.Instance.CloseGuide();
			}
			else
			{
				GuideManager.Instance.BreakAutoShow(true);
			}
		}
	}

	protected override void OnLastBtnClicked()
	{
		if (!_moving)
		{
			base.OnLastBtnClicked();
			if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothSecondUI))
			{
				GuideManager.Instance.CloseGuide();
			}
			else
			{
				GuideManager.Instance.BreakAutoShow(true);
			}
		}
	}

	protected override void OnNextBtnClicked()
	{
		if (!_moving)
		{
			base.OnNextBtnClicked();
			if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothSecondUI))
			{
				GuideManager.Instance.CloseGuide();
			}
			else
			{
				GuideManager.Instance.BreakAutoShow(true);
			}
		}
	}

	protected override void ToCenterDone()
	{
		base.ToCenterDone();
		// Once centring finishes, an unfinished click guide is resumed.
		if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothSecondUI))
		{
			GuideManager.Instance.ResumeClickGuide();
		}
	}
}
