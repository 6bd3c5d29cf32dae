/*
 * The payload of a joystick event: the knob's direction and how far it is pushed.
 */
using System;
using UnityEngine;

public class JoyStickArgs : EventArgs
{
    /// <summary>
    /// Unit direction of the knob from the centre.
    /// </summary>
    public readonly Vector3 Direction;

    /// <summary>
    /// Knob distance over the radius, 0 at the centre to 1 at the edge.
    /// </summary>
    public readonly float Scale;

    public JoyStickArgs(Vector3 dir, float scale)
    {
        Direction = dir;
        Scale = scale;
    }
}
