/*
 * Pointer input on a UI object, handed to one callback as GameEventTriggerType values: PointerDown,
 * Press every frame while held, PointerUp and PointerClick, each with the message given when the
 * callback was set. A click also sets ExecuteCallBackState, which the tutorial waits on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class XPointEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public delegate void PointEventCallBack(GameEventTriggerType eventtype, object message, PointerEventData eventData);

    /// <summary>
    /// Set to true after every click handled here; the guide clears it and waits for it, and code
    /// that reacts to clicks by other means sets it itself.
    /// </summary>
    public static bool ExecuteCallBackState { get; set; }

    private PointEventCallBack CallBack;
    private object Message;
    private bool bPressState;
    private PointerEventData PressEventData;

    /// <summary>
    /// Gives the object an XPointEvent (or uses the one it has) and sets its callback and message,
    /// replacing any set before.
    /// </summary>
    public static void AutoAddListener(GameObject Target, PointEventCallBack CurCallBack, object CurMessage = null)
    {
        XPointEvent CurPointEvent = Target.GetComponent<XPointEvent>();
        if (CurPointEvent == null)
        {
            CurPointEvent = Target.AddComponent<XPointEvent>();
        }
        CurPointEvent.CallBack = CurCallBack;
        CurPointEvent.Message = CurMessage;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        bPressState = true;
        PressEventData = eventData;
        Report(GameEventTriggerType.PointerDown, eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        bPressState = false;
        Report(GameEventTriggerType.PointerUp, eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Report(GameEventTriggerType.PointerClick, eventData);
        ExecuteCallBackState = true;
    }

    private void Update()
    {
        if (bPressState)
        {
            Report(GameEventTriggerType.Press, PressEventData);
        }
    }

    /// <summary>
    /// A hidden object gets no pointer up, so hiding it ends the hold.
    /// </summary>
    private void OnDisable()
    {
        bPressState = false;
    }

    private void Report(GameEventTriggerType EventType, PointerEventData eventData)
    {
        if (CallBack != null)
        {
            CallBack(EventType, Message, eventData);
        }
    }
}
