/*
 * The game's log calls, passed on to the engine's log.
 */
using UnityEngine;

public static class DebugLog
{
    public static void LogError(string Message)
    {
        Debug.LogError(Message);
    }

    public static void LogWarning(string Message)
    {
        Debug.LogWarning(Message);
    }
}
