// Stand-in for the Unity engine: Time, Debug, Application, Resources and SceneManager.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Here it advances only once per frame, together with unscaledTime; in Unity it keeps
        /// counting real time within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = StandIn.FrameStep;
            unscaledTime += unscaledDeltaTime;
            deltaTime = unscaledDeltaTime * scale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            scale = 1f;
            deltaTime = time = timeSinceLevelLoad = unscaledDeltaTime = unscaledTime = 0f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Log.Add(message?.ToString() ?? "Null");
        /// <summary>
        /// The context is dropped here; Unity uses it to select the object in the editor when the
        /// log entry is clicked.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => StandIn.Log.Add("[warning] " + (message?.ToString() ?? "Null"));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => StandIn.Log.Add("[error] " + (message?.ToString() ?? "Null"));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => World.LogException(exception);
    }

    public static class Application
    {
        public static string persistentDataPath => StandIn.PersistentDataPath;
        /// <summary>
        /// Here this only sets a flag; Unity ends the player application.
        /// </summary>
        public static void Quit() { StandIn.QuitRequested = true; }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => World.all.OfType<T>().Where(o => !o.destroyed).ToArray();

        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var found = World.all.OfType<T>().FirstOrDefault(o => !o.destroyed && o.builtin && o.name == path);
            if (found != null) return found;
            var made = (T)Activator.CreateInstance(typeof(T), true);
            made.name = path;
            made.builtin = true;
            return made;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        internal static int activeIndex;

        // Raised after each SceneManager.LoadScene has built the new scene, before its first Start.
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseSceneLoaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        internal static void ClearSceneLoaded() => sceneLoaded = null;

        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex, name = "Scene" + activeIndex };

        // The scene is rebuilt at the end of the current frame (StandIn.SceneBuilder).
        public static void LoadScene(int sceneBuildIndex) { World.pendingSceneLoad = sceneBuildIndex; }
    }
}
