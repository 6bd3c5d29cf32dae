/// <summary>
/// Joystick input phases: press, release, long press, and begin, move and end drag.
/// </summary>
public enum JoySitckEvent
{
    JoySitck_Up,
    JoySitck_Down,
    JoySitck_LongPress,
    JoySitck_BeginDrag,
    JoySitck_MoveDrag,
    JoySitck_EndDrag
}
