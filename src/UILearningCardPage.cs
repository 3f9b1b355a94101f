/*
 * Holds a page's fixed card slots, where an active slot is one in use. AddNewItem fills the first
 * inactive slot and adds nothing when all slots are active. SpwanCardMesh builds meshes only for
 * active slots, and GetItem finds a slot by its card index or returns null.
 */
using System; 
using UnityEngine;
using UnityFramework;

/// <summary>
/// 学习卡片的每一页的结构
/// </summary>
public class UILearningCardPage : MonoBehaviour
{
    [SerializeField]
    private UILearningCardItem[] _items;

    public int PageIndex { get; set; }
    
    /// <summary>
    /// 添加学习卡片
    /// </summary>
    public void AddNewItem(CardData data, int index, Callback<int> clickCb)
    {
        for (int i = 0; i < _items.Length; ++i)
        {
            // activeInHierarchy also depends on the page, so filled slots only count while the
            // page is active.
            if(_items[i].gameObject.activeInHierarchy == false)
            {
                _items[i].gameObject.SetActive(true);
                _items[i].Init(data);
                _items[i].Index = index;
                _items[i].ClickEvent = clickCb;
                break;
            }
        }
    }

    public void SpwanCardMesh()
    {
        for (int i = 0; i < _items.Length; ++i)
        {
            if (_items[i].gameObject.activeInHierarchy)
            {
                _items[i].SpwanCardMesh();
            }
        }
    }
    
    /// <summary>
    /// 根据索引获取学习卡片
    /// </summary>
    public UILearningCardItem GetItem(int index)
    {
        for (int i = 0; i < _items.Length; ++i)
        {
            if (_items[i].Index == index)
            {
                return _items[i];
            }
        }
        return null;
    }
}
