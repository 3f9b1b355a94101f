using System;
using UnityEngine;

public class PrivacyInfo
{
    /// <summary>
    /// 是否弹窗
    /// </summary>
    public bool Popup;

    /// <summary>
    /// 是否弹窗的url
    /// </summary>
    public string Privacy_url;

    /// <summary>
    /// 隐私url
    /// </summary>
    public string Protocol_url;

    /// <summary>
    /// 版本号
    /// </summary>
    public string Version;
}
