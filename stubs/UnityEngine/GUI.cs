// Stand-in for the engine's immediate-mode GUI (UnityEngine): nothing is drawn; each GUI.Label's
// text is recorded in Host.GuiLabels, and GUIStyle estimates text sizes from the text and font
// size. Not the engine's code.
namespace UnityEngine
{
    public enum TextAnchor { MiddleCenter = 4, MiddleRight, LowerRight = 8 }
    public enum FontStyle { Bold = 1, BoldAndItalic = 3 }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class GUIContent
    {
        public string text = "";
        public GUIContent(string text) { this.text = text ?? ""; }
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
        public RectOffset padding = new RectOffset();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }
        float Size => fontSize > 0 ? fontSize : 13;
        float CharWidth => Size * (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic ? 0.6f : 0.55f);
        float LineHeight => Mathf.Ceil(Size * 1.2f);
        /// <summary>Estimate: each character about 0.55 of the font size wide, lines 1.2 high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = (content?.text ?? "").Split('\n');
            int longest = 0;
            foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
            return new Vector2(Mathf.Ceil(longest * CharWidth) + padding.horizontal, lines.Length * LineHeight + padding.vertical);
        }
        /// <summary>Height of the text wrapped to width.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            float inner = Mathf.Max(1f, width - padding.horizontal);
            int perLine = Mathf.Max(1, Mathf.FloorToInt(inner / CharWidth));
            int count = 0;
            foreach (var l in (content?.text ?? "").Split('\n'))
                count += wordWrap ? Mathf.Max(1, Mathf.CeilToInt(l.Length / (float)perLine)) : 1;
            return count * LineHeight + padding.vertical;
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle { normal = { textColor = Color.white } };
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        /// <summary>
        /// Nothing is drawn; only the text is recorded, in Host.GuiLabels.
        /// </summary>
        public static void Label(Rect r, string text, GUIStyle style) => Host.GuiLabels.Add(text ?? "");
        public static void Label(Rect r, GUIContent content, GUIStyle style) => Host.GuiLabels.Add(content?.text ?? "");
        public static void DrawTexture(Rect r, Texture t) { }
    }
}
