/// <summary>
/// Picks when an audio event plays; ByScriptOnly is the zero default.
/// </summary>
public enum AudioEventPlayTime
{
    ByScriptOnly,
    OnStart,
    OnEnable,
}
