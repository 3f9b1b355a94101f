using UnityEngine;
using UnityFramework;

public class PopAdInfo: RecommendInfo
{
    /// <summary>
    /// 图片类型 0 静态图片  1 动态图片
    /// </summary>
    public string imagetype;

    /// <summary>
    /// 时间
    /// </summary>
    public float time;

    /// <summary>
    /// 次数
    /// </summary>
    public int number;
    /// <summary>
    /// 弹窗广告类型  "always"：开机弹服务器广告“once”：弹另一服务器广告"recommend"：推荐页弹窗
    /// </summary>
    public string adType;
    
}
