/*
 * Rebuilds a list of rows from 3D goods objects, alternating the rows left and right, and reports
 * clicks as the goods name. Awake scales the mask camera to the canvas width. Each SetMesh call
 * destroys the previous rows, sizes the container and then creates one row per object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class UISideListView : MonoBehaviour
{
	[SerializeField] private UISideListItem ItemTemp;
	[SerializeField] private RectTransform Container;
	[SerializeField] private Vector2 InitSize;
	[SerializeField] private Vector2 ItemSize;
	[SerializeField] private Camera _3dMaskUICam;

	private List<UISideListItem> _itemList;
	private int _lastSelect;
	private Callback<string> _onItemClick = null;

	private void Awake()
	{
		_itemList = new List<UISideListItem>();
		_lastSelect = -1;
		var w = UIManager.Instance.RootCanvas.GetComponent<RectTransform>().rect.width;
		// The orthographic size is scaled by the canvas width over 1920. Example: a 2400-wide
		// canvas multiplies it by 1.25.
		_3dMaskUICam.orthographicSize *= w / 1920f;
	}

	public void SetOnItemClickCallback(Callback<string> callback)
	{
		_onItemClick = callback;
	}

	public void SetMesh(List<GameObject> goodsList)
	{
		for (var i = 0; i < _itemList.Count; i++)
		{
			Destroy(_itemList[i].gameObject);
		}

		_itemList.Clear();

		// With fewer than three items the container shrinks to fit them. Example: 2 items with
		// ItemSize.y 150 give a height of 300.
		if (goodsList.Count < 3)
		{
			Container.sizeDelta = new Vector2(Container.sizeDelta.x, ItemSize.y * goodsList.Count);
		}
		else
		{
			Container.sizeDelta = InitSize;
		}

		for (var i = 0; i < goodsList.Count; i++)
		{
			var item = Instantiate(ItemTemp, Container);
			// Even indices go to the left and odd indices to the right.
			item.SetSide(i % 2 == 0);
			item.gameObject.SetActive(true);
			_itemList.Add(item);
			item.UIGoodsItem.OnInit(goodsList[i].name);
			// Index matches the row's position in _itemList, which OnItemClick relies on for its
			// lookup.
			item.UIGoodsItem.Index = _itemList.Count - 1;
			item.UIGoodsItem.ClickEvent = OnItemClick;
			item.UIGoodsItem.SetMeshItem(goodsList[i]);
		}
	}
	
	private void OnItemClick(int index)
	{
		// An index past the end of the list is ignored.
		if (_itemList.Count > index && _itemList[index] != null)
		{
			_lastSelect = index;

			_onItemClick?.Invoke(_itemList[index].UIGoodsItem.GoodsName);
		}

	}

	public Vector3 GetItemPos(bool first = false)
	{
		var index = 0;
		if (!first)
		{
			// Random.Range with integers excludes the upper bound, so any existing row can be
			// picked.
			index = Random.Range(0, _itemList.Count);
		}

		return _itemList[index].UIGoodsItem.transform.position;
	}
}
