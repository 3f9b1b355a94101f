using UnityEngine;
using UnityFramework;

public class NavInfo: RecommendInfo
{
    /// <summary>
    /// 是否显示
    /// </summary>
    public bool isshow;
}
