using System;
using UnityEngine;
/// <summary>
/// 所有代理的基类
/// </summary>
public class ProxyBase : IDisposable
{

    /// <summary>
    /// 事件类型
    /// </summary>
    protected EPROXYTYPE _proxyType;

    /// <summary>
    /// 是否添加过监听
    /// </summary>
    protected bool _addListener;

    /// <summary>
    /// 获取事件类型
    /// </summary>
    public EPROXYTYPE ProxyType { get { return _proxyType; } }


    /// <summary>
    ///  禁用 new 以保证子类不会被创建
    /// </summary>
    ProxyBase() { }



    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="proxyType">事件类型</param>
    protected ProxyBase(EPROXYTYPE proxyType)
    {
        _proxyType = proxyType;

        Init();
    }

    /// <summary>
    /// 事件初始化
    /// </summary>
    protected virtual void Init()
    {
        AddListenering();
    }

    public virtual void Update() { }

    /// <summary>
    /// 添加消息监听
    /// </summary>
    void AddListenering()
    {
        if (!_addListener)
        {
            AddListener();

            _addListener = true;
        }
    }

    /// <summary>
    /// 移除消息监听
    /// </summary>
    void RemoveListenering()
    {
        if (_addListener)
        {
            ReleaseListener();

            _addListener = false;
        }
    }

    /// <summary>
    /// 添加监听
    /// </summary>
    protected virtual void AddListener()
    {
    }

    /// <summary>
    /// 释放监听
    /// </summary>
    protected virtual void ReleaseListener()
    {
    }

    /// <summary>
    /// 结束时调用
    /// </summary>
    protected virtual void End()
    {
        RemoveListenering();
    }

    /// <summary>
    /// 释放
    /// </summary>
    public void Dispose()
    {
        End();
        GC.SuppressFinalize(this);
    }
}
