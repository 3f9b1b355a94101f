using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class AppRecommend : RecommendInfo//应用推荐
{
    /// <summary>
    /// 副标题
    /// </summary>
    public string SubTitle;
    /// <summary>
    /// 多个应用
    /// </summary>
    public List<App> Apps = new List<App>();
    /// <summary>
    /// 展示几个
    /// </summary>
    public int ShowNumber;
}

public class App : RecommendInfo
{
    /// <summary>
    /// 区别应用或游戏
    /// </summary>
    public NETWORKSTATE State;
    /// <summary>
    /// 应用包名
    /// </summary>
    public string PackageName;
}
