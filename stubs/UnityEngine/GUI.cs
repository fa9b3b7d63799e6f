// Stand-in for the Unity engine: IMGUI drawing (GUI), recorded as text lines that make up "the screen".
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class GUI
    {
        static GUISkin s_Skin;

        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static GUISkin skin => s_Skin ??= new GUISkin();

        public static void Label(Rect position, string text) => GUIRecorder.Text(text);
        public static void Label(Rect position, string text, GUIStyle style) => GUIRecorder.Text(text);
        public static void Box(Rect position, string text) => GUIRecorder.Text(text);
        public static bool Button(Rect position, string text) => GUIRecorder.Button(text);
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }

        // Called by the frame loop around the OnGUI pass; after EndFrameRecording the frame's list is "the screen".
        internal static void BeginFrameRecording()
        {
            color = Color.white;
            enabled = true;
            GUIRecorder.Begin();
        }

        // True when the pass took the host's click; the frame loop then repaints, as Unity does after an input event.
        internal static bool EndFrameRecording() => GUIRecorder.End();
    }

    // What one frame's GUI drew, and the click the host asked for.
    internal static class GUIRecorder
    {
        internal enum Kind { Text, Button, Toggle, Slider, UIText }

        internal sealed class Entry
        {
            public Kind Kind;
            public string Caption; // tags stripped, whitespace collapsed: what a click is matched against
            public string Shown;   // the text as it appears on the screen
            public bool Clickable;
        }

        static readonly Regex s_Tags = new Regex(@"</?(b|i|color|size|material|quad)(=[^>]*)?(\s[^>]*)?>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        static readonly Regex s_Space = new Regex(@"\s+");

        static List<Entry> s_Current = new List<Entry>();
        static List<Entry> s_Last = new List<Entry>();
        static IReadOnlyList<string> s_Screen = Array.Empty<string>();
        internal static int LayoutDepth;

        static string s_Click;        // pending click text, normalized
        static string s_ClickTarget;  // the caption chosen from the last screen, if one matched there
        static bool s_ClickFired;
        internal static bool LastClickMatched;

        static int s_SlideIndex;      // pending slide: the Nth slider of the pass, from 1; 0 when none
        static float s_SlideValue;
        static bool s_SlideTaken;
        static int s_SliderCount;
        internal static bool LastSlideMatched;

        internal static IReadOnlyList<string> Screen => s_Screen;

        internal static string StripTags(string s) => string.IsNullOrEmpty(s) ? string.Empty : s_Tags.Replace(s, string.Empty);
        internal static string Normalize(string s) => s_Space.Replace(StripTags(s), " ").Trim();

        internal static bool IsExact(string caption, string text) => string.Equals(caption, text, StringComparison.OrdinalIgnoreCase);
        internal static bool Contains(string caption, string text) => caption.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;

        internal static void Begin()
        {
            s_Current = new List<Entry>();
            LayoutDepth = 0;
            s_SliderCount = 0;
        }

        internal static bool End()
        {
            if (LayoutDepth != 0)
            {
                Debug.LogError($"GUILayout: Begin/End calls unbalanced in OnGUI ({LayoutDepth} left open)");
                LayoutDepth = 0;
            }
            bool clicked = false;
            if (s_Click != null)
            {
                clicked = s_ClickFired || UIScreen.ClickButton(s_Click);
                LastClickMatched = clicked;
                s_Click = null;
                s_ClickTarget = null;
                s_ClickFired = false;
            }
            if (s_SlideIndex > 0)
            {
                clicked |= s_SlideTaken;
                LastSlideMatched = s_SlideTaken;
                s_SlideIndex = 0;
                s_SlideTaken = false;
            }
            UIScreen.AppendTexts(s_Current);

            var lines = new List<string>();
            foreach (var e in s_Current)
                foreach (var line in e.Shown.Split('\n'))
                {
                    string l = line.TrimEnd('\r', ' ', '\t');
                    if (l.Trim().Length > 0) lines.Add(l);
                }
            s_Last = s_Current;
            s_Screen = lines.AsReadOnly();
            s_Current = new List<Entry>();
            return clicked;
        }

        internal static void Reset()
        {
            s_Current = new List<Entry>();
            s_Last = new List<Entry>();
            s_Screen = Array.Empty<string>();
            s_Click = s_ClickTarget = null;
            s_ClickFired = LastClickMatched = false;
            s_SlideIndex = s_SliderCount = 0;
            s_SlideTaken = LastSlideMatched = false;
            LayoutDepth = 0;
        }

        internal static void RequestClick(string text)
        {
            string t = Normalize(text ?? string.Empty);
            LastClickMatched = false;
            s_ClickFired = false;
            s_ClickTarget = null;
            s_Click = t.Length == 0 ? null : t;
            if (s_Click == null) return;
            // Aim at what the last screen showed: an exact caption beats one that only contains the text.
            Entry best = null;
            foreach (var e in s_Last)
                if (e.Clickable && IsExact(e.Caption, t)) { best = e; break; }
            if (best == null)
                foreach (var e in s_Last)
                    if (e.Clickable && Contains(e.Caption, t)) { best = e; break; }
            s_ClickTarget = best?.Caption;
        }

        static bool TakeClick(string caption)
        {
            if (s_Click == null || s_ClickFired || caption.Length == 0) return false;
            bool hit = s_ClickTarget != null ? s_ClickTarget == caption : (IsExact(caption, s_Click) || Contains(caption, s_Click));
            if (hit) s_ClickFired = true;
            return hit;
        }

        internal static void Add(Kind kind, string caption, string shown, bool clickable)
        {
            s_Current.Add(new Entry { Kind = kind, Caption = caption, Shown = shown, Clickable = clickable });
        }

        internal static void Text(string text)
        {
            string shown = StripTags(text).Trim();
            if (shown.Length > 0) Add(Kind.Text, Normalize(text), shown, false);
        }

        internal static bool Button(string text)
        {
            string caption = Normalize(text);
            bool on = GUI.enabled;
            Add(Kind.Button, caption, on ? $"[{caption}]" : $"[{caption}] (disabled)", on);
            return on && TakeClick(caption);
        }

        internal static bool Toggle(bool value, string text)
        {
            string caption = Normalize(text);
            bool on = GUI.enabled;
            if (on && TakeClick(caption)) value = !value;
            Add(Kind.Toggle, caption, (value ? "[x] " : "[ ] ") + caption + (on ? "" : " (disabled)"), on);
            return value;
        }

        internal static void RequestSlide(int index, float value)
        {
            s_SlideIndex = Math.Max(0, index);
            s_SlideValue = value;
            s_SlideTaken = LastSlideMatched = false;
        }

        internal static float Slider(float value, float left, float right)
        {
            if (++s_SliderCount == s_SlideIndex && GUI.enabled)
            {
                value = Mathf.Clamp(s_SlideValue, Math.Min(left, right), Math.Max(left, right));
                s_SlideTaken = true;
            }
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            Add(Kind.Slider, string.Empty, string.Format(ci, "slider {0:0.###} ({1:0.###}..{2:0.###})", value, left, right), false);
            return value;
        }
    }

    public static partial class StandIn
    {
        // stand-in only: the lines the last frame showed (IMGUI first, then uGUI Text), rich-text tags stripped.
        public static IReadOnlyList<string> Screen => GUIRecorder.Screen;

        // stand-in only: the next frame's GUI.Button/GUILayout.Button (or toggle) with this caption returns true;
        // if no IMGUI control matched in that pass, the matching active UI.Button's onClick is invoked.
        public static void Click(string text) => GUIRecorder.RequestClick(text);

        // stand-in only: after the frame that followed Click, whether the click reached a button.
        public static bool LastClickMatched => GUIRecorder.LastClickMatched;

        // stand-in only: the next frame's Nth IMGUI slider (from 1, in screen order) returns VALUE, clamped to its range.
        public static void Slide(int index, float value) => GUIRecorder.RequestSlide(index, value);

        // stand-in only: after the frame that followed Slide, whether that slider was drawn.
        public static bool LastSlideMatched => GUIRecorder.LastSlideMatched;

        static partial void OnReset()
        {
            GUIRecorder.Reset();
            PlayerPrefs.Forget();
        }
    }
}
