// Stand-in for the Unity engine (not the engine itself): UnityEngine.Object, GameObject and Component.
// Destroy follows the engine's rule: the object is gone at the end of the frame, and from then on it equals null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        internal bool _destroyQueued;

        public virtual string name { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object o)
        {
            if (o is Object other) return this == other;
            return o == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Uses the short type name, as in "Cube (GameObject)". Unity prints the full name,
            // "Cube (UnityEngine.GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine._suspended++;
            GameObject copy = Cloner.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            Cloner.CopyFields(map);
            Engine._suspended--;
            copy.Activate();
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj == null || obj._destroyQueued) return;
            obj._destroyQueued = true;
            Engine.QueueDestroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.AllObjects().OfType<T>().FirstOrDefault(o => o is Component c ? c.gameObject.activeInHierarchy : o is GameObject g && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }

        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _asset;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool activateNow)
        {
            this.name = name;
            // Every object gets a RectTransform here. In Unity a new GameObject has a plain
            // Transform.
            transform = new RectTransform();
            transform._gameObject = this;
            _components.Add(transform);
            Engine.Register(this);
            if (activateNow) Activate();
        }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf || _asset) return false;
                Transform p = transform.parent;
                return ReferenceEquals(p, null) || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            if (!value)
            {
                bool was = activeInHierarchy;
                if (was) Engine.Deactivate(this);
                _activeSelf = false;
            }
            else
            {
                _activeSelf = true;
                Activate();
            }
        }

        internal void Activate()
        {
            if (activeInHierarchy) Engine.Activate(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public static GameObject Find(string name)
        {
            return Engine.AllObjects().OfType<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>Calls the method of that name on every behaviour of this object that has one.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var b in GetComponents<Behaviour>()) Engine.Send(b, methodName, value);
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components) if (c is T t && !c._destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (go._destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform._children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is Behaviour b) Engine.Register(b);
            if (activeInHierarchy) Engine.Activate(this);
            return c;
        }
    }

    /// <summary>Copies a hierarchy as Instantiate does: the objects, their components and the fields that the engine would serialize.</summary>
    static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc._gameObject = copy;
                copy._components.Add(cc);
                if (cc is Behaviour b) Engine.Register(b);
                map[c] = cc;
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            var rect = (RectTransform)source.transform;
            var copyRect = (RectTransform)copy.transform;
            copyRect.sizeDelta = rect.sizeDelta;
            copyRect.anchorMin = rect.anchorMin;
            copyRect.anchorMax = rect.anchorMax;
            foreach (Transform child in source.transform._children.ToArray())
            {
                if (child.gameObject._destroyed) continue;
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static void CopyFields(Dictionary<Object, Object> map)
        {
            foreach (var pair in map.ToArray())
            {
                if (!(pair.Key is Component) || pair.Key is Transform) continue;
                // The walk stops before Behaviour, so a disabled behaviour's clone starts enabled
                // here. Unity's Instantiate keeps the source's enabled state.
                for (Type t = pair.Key.GetType(); t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    bool engineType = t.Assembly == typeof(Object).Assembly;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Serialized(f, engineType)) continue;
                        f.SetValue(pair.Value, Copy(f.GetValue(pair.Key), map, 0));
                    }
                }
            }
        }

        static bool Serialized(FieldInfo f, bool engineType)
        {
            if (f.IsInitOnly || f.Attributes.HasFlag(FieldAttributes.NotSerialized) || (!engineType && f.Name.Contains("<"))) return false;
            if (engineType) return f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType);
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType || depth > 8) return value;
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            if (value.GetType().Attributes.HasFlag(TypeAttributes.Serializable) && !(value is Delegate))
            {
                var copy = Activator.CreateInstance(value.GetType(), true);
                foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            // Any other reference, such as a Dictionary, is shared with the source here. Unity
            // does not serialize such fields, so its clone keeps whatever its own field
            // initializer produced.
            return value;
        }
    }
}
