// Stand-in for the Unity engine: GameObject (components, activation, tags, primitives).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool isPrefabAsset; // stand-in only: a prefab kept outside the scene (see StandIn.CreatePrefab)
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            World.gameObjects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (tr.parent is null || tr.parent.go.activeInHierarchy);
        internal bool InScene
        {
            get { for (var t = tr; t is not null; t = t.parent) if (t.go.isPrefabAsset) return false; return true; }
        }

        internal void SetActiveRaw(bool value) { active = value; }

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            World.ActivationChanged(this, was);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) return null;
            if (type == typeof(Collider)) type = typeof(BoxCollider);
            else if (type == typeof(Renderer)) type = typeof(MeshRenderer);
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            if (type.GetCustomAttribute<DisallowMultipleComponent>(true) != null && GetComponent(type) != null)
            {
                Debug.LogError($"Can't add component '{type.Name}' to {name} because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);

            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && InScene) World.SendAwake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) World.behaviours.Add(mb);
        }

        // A RectTransform (or other Transform subclass) takes the plain Transform's place and hierarchy.
        Component ReplaceTransform(Type type)
        {
            if (tr.GetType() == type) return tr;
            var old = tr;
            var nt = (Transform)Activator.CreateInstance(type, true);
            nt.go = this;
            nt.TakeOver(old);
            components[components.IndexOf(old)] = nt;
            tr = nt;
            old.destroyed = true;
            return nt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in tr.children)
            {
                T found = child.go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (var t = tr; t is not null; t = t.parent)
            {
                if (!t.go.activeInHierarchy) continue;
                T found = t.go.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        // ---- statics ----
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in World.gameObjects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy && go.InScene) return go;
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
            }
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.Default;
            return go;
        }
    }
}
