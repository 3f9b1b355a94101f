/*
 * Runs the cake or ice topping picker. SetType shows one set of three type buttons and sorts the
 * goods into three type lists by name. A type button passes its list to AssortmentGoods, then
 * reports its type through the optional callback. AssortmentGoods prepares and hides each goods
 * object, buckets it by base, middle or top layer, hides the buttons and shows the base layer in
 * the side list. While the panel is visible, broadcasts show the pulsing complete button and
 * switch the list to the layer for each stage. The complete button hides itself and broadcasts
 * that the current part is done.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UICakeIceTidy : UIBase
{
	[SerializeField]
	private GameObject _cakeBtnContainer;

	[SerializeField]
	private Button[] _cakeBtns;

	[SerializeField]
	private GameObject _iceBtnContainer;

	[SerializeField]
	private Button[] _iceBtns;

	[SerializeField]
	private Button _completeBtn;

	[SerializeField]
	private UISideListView _listView;

	private bool _isCake;

	private List<GoodsData> _type1List;

	private List<GoodsData> _type2List;

	private List<GoodsData> _type3List;

	private List<List<GameObject>> _goodsList;

	private Callback<ECAKEORICETYPE> _onBtnTypeClick;

	public Vector3 FinishBtnPos
	{
		get
		{
			return _completeBtn.transform.position;
		}
	}

	public override void OnCreate()
	{
		base.OnCreate();
		_type1List = new List<GoodsData>();
		_type2List = new List<GoodsData>();
		_type3List = new List<GoodsData>();
		// Layer buckets: index 0 holds base, 1 middle and 2 top, filled by AssortmentGoods and
		// read by ShowNextCakeList.
		_goodsList = new List<List<GameObject>>{ new List<GameObject>(), new List<GameObject>(), new List<GameObject>() };
		_completeBtn.onClick.AddListener(OnCompleteBtnClicked);
	}

	public override void OnVisible()
	{
		// These listeners live from OnVisible to OnStop, so the broadcasts only affect this panel
		// while it is visible.
		BroadcastManager.AddListener((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowCompleteBtn, ShowCompleteBtn);
		BroadcastManager.AddListener<EGAMESTEPSTAGE>((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowNextGoodsList, ShowNextCakeList);
		_listView.gameObject.SetActive(false);
		_completeBtn.gameObject.SetActive(false);
		base.OnVisible();
	}

	public override void OnStop()
	{
		BroadcastManager.RemoveListener((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowCompleteBtn, ShowCompleteBtn);
		BroadcastManager.RemoveListener<EGAMESTEPSTAGE>((ushort)EBROADCASTEVENT_UI.UICakeIceTidy_ShowNextGoodsList, ShowNextCakeList);
		base.OnStop();
	}

	public override void OnBackPressed()
	{
	}

	public void SetType(bool isCake, List<GoodsData> goodsList)
	{
		_isCake = isCake;
		if (isCake)
		{
			_cakeBtnContainer.SetActive(true);
			_iceBtnContainer.SetActive(false);
			_cakeBtns[0].onClick.AddListener(OnType1BtnClicked);
			_cakeBtns[1].onClick.AddListener(OnType2BtnClicked);
			_cakeBtns[2].onClick.AddListener(OnType3BtnClicked);
			// Only the cake buttons get the floating animation.
			BtnDoFloatAnim(_cakeBtns);
			for (int i = 0; i < goodsList.Count; i++)
			{
				// Matches are tried in order, so a name containing both "cake1" and "cake2" goes
				// to type 1; names matching none are dropped.
				if (goodsList[i].Name.Contains("cake1"))
				{
					_type1List.Add(goodsList[i]);
				}
				else if (goodsList[i].Name.Contains("cake2"))
				{
					_type2List.Add(goodsList[i]);
				}
				else if (goodsList[i].Name.Contains("cake3"))
				{
					_type3List.Add(goodsList[i]);
				}
			}
			return;
		}
		_cakeBtnContainer.SetActive(false);
		_iceBtnContainer.SetActive(true);
		_iceBtns[0].onClick.AddListener(OnType1BtnClicked);
		_iceBtns[1].onClick.AddListener(OnType2BtnClicked);
		_iceBtns[2].onClick.AddListener(OnType3BtnClicked);
		for (int j = 0; j < goodsList.Count; j++)
		{
			// Names containing "cup" are skipped before the type checks.
			if (!goodsList[j].Name.Contains("cup"))
			{
				if (goodsList[j].Name.Contains("ice1"))
				{
					_type1List.Add(goodsList[j]);
				}
				else if (goodsList[j].Name.Contains("ice2"))
				{
					_type2List.Add(goodsList[j]);
				}
				else if (goodsList[j].Name.Contains("ice3"))
				{
					_type3List.Add(goodsList[j]);
				}
			}
		}
	}

	public void SetOnItemClickCallback(Callback<string> callback)
	{
		_listView.SetOnItemClickCallback(callback);
	}

	public void SetOnBtnTypeClickCallback(Callback<ECAKEORICETYPE> callback)
	{
		_onBtnTypeClick = callback;
	}

	private void OnType1BtnClicked()
	{
		AssortmentGoods(_type1List);
		if (_onBtnTypeClick != null)
		{
			_onBtnTypeClick(ECAKEORICETYPE.Type1);
		}
	}

	private void OnType2BtnClicked()
	{
		AssortmentGoods(_type2List);
		if (_onBtnTypeClick != null)
		{
			_onBtnTypeClick(ECAKEORICETYPE.Type2);
		}
	}

	private void OnType3BtnClicked()
	{
		AssortmentGoods(_type3List);
		if (_onBtnTypeClick != null)
		{
			_onBtnTypeClick(ECAKEORICETYPE.Type3);
		}
	}

	private void AssortmentGoods(List<GoodsData> allList)
	{
		for (int i = 0; i < allList.Count; i++)
		{
			GoodsMotion goodsRes = GoodsCache.Instance.GetGoodsRes(allList[i].Name);
			goodsRes.BeSingle(null, -1);
			goodsRes.SetUIShow();
			goodsRes.gameObject.SetActive(false);
			// Goods whose names hold none of base, middle or top are still prepared and hidden but
			// never listed.
			if (allList[i].Name.Contains("base"))
			{
				_goodsList[0].Add(goodsRes.gameObject);
			}
			else if (allList[i].Name.Contains("middle"))
			{
				_goodsList[1].Add(goodsRes.gameObject);
			}
			else if (allList[i].Name.Contains("top"))
			{
				_goodsList[2].Add(goodsRes.gameObject);
			}
		}
		if (_isCake)
		{
			_cakeBtnContainer.SetActive(false);
		}
		else
		{
			_iceBtnContainer.SetActive(false);
		}
		// The list always opens on the base layer.
		_listView.SetMesh(_goodsList[0]);
		_listView.gameObject.SetActive(true);
	}

	private void OnCompleteBtnClicked()
	{
		// The looping scale tween is killed and the scale reset to one, so the next
		// ShowCompleteBtn pulses from normal size again.
		_completeBtn.transform.DOKill();
		_completeBtn.transform.localScale = Vector3.one;
		_completeBtn.gameObject.SetActive(false);
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.CompleteCakeOrIceCurPart);
	}

	private void ShowCompleteBtn()
	{
		_completeBtn.gameObject.SetActive(true);
		// The blendable scale adds 0.15 over one second and yoyos forever, so a button at scale 1
		// pulses between 1 and 1.15.
		_completeBtn.transform.DOBlendableScaleBy(new Vector3(0.15f, 0.15f, 0f), 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
	}

	private void ShowNextCakeList(EGAMESTEPSTAGE stage)
	{
		switch (stage)
		{
		// Stages other than the four below leave the list unchanged.
		default:
			return;
		case EGAMESTEPSTAGE.WaitBaseClick:
			_listView.SetMesh(_goodsList[0]);
			break;
		case EGAMESTEPSTAGE.WaitMiddleClick:
			_listView.SetMesh(_goodsList[1]);
			break;
		case EGAMESTEPSTAGE.WaitTopClick:
			_listView.SetMesh(_goodsList[2]);
			break;
		case EGAMESTEPSTAGE.StepFinish:
			_listView.gameObject.SetActive(false);
			break;
		}
	}

	private void BtnDoFloatAnim(Button[] btns)
	{
		// Targets are read before any tween starts; the third button aims for the second button's
		// height plus 20, not its own.
		float y = btns[0].transform.localPosition.y + 20f;
		float y2 = btns[1].transform.localPosition.y + 20f;
		if (btns[0].gameObject.activeInHierarchy)
		{
			// Durations of 0.5, 0.48 and 0.52 seconds drift the buttons out of step. Inactive
			// buttons get no tween.
			btns[0].transform.DOLocalMoveY(y, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
		if (btns[1].gameObject.activeInHierarchy)
		{
			btns[1].transform.DOLocalMoveY(y2, 0.48f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
		if (btns[2].gameObject.activeInHierarchy)
		{
			btns[2].transform.DOLocalMoveY(y2, 0.52f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
		}
	}

	public Vector3 GetItemPos(bool first = false)
	{
		return _listView.GetItemPos(first);
	}
}
