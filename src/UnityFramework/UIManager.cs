/*
 * Opens and closes the windows. It makes the UI root (a canvas with the UI camera and one layer
 * node per EUILEVELTYPE) on first use. OpenUI loads the window's prefab through ResourcesManager
 * (one load at a time; later requests wait their turn), puts a copy under its level, runs OnCreate
 * once, then the appear animation, OnVisible and OnResume, and pauses the window that was on top.
 * CloseUI runs the disappear animation, then OnStop, destroys the window or parks it under the
 * hidden level as its DestoryType says, and resumes the window now on top. The back key reaches
 * the top window's OnBackPressed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    public class UIManager
    {
        private static UIManager _instance;

        private readonly Transform _root;
        private readonly Camera _uiCamera;
        private readonly Dictionary<EUILEVELTYPE, Transform> _levels = new Dictionary<EUILEVELTYPE, Transform>();
        /// <summary>
        /// Windows are kept in the order they were opened, and the last one counts as the top
        /// window whatever its level; destroyed windows can linger as null entries until Top prunes
        /// them.
        /// </summary>
        private readonly List<UIBase> _openUIs = new List<UIBase>();
        /// <summary>
        /// Holds windows closed with DestoryType Hide, one per type; LoadNext reuses a parked
        /// window instead of loading its prefab again, and parking another window of the same type
        /// replaces the entry.
        /// </summary>
        private readonly Dictionary<EUITYPE, UIBase> _parkedUIs = new Dictionary<EUITYPE, UIBase>();
        private readonly Queue<WaitLoadUIAction> _waitLoad = new Queue<WaitLoadUIAction>();
        /// <summary>
        /// While Loading, OpenUI only queues its request; LoadNext sets Normal again once the queue
        /// is empty, so only one prefab load runs at a time.
        /// </summary>
        private EUIMANAGERSTAGE _stage = EUIMANAGERSTAGE.Normal;

        public static UIManager Instance
        {
            get
            {
                // The second test uses Unity's null for destroyed objects: if the UI root was
                // destroyed, a new manager with a new root is built, and the old queue, lists and
                // parked windows are dropped with the old instance.
                if (_instance == null || _instance._root == null)
                {
                    _instance = new UIManager();
                }
                return _instance;
            }
        }

        private UIManager()
        {
            GameObject root = new GameObject("UIRoot");
            root.AddComponent<Canvas>();
            _root = root.transform;
            ((RectTransform)_root).sizeDelta = new Vector2(Screen.width, Screen.height);
            GameObject cameraObj = new GameObject("UICamera");
            cameraObj.transform.SetParent(_root);
            _uiCamera = cameraObj.AddComponent<Camera>();
            // One child is made per enum value, in the enum's value order; later siblings draw
            // over earlier ones in a canvas, so that order stacks the levels.
            foreach (EUILEVELTYPE level in System.Enum.GetValues(typeof(EUILEVELTYPE)))
            {
                GameObject node = new GameObject(level.ToString());
                node.transform.SetParent(_root);
                _levels[level] = node.transform;
            }
            // The Hide level is inactive, so parked windows under it are neither shown nor
            // updated.
            _levels[EUILEVELTYPE.Hide].gameObject.SetActive(false);
            // The back key is polled on every frame through CoroutineManager's update event.
            CoroutineManager.Instance.onUpdate += CheckBackKey;
        }

        public Canvas RootCanvas
        {
            get { return _root.GetComponent<Canvas>(); }
        }

        public Vector2 UIRootSize
        {
            get { return ((RectTransform)_root).sizeDelta; }
        }

        public Camera UICamera()
        {
            return _uiCamera;
        }

        public UIBase GetLoadedUI(EUITYPE type)
        {
            // Null entries are skipped here because destroyed windows stay in the list until Top
            // removes them.
            return _openUIs.Find(ui => ui != null && ui.UIType == type);
        }

        public void OpenUI(EUITYPE type)
        {
            OpenUI(type, null);
        }

        public void OpenUI(EUITYPE type, Callback<UIBase> onOpened)
        {
            // An already open window is not reopened, moved or queued; the callback gets it at
            // once.
            UIBase opened = GetLoadedUI(type);
            if (opened != null)
            {
                if (onOpened != null) onOpened(opened);
                return;
            }
            WaitLoadUIAction action = new WaitLoadUIAction(type);
            action.CallBack = onOpened;
            _waitLoad.Enqueue(action);
            if (_stage == EUIMANAGERSTAGE.Normal)
            {
                LoadNext();
            }
        }

        private void LoadNext()
        {
            if (_waitLoad.Count == 0)
            {
                _stage = EUIMANAGERSTAGE.Normal;
                return;
            }
            _stage = EUIMANAGERSTAGE.Loading;
            WaitLoadUIAction action = _waitLoad.Dequeue();
            // A parked window is shown right away, and LoadNext calls itself to go on with the
            // queue in the same call.
            if (_parkedUIs.TryGetValue(action.UIType, out UIBase parked) && parked != null)
            {
                _parkedUIs.Remove(action.UIType);
                Show(parked, action.CallBack);
                LoadNext();
                return;
            }
            AssetItem item = new AssetItem(UIConfigData.GetBundlePath(action.UIType), UIConfigData.GetPrefabName(action.UIType)).SetHotUpdate(true).SetFinishCallBack((loadItem) =>
            {
                // The finally keeps the queue moving even when Create throws, for example from
                // OnCreate; without it _stage would stay Loading and every later OpenUI would only
                // queue.
                try
                {
                    Create(loadItem, action);
                }
                finally
                {
                    // Releasing the item is done after Instantiate, so the window copy is already
                    // made.
                    ResourcesManager.Instance.UnLoad(loadItem);
                    LoadNext();
                }
            });
            ResourcesManager.Instance.Load(item);
        }

        private void Create(AssetItem loadItem, WaitLoadUIAction action)
        {
            string prefabName = UIConfigData.GetPrefabName(action.UIType);
            if (loadItem.AssetStage == EASSETSTAGE.Loaded)
            {
                // In the Loaded stage ResourcesManager has put every listed name into the
                // dictionary, so this lookup finds the prefab.
                GameObject prefab = loadItem.AssetObjectDic[prefabName] as GameObject;
                UIBase ui = prefab == null ? null : Object.Instantiate(prefab).GetComponent<UIBase>();
                if (ui != null)
                {
                    ui.gameObject.ReplaceNameWithoutClone();
                    // UIType is set here because GetLoadedUI and the parking dictionary both look
                    // windows up by it.
                    ui.UIType = action.UIType;
                    ui.OnCreate();
                    Show(ui, action.CallBack);
                }
                else
                {
                    Debug.LogError("UIManager: " + prefabName + " has no window on it");
                }
            }
            else
            {
                Debug.LogError("UIManager: window " + action.UIType + " could not be opened");
            }
        }

        private void Show(UIBase ui, Callback<UIBase> onOpened)
        {
            // The current top is taken before the new window is added, so it is the window that
            // gets OnPause.
            UIBase under = Top();
            // Passing false keeps the prefab's local layout instead of its world position under
            // the new parent.
            ui.transform.SetParent(_levels[ui.UILevelType], false);
            ui.transform.SetAsLastSibling();
            _openUIs.Add(ui);
            if (under != null)
            {
                under.OnPause();
            }
            // The appear animation runs as a coroutine, and OnVisible, OnResume and the callback
            // run at once without waiting for it.
            CoroutineManager.Instance.StartCoroutine(ui.AppearAnimation());
            ui.OnVisible();
            ui.OnResume();
            if (onOpened != null)
            {
                onOpened(ui);
            }
        }

        public void CloseUI(EUITYPE type)
        {
            CloseUI(type, null);
        }

        public void CloseUI(EUITYPE type, Callback onClosed)
        {
            UIBase ui = GetLoadedUI(type);
            if (ui != null)
            {
                CloseUI(ui, onClosed);
            }
        }

        public void CloseUI(UIBase ui)
        {
            CloseUI(ui, null);
        }

        public void CloseUI(UIBase ui, Callback onClosed)
        {
            // Removing the window before the animation means a second close during the animation
            // finds nothing and returns.
            if (ui == null || !_openUIs.Contains(ui))
            {
                return;
            }
            _openUIs.Remove(ui);
            // Everything after this waits for the animation's callback; until it comes, the window
            // is neither open nor parked.
            ui.DisappearAnimation(() =>
            {
                ui.OnStop();
                if (ui.DestoryType == UIDestroyType.Hide)
                {
                    ui.transform.SetParent(_levels[EUILEVELTYPE.Hide], false);
                    _parkedUIs[ui.UIType] = ui;
                }
                else
                {
                    Object.Destroy(ui.gameObject);
                }
                // The window on top after the close gets OnResume even if the closed window was
                // not on top and the top window was never paused.
                UIBase top = Top();
                if (top != null)
                {
                    top.OnResume();
                }
                if (onClosed != null)
                {
                    onClosed();
                }
            });
        }

        private UIBase Top()
        {
            // Unity's null test drops destroyed windows here, so the top is always a live window
            // or null.
            _openUIs.RemoveAll(ui => ui == null);
            return _openUIs.Count > 0 ? _openUIs[_openUIs.Count - 1] : null;
        }

        private void CheckBackKey()
        {
            // On Android, Unity reports the back button as KeyCode.Escape.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIBase top = Top();
                if (top != null)
                {
                    top.OnBackPressed();
                }
            }
        }
    }
}
