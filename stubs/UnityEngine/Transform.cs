// Stand-in for the Unity engine: Transform with a real parent/child hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        // Cached world values, recomputed when this transform or an ancestor changed.
        bool dirty = true;
        Vector3 worldPos, worldScale;
        Quaternion worldRot;

        public Transform() { }

        void Invalidate()
        {
            if (dirty) return;
            dirty = true;
            foreach (var c in children) c.Invalidate();
        }

        void Refresh()
        {
            if (!dirty) return;
            if (parentTr is null) { worldPos = localPos; worldRot = localRot; worldScale = localScl; }
            else
            {
                parentTr.Refresh();
                worldRot = parentTr.worldRot * localRot;
                // World scale is the per-axis product of the parent's and local scales, ignoring
                // rotation. A rotated, non-uniformly scaled parent gives no shear here, unlike
                // Unity's world matrix.
                worldScale = Vector3.Scale(parentTr.worldScale, localScl);
                worldPos = parentTr.worldPos + parentTr.worldRot * Vector3.Scale(parentTr.worldScale, localPos);
            }
            dirty = false;
        }

        // ---- local ----
        public Vector3 localPosition { get => localPos; set { localPos = value; Invalidate(); } }
        public Quaternion localRotation { get => localRot; set { localRot = value.normalized; Invalidate(); } }
        public Vector3 localScale { get => localScl; set { localScl = value; Invalidate(); } }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        // ---- world ----
        public Vector3 position
        {
            get { Refresh(); return worldPos; }
            set { localPosition = parentTr is null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { Refresh(); return worldRot; }
            set { localRotation = parentTr is null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale { get { Refresh(); return worldScale; } }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) { Refresh(); return worldPos + worldRot * Vector3.Scale(worldScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Refresh();
            Vector3 l = Quaternion.Inverse(worldRot) * (p - worldPos);
            return new Vector3(Div(l.x, worldScale.x), Div(l.y, worldScale.y), Div(l.z, worldScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void Rotate(Vector3 eulers) { localRotation = localRot * Quaternion.Euler(eulers); }

        // ---- hierarchy ----
        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.parentTr is not null) t = t.parentTr; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
            for (var t = p; t is not null; t = t.parentTr) if (ReferenceEquals(t, this)) return; // no cycles
            bool wasActive = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentTr?.children.Remove(this);
            parentTr = p is not null && !p.destroyed ? p : null;
            parentTr?.children.Add(this);
            Invalidate();
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = parentTr is null ? Vector3.one : parentTr.lossyScale;
                localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            World.ActivationChanged(go, wasActive);
        }

        internal void DetachFromParent()
        {
            parentTr?.children.Remove(this);
            parentTr = null;
            Invalidate();
        }

        // A Transform subclass replacing a plain Transform takes over its place in the hierarchy.
        internal void TakeOver(Transform old)
        {
            localPos = old.localPos; localRot = old.localRot; localScl = old.localScl;
            parentTr = old.parentTr;
            if (parentTr is not null) parentTr.children[parentTr.children.IndexOf(old)] = this;
            foreach (var c in old.children) { c.parentTr = this; children.Add(c); }
            old.children.Clear();
            old.parentTr = null;
            dirty = false;
            Invalidate();
        }

        // Links a freshly cloned child under its cloned parent (no activation handling).
        internal void Link(Transform p)
        {
            parentTr = p;
            p.children.Add(this);
            dirty = false;
            Invalidate();
        }

        internal void CopyLocal(Transform src) { localPos = src.localPos; localRot = src.localRot; localScl = src.localScl; Invalidate(); }
    }
}
