using UnityFramework;

/// <summary>
/// 分享信息
/// </summary>
public class ShareInfo : RecommendInfo
{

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

        return UnityFramework.Define_Path.NetPicSavePath + lastFileName;

    }
}
