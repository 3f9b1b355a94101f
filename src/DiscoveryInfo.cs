using UnityEngine;
using UnityFramework;

public class DiscoveryInfo : RecommendInfo
{
    public string InsideUrl;
    /// <summary>
    /// 链接类型 0 应用内跳转/ 1 浏览器跳转  / 2 卡片播放
    /// </summary>
    public string LinkType;

    public string Stat;
}
