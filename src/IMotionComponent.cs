using UnityEngine;
/// <summary>
/// 动态组件结构接口(需要每帧更。。)
/// 游戏流程顶级共用接口
/// 
/// 包含东西：
///  所有物体操作（按下抬起拖拽）（动态）-》DragObject（基类）
///  页面UI点击（按下不管抬起主要执行动态加载和销毁动画【可选】）（静态）-》OnPointerClick接口监听
///  
/// 关联角色：
/// 顾客-CustomerCtrl、顾客车-ModelTriggerDetection、点击物体-DragObject\可点击交互(包括UI点击)、操作UI-
/// </summary>
public interface IMotionComponent
{
    /// <summary> 点击事件虚方法 </summary>
    /// <returns> 判断是否执行成功 </returns>
    bool OnClick(Vector2 clickPos);

    /// <summary> 抬起事件虚方法 </summary>
    void OnRelease();
}
