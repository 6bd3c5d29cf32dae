// Stand-in for the Unity engine's Object: Unity's null (destroyed == null), names, Instantiate, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o == null ? m_Destroyed : ReferenceEquals(this, o); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static Object Instantiate(Object original) { return Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        /// <summary>Destroyed at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            // GameObjects and components wait for the end-of-frame pass in StubEngine.Frame, but
            // any other Object is marked destroyed at once here, while Unity delays every Destroy
            // until after the current update loop.
            if (obj is GameObject || obj is Component) StubEngine.ScheduleDestroy(obj, Time.time + t);
            else obj.m_Destroyed = true;
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject || obj is Component) StubEngine.DestroyNow(obj);
            else obj.m_Destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child target marks its topmost ancestor here, whereas Unity only accepts root
            // GameObjects and logs a warning for others.
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject root in StubEngine.Roots())
                foreach (T found in root.GetComponentsInChildren<T>()) return found;
            return null;
        }

        static Object Clone(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Every field's value carries over, private and unserialized ones included, while
                // Unity's Instantiate copies only serialized fields and leaves the rest at their
                // initial values.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                FixFields(copy, copy.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = source.CloneTree(map);
            clone.name = source.name + "(Clone)";
            foreach (object made in new List<object>(map.Values))
                if (made is Component c && !(c is Transform)) FixFields(c, c.GetType(), map);
            Transform t = clone.transform;
            t.Attach(null);
            t.position = source.transform.position;
            t.rotation = source.transform.rotation;
            StubEngine.RefreshTree(clone);
            object result;
            return map.TryGetValue(original, out result) ? (Object)result : clone;
        }

        /// <summary>Re-points the copied fields: objects inside the copied hierarchy to their copies, engine-side data, lists and
        /// [Serializable] data to copies of their own; runtime callbacks (delegates) are not copied, as in Unity.</summary>
        static void FixFields(object obj, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsValueType && f.FieldType != typeof(string))
                        f.SetValue(obj, CopyValue(f.GetValue(obj), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Delegate) return null;
            object done;
            if (map.TryGetValue(v, out done)) return done;
            if (v is Object) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                map[v] = copy;
                if (!t.GetElementType().IsValueType && a.Rank == 1)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            bool engineData = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
            bool list = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
            if (list && typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return Activator.CreateInstance(t);
            if (!engineData && !list && (t.Attributes & TypeAttributes.Serializable) == 0) return v;
            object clone = s_MemberwiseClone.Invoke(v, null);
            map[v] = clone;
            FixFields(clone, t, map);
            return clone;
        }

        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }
}
