/*
 * Caches coroutine yield instructions: each distinct duration gets one WaitForSeconds, made on its
 * first request and returned on every later one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cached yield instructions for coroutines.
/// </summary>
public static class Yielders
{
    private static readonly Dictionary<float, WaitForSeconds> s_waitForSeconds = new Dictionary<float, WaitForSeconds>();

    /// <summary>Waits one frame.</summary>
    public static object Update => null;

    public static WaitForFixedUpdate FixedUpdate { get; } = new WaitForFixedUpdate();

    public static WaitForSeconds Get(float seconds)
    {
        // Keys match exact float values, so each slightly different duration adds its own entry.
        if (!s_waitForSeconds.TryGetValue(seconds, out WaitForSeconds wait))
        {
            wait = new WaitForSeconds(seconds);
            s_waitForSeconds[seconds] = wait;
        }
        return wait;
    }
}
