/*
 * Maps anchor names to scene objects for step scenes. ArchorDic is first rebuilt from the paired
 * serialized lists after deserialization, then Awake adds each direct child Transform under its
 * own name.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class StepScreenArchor : MonoBehaviour, ISerializationCallbackReceiver
{
    [SerializeField]
    List<string> _keys;
    [SerializeField]
    List<UnityEngine.Object> _values;

    /// <summary>
    /// 方便场景中取锚点对象。
    /// 使用方式：StepScreenArchor.Archor("ArchorName")，直接得到锚点对象（Transform或GameObject）。
    /// 可以直接序列化的地方大部分用不上这个功能，留着可YY的。
    /// </summary>
    //PS：用静态字典虽然可以做到真·全局，但场景销毁后还得记得清空，所以简单处理放非静态的字典。。。
    public Dictionary<string, UnityEngine.Object> ArchorDic = new Dictionary<string, UnityEngine.Object>();

    //初始化。方便遍历。
    void Awake()
    {
        int count = transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform child = transform.GetChild(i);
            // Names already present, including those loaded from the serialized lists, are not
            // overwritten. The first entry wins and only a warning is logged.
            if (!ArchorDic.ContainsKey(child.name))
            {
                ArchorDic.Add(child.name, child.transform);
            }
            else
            {
                Debug.LogWarning(child.name + " does't need to be serialize or point to another Object");
            }
        }
    }

    //对字典进行序列化前
    public void OnBeforeSerialize()
    { }

    //对字典进行反序列化后
    public void OnAfterDeserialize()
    {
        ArchorDic = new Dictionary<string, UnityEngine.Object>();
        // Pairs keys and values up to the shorter list's length. A repeated key keeps the value
        // from its first occurrence.
        for (int i = 0; i != Math.Min(_keys.Count, _values.Count); i++)
        {
            if (!ArchorDic.ContainsKey(_keys[i]))
            {
                ArchorDic.Add(_keys[i], _values[i]);
            }
        }
    }
}
