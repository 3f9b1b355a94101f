/*
 * Base for screen windows. On creation it caches its transforms and stretches tagged background
 * children so they cover the UI root. As a window is shown, hidden, paused or resumed, it toggles
 * the game object and an interaction flag. OnCreate must run before the other hooks, since they
 * rely on the Transform it caches. Floating windows also pause and resume along with visibility,
 * and subclasses override the virtual hooks and must supply their own back-button handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;
using UnityEngine.EventSystems;

namespace UnityFramework
{
    public abstract class UIBase : MonoBehaviour, IUILifeCycle, IUISystemEvent, IUIAnimation
    {
        public EUITYPE UIType;
        public EUILEVELTYPE UILevelType;
        public int SiblingIndex;
        public UIDestroyType DestoryType;
        public bool FloatingWindow = false;

        /// <summary>
        /// Set true by OnResume and false by OnPause, so it tracks whether the window currently
        /// accepts interaction.
        /// </summary>
        protected bool _handelAble;
        private Vector3 _defaultScale;

        /// <summary>
        /// 是否初始化
        /// </summary>
        public bool Inited { get; protected set; }
        /// <summary>
        /// 该UI的rectTransform
        /// </summary>
        public RectTransform RectTransform { get; protected set; }

        /// <summary>
        /// 该UI的transform
        /// </summary>
        public Transform Transform { get; protected set; }

        /// <summary>
        /// 生命周期,创建时调用
        /// </summary>
        public virtual void OnCreate()
        {
            RectTransform = this.GetComponent<RectTransform>();
            Transform = this.transform;
            _defaultScale = Transform.localScale;

            // Must come after Transform is cached, because InitBgImage walks Transform's children.
            InitBgImage();
        }

        /// <summary>
        /// 生命周期,ui关闭时调用
        /// </summary>
        public virtual void OnDestroy()
        {

        }

        /// <summary>
        /// 生命周期,展示,ui时调用
        /// </summary>
        public virtual void OnVisible()
        {
            gameObject.SetActive(true);

            // Only floating windows regain interaction here. Other windows stay in their current
            // state until OnResume is called on them.
            if (FloatingWindow)
            {
                OnResume();
            }
        }

        /// <summary>
        /// 生命周期,ui隐藏时会调用
        /// </summary>
        public virtual void OnStop()
        {
            // Pausing happens before deactivation, so a floating window is no longer interactive
            // by the time it disappears.
            if (FloatingWindow)
            {
                OnPause();
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 生命周期,ui恢复可操作
        /// </summary>
        public virtual void OnResume()
        {
            _handelAble = true;
        }


        /// <summary>
        /// 生命周期,ui设置可见,但不是最上层的状态
        /// </summary>
        public virtual void OnPause()
        {
            _handelAble = false;
        }

        /// <summary>
        /// ui出现动画
        /// </summary>
        public virtual IEnumerator AppearAnimation()
        {
            yield return null;
        }



        /// <summary>
        /// 控制ui消失动画,动画完成后执行回调事件
        /// </summary>
        /// <param name="finishAction">Finish action.</param>
        public virtual void DisappearAnimation(Callback finishAction)
        {
            // The base plays no animation: it pauses and calls back at once, and a null callback
            // is simply skipped.
            OnPause();

            if (finishAction != null)
            {
                finishAction();
            }
        }

        /// <summary>
        /// 适配背景图，确保斜方向上全屏
        /// </summary>
        public virtual void InitBgImage()
        {
            List<RectTransform> bgImages = new List<RectTransform>();
            //遍历所有第一层级的子物体，取出所有的背景图
            for (int i = 0, j = Transform.childCount; i < j; i++)
            {
                // Only direct children tagged UIBg are collected. Each must carry a RectTransform,
                // or the size reads below fail.
                if (Transform.GetChild(i).CompareTag("UIBg"))
                    bgImages.Add(Transform.GetChild(i).GetComponent<RectTransform>());
            }

            for (int k = 0; k < bgImages.Count; k++)
            {
                // Each axis only grows, never shrinks. With a root of 1080x2340 and a background
                // of 1080x1920, the width stays 1080 and the height becomes 2340.
                if (UIManager.Instance.UIRootSize.x > bgImages[k].sizeDelta.x)
                    bgImages[k].sizeDelta = new Vector2(UIManager.Instance.UIRootSize.x, bgImages[k].sizeDelta.y);

                if (UIManager.Instance.UIRootSize.y > bgImages[k].sizeDelta.y)
                    bgImages[k].sizeDelta = new Vector2(bgImages[k].sizeDelta.x, UIManager.Instance.UIRootSize.y);
            }
        }


        public abstract void OnBackPressed();
    }
}
