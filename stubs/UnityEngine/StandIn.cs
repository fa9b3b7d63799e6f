// Stand-in for the Unity engine: the host-side controls (stand-in only; Unity has no such class).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static partial class StandIn
    {
        // stand-in only: one frame is this much unscaled time.
        public const float FrameStep = 1f / 30f;

        // stand-in only: builds the scene; SceneManager.LoadScene calls it after clearing the world.
        public static Action SceneBuilder;

        // stand-in only: every Debug.Log/LogWarning/LogError message ("[warning] ", "[error] " prefixed).
        public static readonly List<string> Log = new List<string>();

        // stand-in only: the name of every clip started (AudioSource.Play/PlayOneShot/PlayClipAtPoint).
        public static readonly List<string> Sounds = new List<string>();

        // stand-in only: set by Application.Quit.
        public static bool QuitRequested;

        static string persistentDataPath;

        // stand-in only: the folder behind Application.persistentDataPath (created when read).
        public static string PersistentDataPath
        {
            get
            {
                persistentDataPath ??= Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set { persistentDataPath = value; }
        }

        // stand-in only: runs one frame: time, physics bodies, Start, Update, coroutines, LateUpdate,
        // OnGUI, end-of-frame destruction, a pending scene load, then per-frame input is cleared.
        public static void Frame() => World.Frame();

        // stand-in only: destroys every object (OnDestroy is sent), clears input, log, sounds and time.
        public static void Reset()
        {
            World.DestroyAll();
            World.pendingSceneLoad = null;
            SceneManagement.SceneManager.activeIndex = 0;
            SceneManagement.SceneManager.ClearSceneLoaded();
            Input.Clear();
            Time.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            AudioListener.volume = 1f;
            QuitRequested = false;
            Log.Clear();
            Sounds.Clear();
            OnReset();
        }

        static partial void OnReset();

        // stand-in only: runs the [RuntimeInitializeOnLoadMethod(AfterSceneLoad)] methods of the game's assemblies, once after
        // the first scene is built, as a player start does.
        public static void RunAfterSceneLoad() => World.RunAfterSceneLoad();

        // stand-in only: input for the next frame. Mouse buttons are KeyCode.Mouse0..Mouse6.
        public static void KeyDown(KeyCode k) => Input.Press(k);
        public static void KeyUp(KeyCode k) => Input.Release(k);
        public static void MouseMove(float dx, float dy) => Input.Move(dx, dy);
        public static void Scroll(float delta) => Input.AddScroll(delta);

        // stand-in only: makes the object a prefab asset, kept outside the scene: no messages, not found by
        // Find*/FindGameObjectWithTag, no physics; Instantiate copies it into the scene. Children parented
        // under it and components added to it afterwards are part of the asset too (and are not awoken).
        public static void MakePrefab(GameObject go) { go.isPrefabAsset = true; }

        // stand-in only: activates the given (inactive) scene roots together, then sends Awake through all
        // of them, so that every Awake sees the whole scene, as after a Unity scene load.
        public static void ActivateScene(IEnumerable<GameObject> roots) => World.ActivateScene(roots);
    }
}
