/// <summary>
/// 开机广告信息
/// </summary>
public class StartAdInfo : RecommendInfo
{
    /// <summary>
    /// 小图路径
    /// </summary>
    public string SmallPicURL;

    /// <summary>
    /// 中图路径
    /// </summary>
    public string MiddlePicURL;

    /// <summary>
    /// 大图路径
    /// </summary>
    public string BigPicURL;
}
