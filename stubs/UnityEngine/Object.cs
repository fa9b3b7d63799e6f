// Stand-in for the Unity engine: Object (lifetime, null semantics, Destroy, Instantiate, Find*) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None = 0, InstanceID = 1 }

    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;       // gone: compares equal to null
        internal bool pendingDestroy;  // Destroy called; removed at the end of the frame
        internal bool builtin;         // made by Resources.GetBuiltinResource
        string objName;

        public Object() { World.all.Add(this); }

        public virtual string name
        {
            get { return objName ?? ""; }
            set { objName = value; }
        }

        public int GetInstanceID() => id;

        internal static bool Alive(Object o) => o is not null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = !Alive(a), bn = !Alive(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);
        public override int GetHashCode() => id;
        public override string ToString() => $"{name} ({GetType().FullName})";

        // ---- destruction ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) { World.delayedDestroys.Add((obj, Time.time + t)); return; }
            World.MarkForDestroy(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj)) World.DestroyNow(obj);
        }

        // ---- cloning ----
        public static T Instantiate<T>(T original) where T : Object => (T)World.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)World.Clone(original, position, rotation, null);

        // ---- queries ----
        public static T FindFirstObjectByType<T>() where T : Object => World.Find<T>(false).FirstOrDefault();
        public static T FindAnyObjectByType<T>() where T : Object => World.Find<T>(false).FirstOrDefault();
        /// <summary>
        /// sortMode is ignored in this stub. Unity sorts the result by instance ID when
        /// FindObjectsSortMode.InstanceID is passed.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => World.Find<T>(false).ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
