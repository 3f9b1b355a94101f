/*
 * Holds one goods item and moves it under the left or right anchor. It reparents without keeping
 * the world position, then resets the local transform so the item sits exactly on the anchor.
 */
using UnityEngine;

public class UISideListItem : MonoBehaviour
{
	public RectTransform RectTransform;
	public UIGoodsItem UIGoodsItem;

	public Transform LeftPos;
	public Transform RightPos;

	public void SetSide(bool isLeft)
	{
		if (isLeft)
		{
			UIGoodsItem.transform.SetParent(LeftPos, false);
		}
		else
		{
			UIGoodsItem.transform.SetParent(RightPos, false);
		}

		UIGoodsItem.transform.ResetLocal();
	}
}
