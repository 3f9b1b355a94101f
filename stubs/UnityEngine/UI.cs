// Stand-in for the Unity engine's UI (not the engine itself): the components keep their values and their events fire
// when the value changes or, for a button, when the host clicks it (onClick.Invoke()). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        protected bool useLegacyMeshGeneration { get; set; }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class VertexHelper
    {
        public void Clear() { }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public class Selectable : UIBehaviour, ISelectHandler
    {
        public bool interactable { get; set; } = true;
        /// <summary>
        /// In this stub image is any Image on the same object; Unity's Selectable returns its
        /// targetGraphic as an Image, which may sit on another object.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } }
        public virtual void OnSelect(BaseEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn;

        public ToggleGroup group { get; set; }

        /// <summary>Setting it fires onValueChanged; in a group that allows no switch-off, turning one on turns the others off.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                if (!value && group != null && !group.allowSwitchOff && !OthersOn()) return;
                _isOn = value;
                if (value && group != null)
                {
                    foreach (var other in Others()) other.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }

        IEnumerable<Toggle> Others()
        {
            foreach (var o in Engine.AllObjects()) if (o is Toggle t && t != this && t.group == group) yield return t;
        }

        bool OthersOn()
        {
            foreach (var t in Others()) if (t.isOn) return true;
            return false;
        }
    }

    public class Slider : Selectable
    {
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        float _value;
        /// <summary>
        /// This setter only clamps to minValue..maxValue and there is no onValueChanged; Unity's
        /// Slider also rounds when wholeNumbers is set and fires onValueChanged when the value
        /// changes.
        /// </summary>
        public virtual float value { get { return _value; } set { _value = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class Scrollbar : Selectable
    {
        float _value;
        /// <summary>
        /// This setter only clamps to 0..1; Unity's Scrollbar also fires onValueChanged when the
        /// value changes.
        /// </summary>
        public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string _text = "";

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void MoveTextEnd(bool shift) { }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        public class ScrollRectEvent : UnityEvent<Vector2> { }

        Vector2 _normalized;

        public RectTransform content { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public MovementType movementType { get; set; }
        public bool inertia { get; set; }
        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        /// <summary>
        /// Here the normalized position is only a stored pair, and setting it never moves content;
        /// in Unity it is read from and applied to the content's position in the viewport.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return _normalized.y; }
            set { Move(new Vector2(_normalized.x, value)); }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalized.x; }
            set { Move(new Vector2(value, _normalized.y)); }
        }

        void Move(Vector2 normalized)
        {
            if (normalized == _normalized) return;
            _normalized = normalized;
            if (verticalScrollbar != null) verticalScrollbar.value = normalized.y;
            onValueChanged.Invoke(normalized);
        }
    }

    public class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }

        public void Invoke()
        {
            foreach (var call in _calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _calls.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in _calls.ToArray()) call(arg0);
        }
    }
}
