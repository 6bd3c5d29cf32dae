// Stand-in for the Unity engine's Input and Physics hit test, and the host's pointer driver: taps, holds, drags and pinches.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly List<Touch> s_Touches = new List<Touch>();

        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        /// <summary>The last pointer position the host gave.</summary>
        public static Vector3 mousePosition { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>The renderer's hit test stand-in: the world object the host is tapping, and nothing else.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            GameObject target = StubEngine.s_WorldTarget;
            if (target == null || !target.activeInHierarchy) return new RaycastHit[0];
            Collider c = target.GetComponent<Collider>() ?? target.AddComponent<BoxCollider>();
            return new[] { new RaycastHit { collider = c } };
        }
    }

    public static partial class StubEngine
    {
        internal static GameObject s_WorldTarget;
        /// <summary>What EventSystem.RaycastAll reports while a tap or hold is on (else the screen-covering handler).</summary>
        internal static GameObject s_PointerTarget;
        static GameObject s_Pressed;
        static readonly List<GameObject> s_Handlers = new List<GameObject>();
        const float GestureFrame = 1f / 30f;

        /// <summary>Pointer down, up and click on the target.</summary>
        public static void Tap(GameObject target)
        {
            Press(target);
            Release(target);
        }

        /// <summary>Points at the target: the hit test reports it, and the pointer goes to it (UI) or to the screen-covering handler (world).</summary>
        static GameObject Aim(GameObject target, out Vector2 at)
        {
            bool ui = IsUI(target);
            GameObject receiver = ui ? target : Background();
            s_WorldTarget = ui ? null : target;
            s_PointerTarget = receiver;
            at = ScreenPoint(target, ui);
            Input.mousePosition = at;
            return receiver;
        }

        /// <summary>Pointer down only (held); Input shows a held touch until Release.</summary>
        public static void Press(GameObject target)
        {
            s_Pressed = target;
            Vector2 at;
            GameObject receiver = Aim(target, out at);
            Input.s_Touches.Clear();
            Input.s_Touches.Add(new Touch { position = at, phase = TouchPhase.Stationary });
            s_Handlers.Clear();
            foreach (Type kind in new[] { typeof(IPointerUpHandler), typeof(IPointerClickHandler) })
                s_Handlers.Add(HandlerOf(receiver, kind));
            Execute<IPointerDownHandler>(receiver, at, h => h.OnPointerDown);
        }

        /// <summary>Pointer up, then a click if the target is the pressed one.</summary>
        public static void Release(GameObject target)
        {
            Vector2 at;
            GameObject receiver = Aim(target, out at);
            GameObject upTo = s_Pressed == target && s_Handlers.Count > 0 ? s_Handlers[0] : receiver;
            Execute<IPointerUpHandler>(upTo, at, h => h.OnPointerUp);
            if (s_Pressed == target && s_Handlers.Count > 1 && s_Handlers[1] != null && s_Handlers[1] == HandlerOf(receiver, typeof(IPointerClickHandler)))
                Execute<IPointerClickHandler>(s_Handlers[1], at, h => h.OnPointerClick);
            s_Pressed = null;
            s_Handlers.Clear();
            Input.s_Touches.Clear();
            s_WorldTarget = null;
            s_PointerTarget = null;
        }

        /// <summary>One finger from the screen's centre: Began, Moved (over four frames), Ended; the frames are run here.</summary>
        public static void Drag(float dx, float dy)
        {
            Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Vector2 step = new Vector2(dx / 4f, dy / 4f);
            for (int i = 0; i <= 5; i++)
            {
                Vector2 at = start + step * Math.Min(i, 4);
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == 5 ? TouchPhase.Ended : TouchPhase.Moved;
                SetTouches(new Touch { position = at, phase = phase });
                Frame(GestureFrame);
            }
            Input.s_Touches.Clear();
        }

        /// <summary>Two fingers about the screen's centre whose distance grows by d (shrinks if negative) over four frames; the frames are run here.</summary>
        public static void Pinch(float d)
        {
            Vector2 centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            for (int i = 0; i <= 5; i++)
            {
                float half = (200f + d * Math.Min(i, 4) / 4f) / 2f;
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == 5 ? TouchPhase.Ended : TouchPhase.Moved;
                SetTouches(new Touch { position = centre - new Vector2(half, 0f), phase = phase },
                           new Touch { position = centre + new Vector2(half, 0f), phase = phase });
                Frame(GestureFrame);
            }
            Input.s_Touches.Clear();
        }

        static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches.Clear();
            Input.s_Touches.AddRange(touches);
            Input.mousePosition = touches[0].position;
        }

        static bool IsUI(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.gameObject.GetComponents<Canvas>().Length > 0 || (t.parent == null && t.name == "Canvas_AlwaysUI")) return true;
            return false;
        }

        /// <summary>A UI object's screen point (through its canvas camera when it has one); the screen's centre for a world object.</summary>
        static Vector2 ScreenPoint(GameObject go, bool ui)
        {
            if (!ui) return new Vector2(Screen.width / 2f, Screen.height / 2f);
            Canvas canvas = go.GetComponentInParent<Canvas>();
            Vector3 p = go.transform.position;
            if (canvas != null && canvas.worldCamera != null) p = canvas.worldCamera.WorldToScreenPoint(p);
            return new Vector2(p.x, p.y);
        }

        /// <summary>The object itself or its nearest ancestor with an enabled handler of that kind (as ExecuteEvents.GetEventHandler).</summary>
        static GameObject HandlerOf(GameObject go, Type kind)
        {
            for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (kind.IsInstanceOfType(c) && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, Vector2 at, Func<T, Action<PointerEventData>> call)
        {
            GameObject handler = HandlerOf(go, typeof(T));
            if (handler == null) return;
            PointerEventData data = new PointerEventData(EventSystem.current) { position = at };
            foreach (Component c in handler.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    try { call(h)(data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        /// <summary>The screen-covering UI handler a scene has behind every widget: among active objects under the
        /// canvases with an enabled pointer down/up handler (not a Selectable), the one nearest a canvas root, last sibling among equals.</summary>
        internal static GameObject Background()
        {
            GameObject best = null;
            int bestDepth = int.MaxValue;
            foreach (GameObject root in Roots())
                if (root.activeInHierarchy) SearchBackground(root.transform, IsUI(root), 0, ref best, ref bestDepth);
            return best;
        }

        static bool IsSelectable(Component c)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
                if (t.Name == "Selectable") return true;
            return false;
        }

        static void SearchBackground(Transform t, bool underCanvas, int depth, ref GameObject best, ref int bestDepth)
        {
            if (!t.gameObject.activeSelf) return;
            underCanvas = underCanvas || t.gameObject.GetComponents<Canvas>().Length > 0;
            if (underCanvas && depth <= bestDepth)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if ((c is IPointerDownHandler || c is IPointerUpHandler) && !IsSelectable(c) && (!(c is Behaviour b) || b.enabled))
                    {
                        best = t.gameObject;
                        bestDepth = depth;
                        break;
                    }
            foreach (Transform child in t.m_Children)
                SearchBackground(child, underCanvas, depth + 1, ref best, ref bestDepth);
        }
    }
}
