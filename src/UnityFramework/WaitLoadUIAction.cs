/*
 * Holds a pending UI load request: the UI type given at construction, plus a separately assigned
 * callback that takes a UIBase.
 */
using UnityEngine;
using UnityFramework;

namespace UnityFramework
{
    /// <summary>
    /// 加载UI的动作
    /// </summary>
    class WaitLoadUIAction
    {
        public EUITYPE UIType;
        public Callback<UIBase> CallBack;

        public WaitLoadUIAction(EUITYPE type)
        {
            UIType = type;
        }
    }
}
