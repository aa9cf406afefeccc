using System;

/// <summary>
/// A Wwise event: its id, or its name when the id is 0.
/// </summary>
[Serializable]
public class AudioEvent
{
    /// <summary>
    /// 0 means no id, so EventName is used. With neither set, nothing plays.
    /// </summary>
    public uint EventId;
    public string EventName;
}
