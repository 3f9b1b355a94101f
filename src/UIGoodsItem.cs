/*
 * Adds to a mesh item the goods name it was initialised with, and activates the item on init.
 */
using UnityEngine;

public class UIGoodsItem : UIMeshItem
{
	private string _goodsName;

	public string GoodsName => _goodsName;

	public void OnInit(string goodsName)
	{
		gameObject.SetActive(true);
		_goodsName = goodsName;
	}
}
