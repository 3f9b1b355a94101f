/// <summary>
/// 关于
/// </summary>
public class AboutusInfo : RecommendInfo
{
    /// <summary>
    /// 默认图片路径
    /// </summary>
    public string Page1ImageUrl;

    /// <summary>
    /// 下载二维码图片Url
    /// </summary>
    public string DownLoadQRURL;

    /// <summary>
    /// 微信二维码图片url
    /// </summary>
    public string WechatQRURL;
}
