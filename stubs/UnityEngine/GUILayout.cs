// Stand-in for the Unity engine: IMGUI automatic layout (GUILayout); records like GUI, sizes are not computed.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static GUILayoutOption Height(float height) => new GUILayoutOption("height", height);

        public static void BeginArea(Rect screenRect) => GUIRecorder.LayoutDepth++;
        public static void BeginArea(Rect screenRect, GUIStyle style) => GUIRecorder.LayoutDepth++;
        public static void EndArea() => GUIRecorder.LayoutDepth--;
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.LayoutDepth++;
        public static void EndVertical() => GUIRecorder.LayoutDepth--;
        public static void BeginHorizontal(params GUILayoutOption[] options) => GUIRecorder.LayoutDepth++;
        public static void EndHorizontal() => GUIRecorder.LayoutDepth--;
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) => GUIRecorder.Text(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Text(text);
        public static void Box(string text, params GUILayoutOption[] options) => GUIRecorder.Text(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUIRecorder.Button(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUIRecorder.Button(text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUIRecorder.Toggle(value, text);

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
            => GUIRecorder.Slider(value, leftValue, rightValue);
    }
}
