/*
 * Toggles between the clothes shelves and the shoes/hats shelves. Each button is shown only while
 * the other shelf is displayed. Each click settles the Guide_ClickClothShelvesBtn tutorial, then
 * broadcasts which shelves to show and logs one analytics event. ShowShelvesBtnClickGuide points a
 * guide at the shoes/hats button: the full click guide the first time, and an auto-show effect
 * after that.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIClothesBuy : UIBase
{
	[SerializeField]
	private Button _showClothesBtn;

	[SerializeField]
	private Button _showShoeshatsBtn;

	public override void OnBackPressed()
	{
	}

	public override void OnCreate()
	{
		base.OnCreate();
		_showClothesBtn.onClick.AddListener(OnShowClothesBtnClicked);
		_showShoeshatsBtn.onClick.AddListener(OnShowShoeshatsBtnClicked);
	}

	public override void OnVisible()
	{
		base.OnVisible();
		// Becoming visible sets the same button state that a clothes click leaves.
		_showShoeshatsBtn.gameObject.SetActive(true);
		_showClothesBtn.gameObject.SetActive(false);
	}

	private void OnShowClothesBtnClicked()
	{
		// The first click marks the guide done and closes it if it is on screen; later clicks only
		// break a running auto-show.
		if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothShelvesBtn))
		{
			GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickClothShelvesBtn, true);
			if (GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_ClickClothShelvesBtn)
			{
				GuideManager.Instance.CloseGuide();
			}
		}
		else if (GuideManager.Instance.AutoShow)
		{
			GuideManager.Instance.BreakAutoShow(false);
		}
		_showShoeshatsBtn.gameObject.SetActive(true);
		_showClothesBtn.gameObject.SetActive(false);
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ShowClothesShelves);
		UmengHandle.Instance.Event(UmengEvent.clothes_change_shelves);
	}

	private void OnShowShoeshatsBtnClicked()
	{
		if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothShelvesBtn))
		{
			GuideManager.Instance.SetGuideState(EGUIDENAME.Guide_ClickClothShelvesBtn, true);
			if (GuideManager.Instance.GuideShow && GuideManager.Instance.CurGuideName == EGUIDENAME.Guide_ClickClothShelvesBtn)
			{
				GuideManager.Instance.CloseGuide();
			}
		}
		else if (GuideManager.Instance.AutoShow)
		{
			GuideManager.Instance.BreakAutoShow(false);
		}
		_showShoeshatsBtn.gameObject.SetActive(false);
		_showClothesBtn.gameObject.SetActive(true);
		BroadcastManager.Broadcast((ushort)EBROADCASTEVENT_GAME.ShowShoeshatsShelves);
		UmengHandle.Instance.Event(UmengEvent.clothes_change_shelves);
	}

	public void ShowShelvesBtnClickGuide()
	{
		Vector3 screenPos = UIManager.Instance.UICamera().WorldToScreenPoint(_showShoeshatsBtn.transform.position);
		if (!GuideManager.Instance.GetGuideState(EGUIDENAME.Guide_ClickClothShelvesBtn))
		{
			GuideManager.Instance.ShowGuide(EGUIDENAME.Guide_ClickClothShelvesBtn, EGUIDETYPE.Click, -1, screenPos);
		}
		else
		{
			// The 8f value is passed straight on to the auto-show effect.
			GuideManager.Instance.SetAutoShowEffect(EGUIDENAME.Guide_ClickClothShelvesBtn, EGUIDETYPE.Click, 8f, screenPos);
		}
	}
}
