using UnityEngine;
using UnityFramework;

public class Navigation
{
    /// <summary>
    /// 应用内应用展示
    /// </summary>
    public bool ParentCenterAppShow;

    /// <summary>
    /// 动画城展示
    /// </summary>
    public bool AnimCityShow;

    /// <summary>
    /// 发现展示
    /// </summary>
    public bool DiscoveryShow;
    /// <summary>
    /// 更多应用
    /// </summary>
    public bool MoreAppShow;
}
