// Stand-in for the Unity engine's EventSystems: the event system, pointer event data, raycast results and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult { }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;

        /// <summary>The scene's event system; a blank one is made on first use if there is none.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        /// <summary>The renderer's hit test stand-in: the object under the host's tap or hold, else the screen-covering UI handler.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject hit = StubEngine.s_PointerTarget ?? StubEngine.Background();
            if (hit != null) raycastResults.Add(new RaycastResult());
        }
    }
}
