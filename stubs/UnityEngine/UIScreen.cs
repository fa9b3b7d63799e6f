// Stand-in for the Unity engine: what the uGUI canvases show, read as text, and the host's clicks on UI.Buttons.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class UIScreen
    {
        // Every active, enabled Text whose nearest Canvas is active and enabled, canvas by canvas in hierarchy order.
        internal static void AppendTexts(List<GUIRecorder.Entry> into)
        {
            foreach (var canvas in RootCanvases())
                Walk(canvas.transform, true, t =>
                {
                    foreach (var text in t.GetComponents<Text>())
                    {
                        if (!text.enabled) continue;
                        string shown = GUIRecorder.StripTags(text.text).Trim();
                        if (shown.Length > 0) into.Add(new GUIRecorder.Entry { Kind = GUIRecorder.Kind.UIText, Caption = GUIRecorder.Normalize(text.text), Shown = shown });
                    }
                });
        }

        // Invokes the onClick of the first live, interactable Button whose own or child Text matches (exact beats contains).
        internal static bool ClickButton(string wanted)
        {
            var buttons = new List<(Button button, List<string> captions)>();
            foreach (var canvas in RootCanvases())
                Walk(canvas.transform, true, t =>
                {
                    foreach (var button in t.GetComponents<Button>())
                    {
                        if (!button.enabled || !button.interactable) continue;
                        var captions = new List<string>();
                        Walk(t, true, c =>
                        {
                            foreach (var text in c.GetComponents<Text>())
                                if (text.enabled) captions.Add(GUIRecorder.Normalize(text.text));
                        });
                        buttons.Add((button, captions));
                    }
                });
            Button hit = null;
            foreach (var (button, captions) in buttons)
                if (captions.Exists(c => GUIRecorder.IsExact(c, wanted))) { hit = button; break; }
            if (hit == null)
                foreach (var (button, captions) in buttons)
                    if (captions.Exists(c => c.Length > 0 && GUIRecorder.Contains(c, wanted))) { hit = button; break; }
            if (hit == null) return false;
            try { hit.onClick.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static List<Canvas> RootCanvases()
        {
            var roots = new List<Canvas>();
            foreach (var canvas in Object.FindObjectsByType<Canvas>(FindObjectsSortMode.InstanceID))
            {
                if (canvas == null || !canvas.isActiveAndEnabled) continue;
                bool nested = false;
                for (var p = canvas.transform.parent; p != null && !nested; p = p.parent)
                    nested = p.GetComponent<Canvas>() != null;
                // A canvas inside another is reached by walking its parent, which decides whether it shows.
                if (!nested) roots.Add(canvas);
            }
            return roots;
        }

        // Depth first over active objects, stopping at a nested canvas that is disabled.
        static void Walk(Transform t, bool isRoot, Action<Transform> visit)
        {
            if (!t.gameObject.activeSelf) return;
            if (!isRoot)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return;
            }
            visit(t);
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), false, visit);
        }
    }
}
