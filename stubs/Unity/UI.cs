// Stand-in for the Unity UI packages: UnityEngine.UI (Image, Text, Button, Toggle, ToggleGroup,
// Slider, InputField, ScrollRect), UnityEngine.Events, UnityEngine.EventSystems (drag events),
// TextMesh Pro (TMP_Text, TextMeshProUGUI) and Coffee.UIExtensions (UIEffect).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToList()) c(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg) { foreach (var c in calls.ToList()) c(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public void SetNativeSize() { if (sprite != null) transform.sizeDelta = sprite.rect.size; }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : UIBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool on;
        private ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get => toggleGroup;
            set { toggleGroup?.toggles.Remove(this); toggleGroup = value; value?.toggles.Add(this); }
        }

        /// <summary>Fires onValueChanged only on a change; turning on turns the group's others off.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (value && toggleGroup != null)
                    foreach (var other in toggleGroup.toggles.Where(t => t != this && t.isOn).ToList()) other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Slider : UIBehaviour
    {
        private float v;
        /// <summary>
        /// Always clamps to 0..1; Unity clamps to minValue..maxValue, which default to 0 and 1.
        /// </summary>
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }

    public class InputField : UIBehaviour
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        private string t = "";
        public string text { get => t; set { if (t == value) return; t = value; onValueChanged.Invoke(value); } }
    }

    /// <summary>Moves its content by drag deltas; Clamped holds the content over the view while
    /// dragging, Elastic brings it back when the drag ends.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public RectTransform content;
        public MovementType movementType = MovementType.Elastic;
        public bool vertical = true;

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            // The content's x always follows the drag, since this class has no horizontal switch;
            // in Unity, turning horizontal off keeps x still.
            var d = new Vector2(eventData.delta.x, vertical ? eventData.delta.y : 0);
            var next = content.anchoredPosition + d;
            content.anchoredPosition = movementType == MovementType.Clamped ? Limit(next) : next;
            OnScrolled();
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // Content snaps back at once and no inertia follows; Unity eases Elastic content back
            // over its elasticity time and lets it glide on with inertia.
            if (movementType != MovementType.Unrestricted) content.anchoredPosition = Limit(content.anchoredPosition);
            OnScrolled();
        }

        /// <summary>The content, centred on the view, may move by half of what it overhangs.</summary>
        protected virtual Vector2 Limit(Vector2 p)
        {
            var view = transform.sizeDelta;
            var size = content.sizeDelta * (Vector2)content.localScale;
            float hx = Math.Max(0, (size.x - view.x) / 2), hy = Math.Max(0, (size.y - view.y) / 2);
            return new Vector2(Mathf.Clamp(p.x, -hx, hx), Mathf.Clamp(p.y, -hy, hy));
        }
        protected virtual void OnScrolled() { }
    }

}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public float fontSize = 40;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace Coffee.UIExtensions
{
    public class UIEffect : UnityEngine.EventSystems.UIBehaviour
    {
        public float effectFactor = 1;
    }
}
