// Stand-in for the engine: UI (UnityEngine.UI), UI events (UnityEngine.Events) and the event system (UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners only (no persistent calls). Invoke calls the listeners present when it starts.
    public class UnityEvent
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke() { foreach (var c in _calls.ToArray()) c(); }
    }

    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in _calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here. Unity's BaseEventData keeps it for its
        /// currentInputModule and selectedObject members, which this stub lacks.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
    }

    public class EventSystem : UIBehaviour
    {
        static GameObject _pending;

        // Host: the event system's raycast hit `target`; the loop delivers it in the next frame,
        // after Start and before Update, as the event system's own Update does.
        public static void HostClick(GameObject target) { _pending = target; }

        // Pointer down, then click. Each event goes to the first object from target up its parents
        // that has a handler for it, and there to every handler component that is active and enabled.
        public static void InternalDispatch()
        {
            var target = _pending;
            _pending = null;
            if (target == null) return;
            var data = new PointerEventData(null) { position = Input.mousePosition };
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        static void Send<T>(GameObject target, Action<T> call) where T : class
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (var c in t.GetComponents<Component>())
                    if (c is T h && (c is Behaviour b ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy)) handlers.Add(h);
                if (handlers.Count == 0) continue;
                foreach (var h in handlers)
                {
                    try { call(h); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
    }

    public class RectTransform : Transform { }

    // Keeps the alpha that Graphic.CrossFadeAlpha tweens; GetAlpha gives the value at the current time.
    public sealed class CanvasRenderer : Component
    {
        float _from = 1f, _to = 1f, _t0, _duration;
        bool _realtime;
        static float Now(bool realtime) => realtime ? Time.realtimeSinceStartup : Time.time;

        public float GetAlpha() => _duration <= 0f ? _to : Mathf.Lerp(_from, _to, (Now(_realtime) - _t0) / _duration);
        public void SetAlpha(float alpha) { _from = _to = alpha; _duration = 0f; }

        internal void FadeAlpha(float alpha, float duration, bool realtime)
        {
            _from = GetAlpha(); _to = alpha; _duration = duration; _realtime = realtime; _t0 = Now(realtime);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        CanvasRenderer _canvasRenderer;
        public virtual Color color { get => m_Color; set => m_Color = value; }

        public RectTransform rectTransform =>
            transform as RectTransform ?? gameObject.AddComponent<RectTransform>();

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (_canvasRenderer == null) _canvasRenderer = GetComponent<CanvasRenderer>();
                if (_canvasRenderer == null) _canvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                return _canvasRenderer;
            }
        }

        // Tweens the renderer's alpha (not color). A zero duration, or an inactive object, applies it at once.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (duration <= 0f || !gameObject.activeInHierarchy) canvasRenderer.SetAlpha(alpha);
            else canvasRenderer.FadeAlpha(alpha, duration, ignoreTimeScale);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic { }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        /// <summary>
        /// Only the component's own flag counts here. Unity's Selectable also returns false when an
        /// enclosing CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        // Not serialized: each clone gets its own (empty) event.
        ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => _onClick;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any click invokes the event here. Unity's Button first returns unless the pointer
            // button is the left one, and PointerEventData has no button field in this stub.
            if (IsActive() && IsInteractable()) _onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        ToggleEvent _onValueChanged = new ToggleEvent();
        public ToggleEvent onValueChanged => _onValueChanged;

        // A new value calls the listeners (also while inactive), as the engine does.
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; _onValueChanged.Invoke(value); }
        }

        /// <summary>
        /// As with Button, there is no left-button check. Unlike Unity's Toggle, there is also no
        /// toggle group and no checkmark graphic update when the value changes.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }
}
