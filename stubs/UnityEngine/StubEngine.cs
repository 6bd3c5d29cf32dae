// Stand-in for the Unity engine's player loop: the driver the console host calls, the scene's objects, behaviour messages and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class StubEngine
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();

        /// <summary>Application.persistentDataPath (PlayerPrefs and the game's files); default: PersistentData beside the program.</summary>
        public static string PersistentDataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>One frame: Time moves, pending Starts, Update, coroutines, LateUpdate, scene activation, end-of-frame Destroys.</summary>
        public static void Frame(float realSeconds)
        {
            Time.frameCount++;
            // Unlike Unity, deltaTime is not capped by Time.maximumDeltaTime (a third of a second
            // by default), so one long real frame passes whole into Time.time, WaitForSeconds and
            // timed Destroys.
            Time.deltaTime = realSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += realSeconds;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            // This frame sends no FixedUpdate, while Unity's frame runs FixedUpdate before Update,
            // zero or more times, once for each fixed timestep that has passed.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Send(mb, "Update");
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_StartFrame != Time.frameCount) Step(c);
            s_Coroutines.RemoveAll(c => c.m_Done);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Send(mb, "LateUpdate");
            SceneManager.Tick();
            List<KeyValuePair<Object, float>> due = s_Destroys.FindAll(d => d.Value <= Time.time);
            s_Destroys.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
        }

        public static void Pause(bool paused) { SendAll("OnApplicationPause", paused); }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static void SendAll(string message, bool value)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Live && !mb.m_Destroyed) Send(mb, message, value);
        }

        /// <summary>"Root/child/grandchild" through the scene roots, active or not; null if absent (never creates).
        /// "name[n]" picks the n-th (from 0) of the children that share that name.</summary>
        public static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            GameObject cur = Roots().Find(r => r.name == parts[0]);
            for (int i = 1; i < parts.Length && cur != null; i++)
            {
                string name = parts[i];
                int n = 0, open = name.LastIndexOf('[');
                if (name.EndsWith("]") && open > 0 && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out n)) name = name.Substring(0, open);
                List<Transform> same = cur.m_Transform.m_Children.FindAll(c => c.name == name);
                Transform next = n < same.Count ? same[n] : null;
                cur = next == null ? null : next.gameObject;
            }
            return cur;
        }

        /// <summary>The scene's roots, then the DontDestroyOnLoad roots, in order.</summary>
        public static List<GameObject> Roots()
        {
            List<GameObject> list = s_Roots.FindAll(r => !r.m_DontDestroy && !r.m_Destroyed);
            list.AddRange(s_Roots.FindAll(r => r.m_DontDestroy && !r.m_Destroyed));
            return list;
        }

        /// <summary>Destroys the scene's roots (not the DontDestroyOnLoad ones), for a scene swap.</summary>
        internal static void ClearScene()
        {
            foreach (GameObject root in s_Roots.ToArray())
                if (!root.m_DontDestroy) DestroyNow(root);
        }

        // ---- behaviours ----

        internal static void Register(Component c, bool refresh)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_Behaviours.Add(mb);
            if (refresh) Refresh(mb);
        }

        /// <summary>Awake (first time active), OnEnable/OnDisable as the behaviour's active-and-enabled state changes.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            bool active = mb.m_GameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                if (mb.m_Destroyed) return;
                active = mb.m_GameObject.activeInHierarchy;
            }
            if (!active) StopCoroutines(mb, null, null);
            bool live = active && mb.m_Enabled;
            if (live == mb.m_Live) return;
            mb.m_Live = live;
            Send(mb, live ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                RefreshTree(child.gameObject);
        }

        /// <summary>Calls the behaviour's message method (public or not, declared on its class or a base) if it has one.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMessage(mb.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, args.Length == 0 ? null : args);
                if (result is IEnumerator routine && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            string key = type.FullName + ":" + message + ":" + argCount;
            MethodInfo found;
            if (s_Messages.TryGetValue(key, out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == argCount) { found = m; break; }
            s_Messages[key] = found;
            return found;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_StartFrame = Time.frameCount };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
        {
            foreach (Coroutine c in s_Coroutines)
                if (ReferenceEquals(c.m_Owner, owner) && (routine == null && handle == null || c.m_Routine == routine || c == handle))
                    c.m_Done = true;
        }

        static bool Ready(Coroutine c)
        {
            object w = c.m_Wait;
            if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
            if (w is Coroutine other) return other.m_Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        /// <summary>Resumes the coroutine if what it waits on is over, up to its next yield (nested enumerators run in place).</summary>
        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { c.m_Done = true; return; }
            if (!Ready(c)) return;
            c.m_Wait = null;
            while (c.m_Stack.Count > 0)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done) return;
                if (!more) { c.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) c.m_ResumeAt = Time.time + ws.m_Seconds;
                c.m_Wait = y;
                return;
            }
            c.m_Done = true;
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float at) { s_Destroys.Add(new KeyValuePair<Object, float>(obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                Transform p = go.m_Transform.m_Parent;
                DestroyTree(go);
                if (p != null) p.m_Children.Remove(go.m_Transform);
                else s_Roots.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            go.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Live)
                {
                    mb.m_Live = false;
                    Send(mb, "OnDisable");
                }
                if (mb.m_Awoken) Send(mb, "OnDestroy");
                StopCoroutines(mb, null, null);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }
    }
}
