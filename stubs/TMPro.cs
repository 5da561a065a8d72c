// Stand-in for the TextMeshPro package (TMPro): text components that keep their text and style as
// set, and a dropdown that keeps its value. Nothing is drawn. Not the package's code.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum FontStyles { Bold = 1 }
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258,
        BottomRight = 1028
    }

    public abstract class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public FontStyles fontStyle;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public float outlineWidth;
        public Color32 outlineColor = new Color32(0, 0, 0, 255);
    }
    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEngine.Events.UnityEvent<int> { }
        int _value;
        public List<OptionData> options = new List<OptionData>();

        public DropdownEvent onValueChanged = new DropdownEvent();
        public int value
        {
            get => _value;
            set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); }
        }
        public void AddOptions(List<string> o) { foreach (var s in o) options.Add(new OptionData(s)); }

    }
}
