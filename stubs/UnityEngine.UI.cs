// Stand-in for the engine's UI: UnityEngine.UI components, Canvas, CanvasGroup, layout groups,
// UnityEngine.Events and UnityEngine.EventSystems. Nothing is drawn; the host reads their state.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) { l(); } }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) { l(arg0); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        // Measured as if every character were half the font size wide.
        public float preferredWidth => text.Length * fontSize * 0.5f;
        /// <summary>
        /// Counts only newline-separated lines and never wraps, while Unity's Text wraps to its
        /// width when measuring.
        /// </summary>
        public float preferredHeight => fontSize * 1.2f * (text.Split('\n').Length);
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Empty here, so a press changes no look; Unity's Selectable moves to its pressed
        /// transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        float current;
        public float value {
            get => current;
            set {
                var v = System.Math.Clamp(value, minValue, maxValue);
                if (v == current) { return; }
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn {
            get => on;
            set {
                if (value == on) { return; }
                on = value;
                onValueChanged.Invoke(value);
            }
        }
        public void SetIsOnWithoutNotify(bool value) => on = value;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int current;
        public int value {
            get => current;
            set {
                var v = System.Math.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
                if (v == current) { return; }
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        float factor = 1f;
        void Awake() { scaleFactor = factor; }
        // The root canvas spans the screen in units of the scale factor.
        public float scaleFactor {
            get => factor;
            set {
                factor = value;
                GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height) / value;
            }
        }
    }

    public class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childControlWidth, childControlHeight, childForceExpandWidth, childForceExpandHeight;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
