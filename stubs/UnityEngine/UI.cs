// Stand-in for Unity's UI (UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI and
// CanvasGroup): events with listeners, the EventSystem's selection and the host's pointer path to
// the handler interfaces, Button, Toggle and Slider, and graphics that keep their values. Nothing
// is drawn or laid out. Written from the game's calls, not from Unity's source.
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners the scene wires (AddPersistentListener, as the inspector does) survive
    // RemoveAllListeners and Instantiate; those added by AddListener do neither, as in Unity.
    // Invoke calls the persistent ones first, on a snapshot of the lists.
    public class UnityEvent
    {
        List<UnityAction> persistent = new List<UnityAction>(), runtime = new List<UnityAction>();

        public void AddListener(UnityAction call) => runtime.Add(call);
        public void RemoveAllListeners() => runtime.Clear();
        public void AddPersistentListener(UnityAction call) => persistent.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in persistent.Concat(runtime).ToList()) call();
        }

        internal T CopyForClone<T>() where T : UnityEvent
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy.persistent = new List<UnityAction>(persistent);
            copy.runtime = new List<UnityAction>();
            return (T)copy;
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> persistent = new List<UnityAction<T0>>(), runtime = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => runtime.Add(call);
        public void RemoveAllListeners() => runtime.Clear();
        public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in persistent.Concat(runtime).ToList()) call(arg0);
        }

        internal T CopyForClone<T>() where T : UnityEvent<T0>
        {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy.persistent = new List<UnityAction<T0>>(persistent);
            copy.runtime = new List<UnityAction<T0>>();
            return (T)copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
        public EventSystem eventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
    }

    public class UIBehaviour : MonoBehaviour { }

    // current is the EventSystem enabled last (or set last) that is still active and enabled.
    // The pointer path below is the host's: it reaches every active and enabled component of the
    // target that implements a handler; an exception in one is logged, as Unity does, and the
    // others still run. A press on an interactable Selectable selects it, as in Unity.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();
        static Vector2 lastPress;
        GameObject selected;

        public static EventSystem current
        {
            get
            {
                for (int i = enabledSystems.Count - 1; i >= 0; i--)
                    if (enabledSystems[i] != null && enabledSystems[i].isActiveAndEnabled) return enabledSystems[i];
                return null;
            }
            set
            {
                enabledSystems.Remove(value);
                if (value != null) enabledSystems.Add(value);
            }
        }

        public GameObject currentSelectedGameObject => selected;

        /// <summary>
        /// Only the newly selected object gets OnSelect here; Unity also sends OnDeselect to the
        /// object that was selected before.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (ReferenceEquals(selected, this.selected)) return;
            this.selected = selected;
            if (selected != null) Send<ISelectHandler>(selected, h => h.OnSelect(new BaseEventData(this)));
        }

        void OnEnable() => current = this;
        void OnDisable() => enabledSystems.Remove(this);

        /// <summary>
        /// Button and Toggle in this stub do not implement IPointerClickHandler, so these direct
        /// calls are what fire onClick and flip isOn; in Unity both classes handle the click
        /// themselves through OnPointerClick.
        /// </summary>
        internal static void Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return;
            Vector2 position = target.transform.position;
            PointerDown(target, position);
            PointerUp(target, position);
            var data = new PointerEventData(current) { position = position, pressPosition = position };
            Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Button button = target.GetComponent<Button>();
            if (button != null && button.IsInteractable()) Run(() => button.onClick.Invoke());
            Toggle toggle = target.GetComponent<Toggle>();
            if (toggle != null && toggle.IsInteractable()) Run(() => toggle.isOn = !toggle.isOn);
        }

        internal static void PointerDown(GameObject target, Vector2 position)
        {
            if (target == null || !target.activeInHierarchy) return;
            lastPress = position;
            var data = new PointerEventData(current) { position = position, pressPosition = position };
            Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Selectable selectable = target.GetComponent<Selectable>();
            if (selectable != null && selectable.IsInteractable() && current != null) current.SetSelectedGameObject(target);
        }

        internal static void PointerUp(GameObject target, Vector2 position)
        {
            if (target == null || !target.activeInHierarchy) return;
            var data = new PointerEventData(current) { position = position, pressPosition = lastPress };
            Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        }

        internal static void Drag(GameObject target, Vector2 position, Vector2 delta)
        {
            if (target == null || !target.activeInHierarchy) return;
            var data = new PointerEventData(current) { position = position, delta = delta, pressPosition = lastPress };
            Send<IDragHandler>(target, h => h.OnDrag(data));
        }

        static void Send<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler
        {
            foreach (Component c in target.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled) && c != null)
                    Run(() => call(handler));
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { EngineHost.LogException(e); }
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;

        public float alpha { get => alphaValue; set => alphaValue = Math.Clamp(value, 0f, 1f); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
        public bool fillClockwise { get; set; } = true;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    // Interactable when its own flag is set, it is active and enabled, and no enclosing enabled
    // CanvasGroup turns interaction off.
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // Needs an EventSystem, as in Unity.
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        internal bool IsInteractable()
        {
            if (!interactable || !isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        internal override void AfterClone() => onClick = onClick.CopyForClone<ButtonClickedEvent>();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override void AfterClone() => onValueChanged = onValueChanged.CopyForClone<ToggleEvent>();
    }

    // value is kept within [minValue, maxValue] (rounded when wholeNumbers); changing the range
    // re-applies it. onValueChanged fires only when the value really changes.
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get => min; set { min = value; Set(current); } }
        public float maxValue { get => max; set { max = value; Set(current); } }
        public bool wholeNumbers { get => whole; set { whole = value; Set(current); } }
        public float value { get => current; set => Set(value); }

        void Set(float input)
        {
            float lo = Math.Min(min, max), hi = Math.Max(min, max);
            float v = input < lo ? lo : input > hi ? hi : input;
            if (whole) v = MathF.Round(v);
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }

        internal override void AfterClone() => onValueChanged = onValueChanged.CopyForClone<SliderEvent>();
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}
