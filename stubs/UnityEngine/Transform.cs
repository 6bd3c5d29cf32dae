// Stand-in for the Unity engine's Transform and RectTransform: the object hierarchy and stored positions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        /// <summary>A node made on lookup inside a world prefab placeholder (not under a Canvas) stands for a prefab node that
        /// holds its points (queue spots, seats, paths): read while empty, it gets four blank points "0".."3" (a truck seats four).</summary>
        public int childCount
        {
            get
            {
                if (m_Children.Count == 0 && HoldsPoints())
                    for (int i = 0; i < 4; i++) MakeChild(i.ToString()).gameObject.m_Point = true;
                return m_Children.Count;
            }
        }

        bool HoldsPoints()
        {
            if (!gameObject.m_Made || gameObject.m_Point) return false;
            bool inPrefab = false;
            for (Transform t = m_Parent; t != null; t = t.m_Parent)
            {
                if (t.gameObject.m_Components.Exists(c => c is Canvas)) return false;
                inPrefab |= t.gameObject.m_Placeholder && !t.gameObject.m_Made && t.m_Parent != null;
            }
            return inPrefab;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Scale(m_Parent.lossyScale, m_LocalScale); }
        }
        public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }
        public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }
        public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
                if (t == this) throw new InvalidOperationException("Cannot parent " + name + " under its own child.");
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_LocalScale = p == null ? ws : Divide(ws, p.lossyScale);
            }
            StubEngine.RefreshTree(gameObject);
        }

        /// <summary>Moves this object under p (the scene root when null), no lifecycle calls.</summary>
        internal void Attach(Transform p)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else StubEngine.s_Roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else
            {
                gameObject.m_DontDestroy = false;
                StubEngine.s_Roots.Add(gameObject);
            }
        }

        /// <summary>The child at index; a placeholder makes the children it lacks (named by index).</summary>
        public Transform GetChild(int index)
        {
            while (gameObject.m_Placeholder && index >= m_Children.Count) MakeChild(m_Children.Count.ToString());
            // Unity throws UnityException for an out-of-range index, while this stub throws
            // ArgumentOutOfRangeException with the same message, so a catch written for one does
            // not match the other.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return m_Children[index];
        }

        /// <summary>The child at the path "a/b/c", active or not; under a placeholder, a missing child is made blank.</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = cur.m_Children.Find(c => c.name == part);
                if (next == null && cur.gameObject.m_Placeholder) next = cur.MakeChild(part);
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        Transform MakeChild(string childName)
        {
            GameObject child = GameObject.MakePlaceholder(childName);
            child.m_Made = true;
            child.m_Transform.SetParent(this, false);
            return child.m_Transform;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                StubEngine.s_Roots.Remove(gameObject);
                StubEngine.s_Roots.Insert(Math.Max(0, Math.Min(index, StubEngine.s_Roots.Count)), gameObject);
                return;
            }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Rotates by angle degrees around axis, in local space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// Uses the world rotation times lossyScale rather than Unity's full local-to-world matrix,
        /// so under a rotated parent with non-uniform scale the result can differ from Unity, which
        /// keeps the skew.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { return Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale); }

        /// <summary>The children at the time of the call; a placeholder with none gets one blank child "0" (its points, slots...).</summary>
        public IEnumerator GetEnumerator()
        {
            if (gameObject.m_Placeholder && m_Children.Count == 0) MakeChild("0");
            return m_Children.ToArray().GetEnumerator();
        }

        internal virtual void CopyValues(Transform from)
        {
            m_LocalPosition = from.m_LocalPosition;
            m_LocalRotation = from.m_LocalRotation;
            m_LocalScale = from.m_LocalScale;
        }

        static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Unity's Edge also has Bottom and its Axis also has Vertical; these lack them, so
        /// SetSizeWithCurrentAnchors only ever sets the width.
        /// </summary>
        public enum Edge { Left, Right, Top }
        public enum Axis { Horizontal }

        /// <summary>
        /// Anchors and pivot keep these defaults unless CopyValues or SetInsetAndSizeFromParentEdge
        /// changes them, since unlike Unity there is no public anchorMin, anchorMax or pivot.
        /// </summary>
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Read and written as the local x and y here, whereas Unity measures it from the anchor
        /// reference point, so the two agree only when that point is at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>Size from the parent's size and the anchors plus sizeDelta; a canvas (or a root) is the screen.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 Size()
        {
            if (m_Parent == null || Array.Exists(gameObject.m_Components.ToArray(), c => c.GetType().Name == "Canvas"))
                return new Vector2(Screen.width, Screen.height);
            Vector2 p = ((RectTransform)m_Parent).Size();
            return new Vector2(p.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            bool far = edge == Edge.Right || edge == Edge.Top;
            float anchor = far ? 1f : 0f;
            if (horizontal)
            {
                m_AnchorMin = new Vector2(anchor, m_AnchorMin.y);
                m_AnchorMax = new Vector2(anchor, m_AnchorMax.y);
                m_SizeDelta = new Vector2(size, m_SizeDelta.y);
                float x = far ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x;
                anchoredPosition = new Vector2(x, anchoredPosition.y);
            }
            else
            {
                m_AnchorMin = new Vector2(m_AnchorMin.x, anchor);
                m_AnchorMax = new Vector2(m_AnchorMax.x, anchor);
                m_SizeDelta = new Vector2(m_SizeDelta.x, size);
                float y = far ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y;
                anchoredPosition = new Vector2(anchoredPosition.x, y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 p = m_Parent == null ? new Vector2(Screen.width, Screen.height) : ((RectTransform)m_Parent).Size();
            m_SizeDelta = new Vector2(size - p.x * (m_AnchorMax.x - m_AnchorMin.x), m_SizeDelta.y);
        }

        internal override void CopyValues(Transform from)
        {
            base.CopyValues(from);
            RectTransform r = (RectTransform)from;
            m_SizeDelta = r.m_SizeDelta;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_Pivot = r.m_Pivot;
        }
    }
}
