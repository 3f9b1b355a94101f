/*
 * Keeps exactly one of several alternative models active on a shop object. Awake picks one at
 * random when IsOpen is set and there is more than one, while SetShow picks a fixed one for
 * display items.
 */
using UnityEngine;

/// <summary>
/// 商店中的物体 随机展示出一个模型
/// </summary>
public class GoodsRandomShower : MonoBehaviour 
{
    /// <summary>
    /// 多个物体被放在同一个GameObj上 显示其中一个
    /// PS: 注意顺序
    /// </summary>
    [SerializeField]
    private GameObject[] _mods;

    public bool IsOpen = true;

    private void Awake()
    {
        if (IsOpen && _mods != null && _mods.Length > 1)
        {
            var showIndex = Random.Range(0, _mods.Length);
            Show(showIndex);
        }
    }

    private void Show(int index)
    {
        for (int a = 0; a < _mods.Length; a++)
        {
            _mods[a].SetActive(a == index);
        }
    }

    /// <summary>
    /// 陈列物品是固定的所以 需要根据情况设置展示
    /// </summary>
    /// <param name="index"></param>
    public void SetShow(int index)
    {
        // Indices past the end fall back to model 0; a negative index matches no model, so every
        // model ends inactive.
        if (index >= _mods.Length)
        {
            index = 0;
        }
        Show(index);
    }
}
