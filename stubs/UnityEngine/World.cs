// Stand-in for the Unity engine: the world the engine keeps (live objects, messages, destruction, cloning, the frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<Object> all = new List<Object>();
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(Object obj, float due)> delayedDestroys = new List<(Object, float)>();
        internal static int? pendingSceneLoad;

        // ---- messages ----
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Message(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Inst).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (name == "OnTriggerEnter" ? 1 : 0));
            return messageCache[(type, name)] = m;
        }

        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Message(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, arg == null ? null : new[] { arg });
                if (r is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
        }

        internal static void LogException(Exception e)
        {
            string where = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim() ?? "";
            // Unity's Debug.LogException logs the whole exception with its full stack trace. This
            // stub instead logs a single error line holding the exception type name, the message
            // and only the first stack frame.
            Debug.LogError($"{e.GetType().Name}: {e.Message} {where}".TrimEnd());
        }

        internal static void SendAwake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
        }

        static void AwakeHierarchy(Transform t)
        {
            if (!t.go.activeInHierarchy) return;
            foreach (var c in t.go.components.ToArray()) if (t.go.activeInHierarchy) SendAwake(c);
            foreach (var child in t.children.ToArray()) AwakeHierarchy(child);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive && go.InScene) AwakeHierarchy(go.tr);
            else if (!now && wasActive) StopCoroutinesIn(go.tr);
        }

        internal static void ActivateScene(IEnumerable<GameObject> roots)
        {
            var list = roots.Where(Object.Alive).ToList();
            foreach (var go in list) go.SetActiveRaw(true);
            foreach (var go in list) if (go.activeInHierarchy && go.InScene) AwakeHierarchy(go.tr);
        }

        static void StopCoroutinesIn(Transform t)
        {
            foreach (var c in t.go.components) if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            foreach (var child in t.children) StopCoroutinesIn(child);
        }

        // A behaviour that gets Start/Update/LateUpdate/OnGUI now.
        static bool Live(MonoBehaviour mb) =>
            !mb.destroyed && !mb.pendingDestroy && mb.awoken && mb.enabled && mb.go.activeInHierarchy && mb.go.InScene;

        // ---- destruction ----
        internal static void MarkForDestroy(Object obj)
        {
            if (obj.pendingDestroy) return;
            destroyQueue.Add(obj);
            MarkPending(obj);
        }

        static void MarkPending(Object obj)
        {
            obj.pendingDestroy = true;
            if (obj is GameObject go)
            {
                foreach (var c in go.components) c.pendingDestroy = true;
                foreach (var child in go.tr.children) MarkPending(child.go);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    go.pendingDestroy = true;
                    foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                    foreach (var child in go.tr.children.ToArray()) DestroyNow(child.go);
                    go.tr.DetachFromParent();
                    go.tr.destroyed = true;
                    go.destroyed = true;
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    obj.pendingDestroy = false;
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            c.pendingDestroy = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.go.components.Remove(c);
            c.destroyed = true;
        }

        static void ProcessDestroys()
        {
            for (int i = delayedDestroys.Count - 1; i >= 0; i--)
                if (Time.time >= delayedDestroys[i].due)
                {
                    var o = delayedDestroys[i].obj;
                    delayedDestroys.RemoveAt(i);
                    if (Object.Alive(o)) MarkForDestroy(o);
                }
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyAll()
        {
            foreach (var go in gameObjects.ToArray())
                if (!go.destroyed && go.tr.parentTr is null) DestroyNow(go);
            // On a scene load this stub destroys every object still registered, including root
            // objects marked DontDestroyOnLoad. Unity keeps such objects across a single scene
            // load.
            foreach (var o in all.ToArray()) if (!o.destroyed) DestroyNow(o);
            destroyQueue.Clear();
            delayedDestroys.Clear();
            coroutines.Clear();
            Physics.ClearContacts();
            Compact();
        }

        static void Compact()
        {
            all.RemoveAll(o => o.destroyed);
            gameObjects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(o => o.destroyed);
            coroutines.RemoveAll(c => c.done);
            Physics.Compact();
        }

        // ---- queries ----
        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            Type t = typeof(T);
            if (typeof(Component).IsAssignableFrom(t))
            {
                IEnumerable<Component> source = typeof(MonoBehaviour).IsAssignableFrom(t)
                    ? behaviours : gameObjects.SelectMany(g => g.components);
                foreach (var c in source)
                    if (c is T x && !c.destroyed && c.go.InScene && (includeInactive || c.go.activeInHierarchy)) yield return x;
            }
            else if (t == typeof(GameObject))
            {
                foreach (var g in gameObjects)
                    if (g is T x && !g.destroyed && g.InScene && (includeInactive || g.activeInHierarchy)) yield return x;
            }
            else
            {
                foreach (var o in all) if (o is T x && !o.destroyed) yield return x;
            }
        }

        // ---- cloning (Instantiate) ----
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, typeof(ScriptableObject), map);
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject src = original is Component oc ? oc.go : original as GameObject;
            // This stub can clone only GameObjects, components and ScriptableObjects; any other
            // object throws NotSupportedException. Unity's Instantiate can also copy other assets,
            // such as a Material or a Mesh.
            if (src is null) throw new NotSupportedException("Instantiate of " + original.GetType().Name + " is not supported by the stand-in.");

            GameObject root = CloneTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform && sc.GetType() == typeof(Transform)))
                    CopyFields(sc, pair.Value, sc is Transform ? typeof(Transform) : typeof(Component), map);
            root.name = src.name + "(Clone)";
            if (parent is not null) root.tr.SetParent(parent, false);
            if (position.HasValue) root.tr.position = position.Value;
            if (rotation.HasValue) root.tr.rotation = rotation.Value;
            if (root.activeInHierarchy) AwakeHierarchy(root.tr);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.SetActiveRaw(src.activeSelf);
            dst.tag = src.tag;
            dst.layer = src.layer;
            if (src.tr.GetType() != typeof(Transform)) dst.AddComponent(src.tr.GetType());
            dst.tr.CopyLocal(src.tr);
            map[src] = dst;
            map[src.tr] = dst.tr;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in src.tr.children)
                CloneTree(child.go, map).tr.Link(dst.tr);
            return dst;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        // Copies instance fields declared below 'stop'. Game-declared fields follow Unity's serialization
        // rules (public or [SerializeField], not [NonSerialized]); stand-in fields are all copied.
        static void CopyFields(object src, object dst, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != stop; t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                bool game = t.Assembly != engine;
                foreach (var f in t.GetFields(Inst))
                {
                    if (f.IsLiteral) continue;
                    if (game && !IsSerialized(f)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, game));
                }
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && IsSerializableType(f.FieldType);

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            if (t.IsValueType && t.Assembly == engine) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, bool game)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    {
                        var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, game), i);
                        return copy;
                    }
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(CloneValue(e, map, game));
                        return copy;
                    }
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || t.Assembly == engine) return v;
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
                for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Inst))
                        if (!f.IsLiteral && (!game || IsSerialized(f))) f.SetValue(copy, CloneValue(f.GetValue(v), map, game));
                return copy;
            }
            return v;
        }

        // ---- frame loop ----
        internal static void Frame()
        {
            Time.Advance();
            Physics.StepBodies();

            for (int pass = 0; pass < 8; pass++)
            {
                var pending = behaviours.Where(mb => !mb.started && Live(mb)).ToArray();
                if (pending.Length == 0) break;
                foreach (var mb in pending)
                    if (!mb.started && Live(mb)) { mb.started = true; Send(mb, "Start"); }
            }

            if (Input.GetMouseButtonDown(0)) SendMouseDown();
            foreach (var mb in behaviours.ToArray()) if (mb.started && Live(mb)) Send(mb, "Update");

            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                var owner = co.owner;
                if (owner.destroyed || owner.pendingDestroy || !owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready) co.Step();
            }

            foreach (var mb in behaviours.ToArray()) if (mb.started && Live(mb)) Send(mb, "LateUpdate");

            // A click is an input event: OnGUI handles it, then a repaint pass draws what followed, as in Unity.
            for (bool clicked = true; clicked;)
            {
                GUI.BeginFrameRecording();
                try
                {
                    foreach (var mb in behaviours.ToArray()) if (mb.started && Live(mb)) Send(mb, "OnGUI");
                }
                finally { clicked = GUI.EndFrameRecording(); }
            }

            ProcessDestroys();
            if (pendingSceneLoad.HasValue)
            {
                SceneManager.activeIndex = pendingSceneLoad.Value;
                pendingSceneLoad = null;
                LoadScene();
            }
            Compact();
            Input.EndFrame();
        }

        // OnMouseDown goes to the scripts of the collider under the mouse, which stays at the view centre here.
        static void SendMouseDown()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            if (!Physics.Raycast(cam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f)), out RaycastHit hit, float.PositiveInfinity, Physics.DefaultRaycastLayers)) return;
            foreach (var mb in hit.collider.GetComponents<MonoBehaviour>()) if (mb.started && Live(mb)) Send(mb, "OnMouseDown");
        }

        internal static void LoadScene()
        {
            DestroyAll();
            Time.timeSinceLevelLoad = 0f;
            StandIn.SceneBuilder?.Invoke();
            // [RuntimeInitializeOnLoadMethod(AfterSceneLoad)] runs once, after the first scene only (the host's start).
            SceneManager.RaiseSceneLoaded();
        }

        internal static void RunAfterSceneLoad()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == engine || asm.IsDynamic || !asm.GetReferencedAssemblies().Any(a => a.Name == engine.GetName().Name)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                foreach (var type in types)
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null || a.loadType != RuntimeInitializeLoadType.AfterSceneLoad || m.GetParameters().Length != 0) continue;
                        try { m.Invoke(null, null); }
                        catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
                    }
            }
        }
    }
}
