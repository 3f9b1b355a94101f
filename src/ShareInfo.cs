using UnityFramework;

/// <summary>
/// 分享信息; every string starts empty, so a share whose Info is never set stops early in every
/// share method.
/// </summary>
public class ShareInfo : RecommendInfo
{
    public int GoodId = 0;

    public ShareInfo()
    {
        Info = "";
        ImageURL = "";
        Title = "";
        URL = "";
    }

    public string DownLoadQRURL;

    public string WechatQRURL;

    public string ImagePath()
    {
       string[] arr = ImageURL.Split('/');

        if (arr.Length == 0)
        {
            return "";
        }

        string lastFileName = arr[arr.Length - 1];

        return Define_Path.NetPicSavePath + lastFileName;

    }
}
