using UnityEngine;

/// <summary>
/// 应用版本信息
/// </summary>
public class VerUpInfo
{
    /// <summary>
    /// 下载地址
    /// </summary>
    public string URL;

    /// <summary>
    /// 版本号
    /// </summary>
    public string Version;

    /// <summary>
    /// 是否强制更新
    /// </summary>
    public bool Force;

    /// <summary>
    /// 更新信息
    /// </summary>
    public string Intro;
}
