// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public override string name { get => go is null ? base.name : go.name; set { if (go is null) base.name = value; else go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy || destroyed)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            World.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void StopAllCoroutines()
        {
            foreach (var co in World.coroutines) if (co.owner == this) co.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        float waitUntil;
        int lastStepFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        // Resumable in this frame's coroutine pass?
        internal bool Ready
        {
            get
            {
                if (done || lastStepFrame == Time.frameCount) return false;
                switch (wait)
                {
                    case null: return true;
                    case WaitForSeconds _: return Time.time >= waitUntil;
                    case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= waitUntil;
                    case Coroutine c: return c.done;
                    // Any other yielded value resumes on the next frame's pass here, whereas Unity
                    // waits, for example, on an AsyncOperation until it is done.
                    default: return true;
                }
            }
        }

        internal void Step()
        {
            lastStepFrame = Time.frameCount;
            wait = null;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { World.LogException(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: waitUntil = Time.time + w.seconds; break;
                    case WaitForSecondsRealtime w: waitUntil = Time.realtimeSinceStartup + w.waitTime; break;
                }
                wait = y;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }
}
