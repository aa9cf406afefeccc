/*
 * PlayTime picks whether Start, OnEnable or only outside callers reach PlayAudioEvent, which
 * forwards the event to AudioHelpers on this game object.
 */
using UnityEngine;

/// <summary>
/// Plays its Wwise event when asked, or on Start / OnEnable.
/// </summary>
public class AudioEventPlayer : MonoBehaviour
{
    public AudioEvent AudioEvent = new AudioEvent();
    public AudioEventPlayTime PlayTime;

    private void Start()
    {
        if (PlayTime == AudioEventPlayTime.OnStart)
            PlayAudioEvent();
    }

    private void OnEnable()
    {
        if (PlayTime == AudioEventPlayTime.OnEnable)
            PlayAudioEvent();
    }

    public void PlayAudioEvent()
    {
        if (AudioEvent == null)
            return;
        // An id of 0 falls back to the name, and AudioHelpers ignores an empty name, so an event
        // with neither plays nothing.
        if (AudioEvent.EventId != 0)
            AudioHelpers.PlaySound(AudioEvent.EventId, gameObject);
        else
            AudioHelpers.PlaySound(AudioEvent.EventName, gameObject);
    }
}
