// Stand-in for the Unity engine's UI side: UnityEngine.Events (UnityEvent), UnityEngine.EventSystems (EventSystem,
// pointer event data and handler interfaces), UnityEngine.UI (graphics and selectables, which record their values),
// and the namespaces UnityEngine.Serialization and UnityEngine.UI.Extensions (imported, no type used).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [EngineLink] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [EngineLink] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class EventSystem : UIBehaviour
    {
        GameObject selected;

        // Set by an EventSystem's OnEnable; null when there is none.
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        /// <summary>
        /// Unity reports the first of its enabled event systems, but here the latest one enabled
        /// becomes current, and disabling it leaves current null even if another one is still
        /// enabled.
        /// </summary>
        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if ((object)current == this) current = null; }
    }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The eventSystem argument is ignored here, while Unity keeps it for the data's
        /// currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerDrag { get; set; }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public bool dragging { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;

        // No rendering: the target alpha is kept in color.a.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var c = color;
            c.a = alpha;
            color = c;
        }
        /// <summary>
        /// Image does not override this, so the call changes nothing, whereas Unity's Image resizes
        /// its rect to the sprite's size.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        Graphic targetGraphic;

        // The active, enabled selectables (kept by OnEnable/OnDisable).
        public static List<Selectable> allSelectables { get; } = new List<Selectable>();

        public Image image
        {
            get
            {
                if (targetGraphic == null) targetGraphic = GetComponent<Graphic>();
                return targetGraphic as Image;
            }
            set { targetGraphic = value; }
        }
        public bool interactable { get; set; } = true;

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        protected override void OnEnable() { allSelectables.Add(this); }
        protected override void OnDisable() { allSelectables.Remove(this); }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
    }

    public class Toggle : Selectable
    {
        bool on;

        public ToggleGroup group { get; set; }
        // Turning one on turns the others of its group off; the last one stays on unless the group allows none.
        public bool isOn
        {
            get { return on; }
            set
            {
                on = value;
                if (group == null || !gameObject.activeInHierarchy) return;
                if (on) group.NotifyToggleOn(this);
                else if (!group.allowSwitchOff && !group.AnyTogglesOn()) on = true;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff { get; set; }

        IEnumerable<Toggle> Toggles => EngineLoop.components.OfType<Toggle>().Where(t => (object)t.group == this);
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Toggles.ToArray()) if (t != toggle && t.isOn) t.isOn = false;
        }
        internal bool AnyTogglesOn() => Toggles.Any(t => t.isOn);
    }

    public class Slider : Selectable
    {
        float current;

        /// <summary>
        /// Changing minValue or maxValue here does not re-clamp the stored value, as Unity's Slider
        /// does.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// These are plain stored values with no content or clamping behind them, while Unity
        /// computes them from the content and viewport bounds.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour { }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow { }
}

namespace UnityEngine.Serialization
{
    // The namespace is imported by the game; no type of it is used.
    internal sealed class NamespaceMarker { }
}

namespace UnityEngine.UI.Extensions
{
    // The namespace is imported by the game; no type of it is used.
    internal sealed class NamespaceMarker { }
}
