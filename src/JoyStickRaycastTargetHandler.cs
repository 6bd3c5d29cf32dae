/*
 * Declares a callback that receives a Unity UI Image passed as raycastTarget.
 */
using UnityEngine.UI;

public delegate void JoyStickRaycastTargetHandler(Image raycastTarget);
