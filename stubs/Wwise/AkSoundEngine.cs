// Stand-in for the Wwise sound engine's AkSoundEngine (used by the game's own AudioHelpers): plain, in-process; not
// Audiokinetic's code. It records what is posted; nothing is heard.
// Host/test API: PostedEvents (event names, or ids as decimal text, in order), RtpcValues (last value per RTPC),
// EventPosted (raised with each posted event's name or id).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class AkSoundEngine
{
    private static uint s_nextPlayingId = 1;

    public static List<string> PostedEvents { get; } = new List<string>();

    public static Dictionary<string, float> RtpcValues { get; } = new Dictionary<string, float>();

    public static event Action<string> EventPosted;

    /// <summary>Posts an event by id; answers a playing id (never 0, Wwise's failure value).</summary>
    public static uint PostEvent(uint eventId, GameObject go) => Post(eventId.ToString(CultureInfo.InvariantCulture));

    public static uint PostEvent(string eventName, GameObject go) => Post(eventName);

    public static void SetRTPCValue(string name, float value) => RtpcValues[name] = value;

    private static uint Post(string eventName)
    {
        PostedEvents.Add(eventName);
        EventPosted?.Invoke(eventName);
        return s_nextPlayingId++;
    }
}
