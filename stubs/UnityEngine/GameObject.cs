// Stand-in for the Unity engine's GameObject: components, active state, tags, Find, blank placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal RectTransform m_Transform;
        internal bool m_Active = true;
        /// <summary>Came from a blank placeholder asset: Find makes missing children, GetComponent adds missing components.</summary>
        internal bool m_Placeholder;
        /// <summary>Made on lookup under a placeholder; m_Point: made as a blank point of such a node (see Transform.childCount).</summary>
        internal bool m_Made, m_Point;
        /// <summary>A loaded asset, not in the scene: never active in the hierarchy.</summary>
        internal bool m_Asset;
        /// <summary>On a root: survives scene loads.</summary>
        internal bool m_DontDestroy;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool asRoot)
        {
            this.name = name;
            // Every object, UI or not, gets a RectTransform here; Unity gives a plain Transform
            // unless the object is UI.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (asRoot) StubEngine.s_Roots.Add(this);
        }

        internal static GameObject MakePlaceholder(string name)
        {
            GameObject go = new GameObject(name);
            go.m_Placeholder = true;
            return go;
        }

        internal static GameObject MakeAsset(string name)
        {
            GameObject go = new GameObject(name, false);
            go.m_Placeholder = true;
            go.m_Asset = true;
            return go;
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted; Unity throws when the tag is not defined in the project's tag
        /// list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return m_Active; } }
        public bool activeInHierarchy
        {
            get { return !m_Destroyed && m_Active && !m_Asset && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            m_Active = value;
            StubEngine.RefreshTree(this);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            StubEngine.Register(c, true);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            if (m_Placeholder && !m_Destroyed && typeof(Component).IsAssignableFrom(type))
            {
                // Collider and Renderer are asked for by base type, so a placeholder gets a
                // BoxCollider or MeshRenderer; Unity's GetComponent never adds a component.
                Type make = type == typeof(Collider) ? typeof(BoxCollider) : type == typeof(Renderer) ? typeof(MeshRenderer) : type;
                if (!make.IsAbstract) return AddComponent(make);
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
                if (c is T t) found.Add(t);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
                foreach (Component c in t.gameObject.m_Components)
                    if (c is T found) return found;
            return default(T);
        }

        /// <summary>Finds an active object by name (or a path from a root); a name no object has gets a blank scene object.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string rootName = cut < 0 ? path : path.Substring(0, cut);
                // A root that is missing or inactive becomes a new blank placeholder root in the
                // scene, where Unity's Find would give null.
                GameObject root = StubEngine.Roots().Find(r => r.name == rootName && r.activeInHierarchy) ?? MakePlaceholder(rootName);
                Transform found = cut < 0 ? root.transform : root.transform.Find(path.Substring(cut + 1));
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            foreach (GameObject root in StubEngine.Roots())
            {
                GameObject found = FindActive(root, name);
                if (found != null) return found;
            }
            return MakePlaceholder(name);
        }

        static GameObject FindActive(GameObject go, string name)
        {
            if (!go.m_Active) return null;
            if (go.name == name) return go;
            foreach (Transform child in go.m_Transform.m_Children)
            {
                GameObject found = FindActive(child.gameObject, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A detached copy of this object, its components and its children (for Instantiate).</summary>
        internal GameObject CloneTree(Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(name, false);
            copy.tag = tag;
            copy.layer = layer;
            copy.m_Active = m_Active;
            copy.m_Placeholder = m_Placeholder;
            copy.m_Made = m_Made;
            copy.m_Point = m_Point;
            map[this] = copy;
            map[m_Transform] = copy.m_Transform;
            copy.m_Transform.CopyValues(m_Transform);
            foreach (Component c in m_Components)
            {
                if (c is Transform) continue;
                Component cc = (Component)c.ShallowCopy();
                cc.m_GameObject = copy;
                cc.ResetEngineState();
                copy.m_Components.Add(cc);
                map[c] = cc;
                StubEngine.Register(cc, false);
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                GameObject cc = child.gameObject.CloneTree(map);
                cc.m_Transform.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return copy;
        }
    }
}
