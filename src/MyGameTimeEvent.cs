/*
 * A UnityEvent whose listeners take two int arguments.
 */
using UnityEngine;
using UnityEngine.Events;

public class MyGameTimeEvent : UnityEvent<int, int>
{
    
}
