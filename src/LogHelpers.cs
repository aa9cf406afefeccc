/*
 * Forwards messages to Unity's console as info or error entries. The error overload also passes
 * its context object to Debug.LogError.
 */
using UnityEngine;

/// <summary>
/// Thin wrappers over UnityEngine.Debug.
/// </summary>
public static class LogHelpers
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }

    public static void LogError(string message, Object context)
    {
        Debug.LogError(message, context);
    }
}
