// Stand-in for the Unity engine: IMGUI styles, skin, layout options and the current GUI event.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyleState
    {
        public Color textColor = Color.black;

        internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor };
    }

    public class GUIStyle
    {
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool richText = true;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            richText = other.richText;
            wordWrap = other.wordWrap;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onHover = other.onHover.Copy();
        }
    }

    public class GUISkin
    {
        public GUIStyle label = Make(TextAnchor.UpperLeft, true);
        public GUIStyle box = Make(TextAnchor.UpperCenter, false);
        public GUIStyle button = Make(TextAnchor.MiddleCenter, false);

        static GUIStyle Make(TextAnchor anchor, bool wrap)
        {
            var s = new GUIStyle { alignment = anchor, wordWrap = wrap };
            s.normal.textColor = s.hover.textColor = s.active.textColor = s.focused.textColor = s.onHover.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
            return s;
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string kind;
        internal readonly float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    public class Event
    {
        static readonly Event s_Current = new Event();

        // GUI coordinates: origin top-left, y downwards.
        public static Event current
        {
            get
            {
                Vector3 m = Input.mousePosition;
                s_Current.mousePosition = new Vector2(m.x, Screen.height - m.y);
                return s_Current;
            }
        }

        public Vector2 mousePosition;
    }
}
