// Stand-in for the engine's UI package (UnityEngine.UI): Canvas, CanvasScaler, Graphic, Image,
// Text, Button (onClick), Slider (onValueChanged); plain values kept as set, with nothing drawn.
// Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderMode { WorldSpace = 2 }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        internal override void OnAddedInternal() => UI.Graphic.EnsureRect(gameObject);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> _listeners = new List<Action>();
        public void AddListener(Action a) => _listeners.Add(a);
        public void Invoke() { foreach (var a in _listeners.ToArray()) a(); }
    }
    public class UnityEvent<T>
    {
        readonly List<Action<T>> _listeners = new List<Action<T>>();
        public void AddListener(Action<T> a) => _listeners.Add(a);
        public void Invoke(T v) { foreach (var a in _listeners.ToArray()) a(v); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ScaleWithScreenSize = 1 }
        public enum ScreenMatchMode { MatchWidthOrHeight }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
        internal override void OnAddedInternal() => Graphic.EnsureRect(gameObject);
    }

    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
        internal override void OnAddedInternal() => EnsureRect(gameObject);
        /// <summary>UI components live on a RectTransform, as in the engine.</summary>
        internal static void EnsureRect(GameObject go)
        {
            if (go.transform is RectTransform) return;
            var old = go.transform;
            var rt = new RectTransform { gameObject = go };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt._parent = old._parent;
            if (old._parent != null) old._parent.children[old._parent.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { rt.children.Add(c); c._parent = rt; }
            go.components[0] = rt;
        }
    }

    public class Image : Graphic
    {
        public enum Type { Simple }
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor;
        public float fadeDuration;
        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f), fadeDuration = 0.1f
        };
    }
    public class Selectable : Behaviour
    {
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        internal override void OnAddedInternal() => Graphic.EnsureRect(gameObject);
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float _value;
        /// <summary>
        /// Setting minValue or maxValue here leaves value as it was, unlike Unity, whose setters
        /// clamp the current value again to the new range.
        /// </summary>
        public float minValue, maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get => _value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp(input, minValue, maxValue);
    }
}
