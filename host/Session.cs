// The start, doing Unity's part: runs the frame loop and turns typed command lines into keyboard and
// mouse input, then prints the game's log lines and the sounds that started.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Host
{
    public class Session
    {
        private static readonly Regex RichText = new Regex("</?(b|i|color|size)(=[^>]*)?>");
        private readonly TextWriter output;

        public Session(TextWriter output)
        {
            this.output = output;
        }

        /// <summary>
        /// Loads the game scene as a player start would, and runs its first frame.
        /// </summary>
        public void Start()
        {
            StandIn.Reset();
            StandIn.SceneBuilder = SceneBuilder.Build;
            SceneBuilder.Build();
            StandIn.RunAfterSceneLoad();
            StandIn.Frame();
            Flush();
        }

        /// <summary>
        /// Runs one command line; returns false when the session ends.
        /// </summary>
        public bool Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;

            switch (parts[0].ToLowerInvariant())
            {
                case "wait":
                    Run(Number(arg));
                    break;
                case "press":
                    KeyCode key = Key(arg);
                    StandIn.KeyDown(key);
                    StandIn.Frame();
                    StandIn.KeyUp(key);
                    StandIn.Frame();
                    break;
                case "hold":
                    string[] held = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    KeyCode heldKey = Key(held[0]);
                    StandIn.KeyDown(heldKey);
                    Run(held.Length > 1 ? Number(held[1]) : StandIn.FrameStep);
                    StandIn.KeyUp(heldKey);
                    StandIn.Frame();
                    break;
                case "mouse":
                    string[] delta = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    StandIn.MouseMove(Number(delta[0]), delta.Length > 1 ? Number(delta[1]) : 0f);
                    StandIn.Frame();
                    break;
                case "scroll":
                    StandIn.Scroll(Number(arg));
                    StandIn.Frame();
                    break;
                case "click":
                    StandIn.Click(arg);
                    StandIn.Frame();
                    if (!StandIn.LastClickMatched) output.WriteLine($"(no button \"{arg}\" on screen)");
                    break;
                case "slide":
                    string[] slide = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    int slider = int.TryParse(slide.Length > 0 ? slide[0] : string.Empty, out int n) ? n : 0;
                    StandIn.Slide(slider, slide.Length > 1 ? Number(slide[1]) : 0f);
                    StandIn.Frame();
                    if (!StandIn.LastSlideMatched) output.WriteLine($"(no slider {slider} on screen)");
                    break;
                case "look":
                    Look(arg);
                    break;
                case "screen":
                    foreach (string shown in StandIn.Screen) output.WriteLine("| " + shown);
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine($"(unknown command \"{parts[0]}\": wait, press, hold, mouse, scroll, click, slide, look, screen, quit)");
                    break;
            }

            Flush();
            return !StandIn.QuitRequested;
        }

        private void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / StandIn.FrameStep));
            for (int i = 0; i < frames && !StandIn.QuitRequested; i++)
            {
                StandIn.Frame();
            }
        }

        /// <summary>
        /// Turns the view onto the named object by moving the mouse, a frame at a time, as a
        /// player's hand would, until the object sits under the crosshair.
        /// </summary>
        private void Look(string name)
        {
            Transform target = null;
            foreach (Transform candidate in UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsSortMode.None))
            {
                if (candidate.name == name) target = candidate;
            }
            Camera view = Camera.main;
            if (target == null || view == null)
            {
                output.WriteLine($"(no object \"{name}\" to look at)");
                return;
            }

            Vector3 point = target.position;

            // A first small move tells how far the view turns per unit of mouse motion. Turns are read
            // off the view's root (the body turns, the head only pitches), which camera shake leaves
            // alone.
            Transform body = view.transform.root;
            float yawBefore = body.eulerAngles.y;
            StandIn.MouseMove(1f, 0f);
            StandIn.Frame();
            float gain = Mathf.DeltaAngle(yawBefore, body.eulerAngles.y);
            if (Mathf.Abs(gain) < 0.01f)
            {
                output.WriteLine("(the view does not turn: the cursor is not locked to the game)");
                return;
            }

            for (int i = 0; i < 10; i++)
            {
                Vector3 direction = point - view.transform.position;
                float yawError = Mathf.DeltaAngle(body.eulerAngles.y, Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg);
                float pitchError = Mathf.DeltaAngle(view.transform.eulerAngles.x, -Mathf.Atan2(direction.y, new Vector2(direction.x, direction.z).magnitude) * Mathf.Rad2Deg);
                if (Mathf.Abs(yawError) < 0.2f && Mathf.Abs(pitchError) < 0.2f) return;

                StandIn.MouseMove(yawError / gain, -pitchError / gain);
                StandIn.Frame();
            }
        }

        private void Flush()
        {
            foreach (string log in StandIn.Log) output.WriteLine("[log] " + RichText.Replace(log, string.Empty));
            foreach (string sound in StandIn.Sounds) output.WriteLine("[sound] " + sound);
            StandIn.Log.Clear();
            StandIn.Sounds.Clear();
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name.Trim(), true);
        }
    }
}
