using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 顶级游戏流程节点接口
/// </summary>
public interface IGameStep
{
    /// <summary> 初始化 </summary>
    void Init();

    /// <summary> 准备工作 </summary>
    IEnumerator Prepare(object customPar = null);

    /// <summary> 释放资源 </summary>
    void ReleaseAsset();

    /// <summary> 开始节点 </summary>
    void BeginStep();

    /// <summary> 退出节点 </summary>
    void QuitStep();

    /// <summary> 结束节点 </summary>
    void Finish();

    /// <summary> 游戏流程的点击 </summary>
    /// <param name="clickPos"></param>
    void OnClick(Vector2 clickPos);

    /// <summary> 游戏流程的按下 </summary>
    /// <param name="clickPos"></param>
    void OnPress(Vector2 clickPos);

    /// <summary> 游戏流程的释放 </summary>
    /// <param name="clickPos"></param>
    void OnTouchUp(Vector2 clickPos);
}
