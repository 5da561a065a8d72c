// Stand-in for the TextMeshPro package (TMPro): text components that keep their text and style as
// set, and a dropdown that keeps its value. Nothing is drawn. Not the package's code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32 }
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Midline = 4610, Justified = 520
    }
    public enum TextOverflowModes { Overflow, Ellipsis, Masking, Truncate, ScrollRect, Page, Linked }
    public class TMP_FontAsset : Object { }

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public float outlineWidth;
        public Color32 outlineColor = new Color32(0, 0, 0, 255);
        public TMP_FontAsset font;
        public bool enableWordWrapping = true, richText = true, enableAutoSizing;
        public float fontSizeMin = 18f, fontSizeMax = 72f, characterSpacing, lineSpacing;
        public TextOverflowModes overflowMode;
        public Color faceColor { get => color; set => color = value; }
        public void SetText(string t) { text = t; }
        public void ForceMeshUpdate() { }
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }
        int _value;
        public List<OptionData> options = new List<OptionData>();
        public Graphic placeholder;
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();
        public int value
        {
            get => _value;
            set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); }
        }
        public void SetValueWithoutNotify(int v) => _value = v;
        public void AddOptions(List<string> o) { foreach (var s in o) options.Add(new OptionData(s)); }
        public void ClearOptions() => options.Clear();
    }
}
