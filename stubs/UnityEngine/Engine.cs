// Stand-in for the Unity engine (not the engine itself): the host's part, the frame loop the engine would run.
// Engine.Run(seconds) / Engine.Step() drive Awake, OnEnable, Start, FixedUpdate, Update, coroutines, Invoke, tweens and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        static readonly List<GameObject> _gameObjects = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due)> _invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int _suspended;
        internal static int _frame;
        internal static float _time;

        static readonly List<Action> _posted = new List<Action>();

        /// <summary>Runs an action at the next frame, as a message from outside the engine arrives.</summary>
        internal static void Post(Action action) { _posted.Add(action); }

        /// <summary>Runs when each frame's updates are done; the tween replacement hooks in here.</summary>
        internal static event Action onUpdate;

        /// <summary>Runs frames of FrameTime seconds, in step with the clock, until the given time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 1; i <= frames; i++)
            {
                Step();
                int ahead = (int)(i * FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) System.Threading.Thread.Sleep(ahead);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            _frame++;
            _time += FrameTime;
            var posted = _posted.ToArray();
            _posted.Clear();
            foreach (var action in posted) action();
            foreach (var b in _behaviours.ToArray())
            {
                if (!b._started && b.isActiveAndEnabled && b._awoken)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }
            // FixedUpdate runs exactly once per frame here, at the fixed FrameTime step. Unity
            // runs it zero or more times per frame according to the fixed timestep and runs Update
            // once per rendered frame.
            foreach (var b in _behaviours.ToArray()) if (b._started && b.isActiveAndEnabled) Send(b, "FixedUpdate");
            Resume(c => c._wait is WaitForFixedUpdate);
            // No LateUpdate is ever sent in this stub. Unity calls LateUpdate on each active
            // behaviour after Update and the coroutines that resume after it.
            foreach (var b in _behaviours.ToArray()) if (b._started && b.isActiveAndEnabled) Send(b, "Update");
            Resume(c => !(c._wait is WaitForFixedUpdate) && !(c._wait is WaitForEndOfFrame));
            foreach (var inv in _invokes.ToArray())
            {
                if (inv.due > _time + 0.0001f) continue;
                _invokes.Remove(inv);
                if (inv.owner != null) Call(inv.owner, inv.method);
            }
            onUpdate?.Invoke();
            Resume(c => c._wait is WaitForEndOfFrame);
            DestroyQueued();
        }

        /// <summary>Tells every behaviour that the application was paused or resumed, as the phone would.</summary>
        public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }

        /// <summary>Tells every behaviour that the application gained or lost focus, as the phone would.</summary>
        public static void ApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }

        static void Broadcast(string message, bool value)
        {
            foreach (var b in _behaviours.ToArray()) if (b.isActiveAndEnabled) Send(b, message, value);
        }

        internal static IEnumerable<Object> AllObjects()
        {
            foreach (var go in _gameObjects.ToArray())
            {
                if (go._destroyed) continue;
                yield return go;
                foreach (var c in go._components.ToArray()) yield return c;
            }
        }

        internal static void Register(GameObject go) { _gameObjects.Add(go); }
        internal static void Register(Behaviour b) { _behaviours.Add(b); }

        internal static void Activate(GameObject go)
        {
            if (_suspended > 0 || !go.activeInHierarchy) return;
            foreach (var c in go._components.ToArray())
            {
                if (!(c is Behaviour b) || b._destroyed) continue;
                if (!b._awoken)
                {
                    b._awoken = true;
                    Send(b, "Awake");
                }
                if (b.enabled && !b._enableSent && go.activeInHierarchy)
                {
                    b._enableSent = true;
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child.gameObject._activeSelf) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (child.gameObject._activeSelf) Deactivate(child.gameObject);
            }
            foreach (var c in go._components.ToArray())
            {
                if (!(c is Behaviour b) || !b._enableSent) continue;
                b._enableSent = false;
                if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                Send(b, "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj) { _destroyQueue.Add(obj); }

        static void DestroyQueued()
        {
            while (_destroyQueue.Count > 0)
            {
                var obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                if (obj._destroyed) continue;
                if (obj is GameObject go) DestroyGameObject(go);
                else if (obj is Component c) DestroyComponent(c);
                else obj._destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            foreach (Transform child in go.transform._children.ToArray()) DestroyGameObject(child.gameObject);
            foreach (var c in go._components.ToArray()) DestroyComponent(c);
            var parent = go.transform.parent;
            if (parent != null) parent._children.Remove(go.transform);
            go._destroyed = true;
            _gameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is Behaviour b)
            {
                if (b._enableSent)
                {
                    b._enableSent = false;
                    Send(b, "OnDisable");
                }
                if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                if (b._awoken) Send(b, "OnDestroy");
                _behaviours.Remove(b);
            }
            c._destroyed = true;
            if (!(c is Transform)) c.gameObject._components.Remove(c);
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (_methods.TryGetValue(key, out var found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            _methods[key] = found;
            return found;
        }

        /// <summary>Sends an engine message: the method of that name, if the behaviour has one, with or without its argument.</summary>
        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var method = FindMethod(b.GetType(), message, args.Length) ?? (args.Length > 0 ? FindMethod(b.GetType(), message, 0) : null);
            if (method == null) return;
            object result = Invoke(b, method, method.GetParameters().Length == args.Length ? Convert(method, args) : null);
            // Here any message whose method returns IEnumerator is started as a coroutine, Update
            // and FixedUpdate included. Unity allows this for Start and some event messages but
            // does not run Update or FixedUpdate as coroutines.
            if (result is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine, null);
        }

        static void Call(MonoBehaviour owner, string method)
        {
            var m = FindMethod(owner.GetType(), method, 0);
            if (m == null) Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
            else Invoke(owner, m, null);
        }

        /// <summary>Converts each argument to its parameter's type, as the engine does for a value passed by method name.</summary>
        internal static object[] Convert(MethodInfo method, object[] args)
        {
            var parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is IConvertible && !parameters[i].ParameterType.IsInstanceOfType(args[i]))
                    args[i] = System.Convert.ChangeType(args[i], parameters[i].ParameterType);
            }
            return args;
        }

        static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
        {
            _invokes.Add((owner, method, _time + time));
        }

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            _invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { _owner = owner, _methodName = methodName };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var co in _coroutines)
            {
                if (ReferenceEquals(co._owner, owner) && (methodName == null || co._methodName == methodName)) co._done = true;
            }
        }

        static void Resume(Func<Coroutine, bool> phase)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || co._owner == null || !phase(co) || !Ready(co)) continue;
                Advance(co);
            }
            _coroutines.RemoveAll(c => c._done || c._owner == null);
        }

        static bool Ready(Coroutine co)
        {
            switch (co._wait)
            {
                case WaitForSeconds _: return _time + 0.0001f >= co._resumeAt;
                case Coroutine other: return other._done;
                case AsyncOperation op: return op.isDone;
                case WaitForEndOfFrame _: return true;
                default: return _frame > co._waitFrame;
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co._done = true;
                    return;
                }
                if (co._done) return;
                if (!more)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) co._done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._wait = current;
                co._waitFrame = _frame;
                if (current is WaitForSeconds w) co._resumeAt = _time + w._seconds;
                return;
            }
        }
    }
}
