// Stand-in for the engine's immediate-mode GUI (UnityEngine): nothing is drawn; each GUI.Label's
// text is recorded in Host.GuiLabels, and GUIStyle estimates text sizes from the text and font
// size. Not the engine's code.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize = 14;
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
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
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text ?? ""; }
        public static GUIContent none => new GUIContent("");
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText = true;
        public TextClipping clipping;
        public Font font;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            richText = other.richText; clipping = other.clipping; font = other.font;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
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
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle { alignment = TextAnchor.MiddleCenter };
        public Font font;
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static int depth;
        public static bool enabled = true;
        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Label(Rect r, string text) => Host.GuiLabels.Add(text ?? "");
        public static void Label(Rect r, string text, GUIStyle style) => Host.GuiLabels.Add(text ?? "");
        public static void Label(Rect r, GUIContent content) => Host.GuiLabels.Add(content?.text ?? "");
        public static void Label(Rect r, GUIContent content, GUIStyle style) => Host.GuiLabels.Add(content?.text ?? "");
        public static void Box(Rect r, string text) => Host.GuiLabels.Add(text ?? "");
        public static void Box(Rect r, string text, GUIStyle style) => Host.GuiLabels.Add(text ?? "");
        public static bool Button(Rect r, string text) { Host.GuiLabels.Add(text ?? ""); return false; }
        public static void DrawTexture(Rect r, Texture t) { }
        public static void DrawTexture(Rect r, Texture t, ScaleMode mode) { }
    }
}
