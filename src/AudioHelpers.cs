using UnityEngine;

/// <summary>
/// Sound through Wwise: events posted on game objects and global RTPC values.
/// </summary>
public static class AudioHelpers
{
    public static void PlaySound(uint eventId, GameObject go)
    {
        // An id of 0, or a null or empty name, means no sound.
        if (eventId == 0)
            return;
        AkSoundEngine.PostEvent(eventId, go);
    }

    public static void PlaySound(string eventName, GameObject go)
    {
        if (string.IsNullOrEmpty(eventName))
            return;
        AkSoundEngine.PostEvent(eventName, go);
    }

    public static void PlayRTPC(string rtpcName, float value)
    {
        // No game object is passed, so the value is global.
        AkSoundEngine.SetRTPCValue(rtpcName, value);
    }
}
