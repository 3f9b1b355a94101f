/*
 * Places 3D objects into a fixed set of slot transforms and reports clicks with its Index.
 * SetMeshItem fills the slots in turn, moves each object to the 3DMaskUI layer and records it in
 * _meshItemList. The list is created on the first call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UIMeshItem : MonoBehaviour
{
    [SerializeField] protected Button _clickBtn;
    [SerializeField] protected Transform[] _goodsItems;
    /// <summary>
    /// The next slot to fill. It wraps back to 0 when every slot is used, so later objects share
    /// slots with earlier ones.
    /// </summary>
    private int _posIndex = 0;

    protected List<GameObject> _meshItemList;

    public int MeshItemCnt => _meshItemList.Count;

    public int Index { get; set; }

    public Callback<int> ClickEvent;

    protected virtual void Start()
    {
        if (_clickBtn != null)
        {
            _clickBtn.onClick.AddListener(OnMeshItemClick);
        }
    }

    public void OnMeshItemClick()
    {
        // Passes the item's Index to the owner. Nothing happens when no handler is set.
        ClickEvent?.Invoke(Index);
    }

    public void SetButtonUnClick()
    {
        _clickBtn.interactable = false;
    }

    public virtual void SetMeshItem(GameObject obj)
    {
        if (_meshItemList == null)
        {
            _meshItemList = new List<GameObject>();
        }

        // A null object is skipped, but the list is still created.
        if (obj != null)
        {
            // Example with two slots: the third object goes back into slot 0.
            if (_posIndex >= _goodsItems.Length)
            {
                _posIndex = 0;
            }

			obj.SetActive(true);
            obj.transform.SetParent(_goodsItems[_posIndex]);
            obj.transform.ResetLocal();
			_posIndex++;
            //修改层级
            obj.ChangeChildrenLayerTo("3DMaskUI");
            _meshItemList.Add(obj);
        }
    }
}
