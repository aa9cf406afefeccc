/// <summary>
/// Names of the Wwise game parameters (RTPC) set through AudioHelpers.PlayRTPC.
/// </summary>
public static class WwiseRTPC
{
    /// <summary>
    /// Plain string names, so a misspelling shows up only at run time.
    /// </summary>
    public const string MUSIC_VOLUME = "MUSIC_VOLUME";
    public const string SFX_VOLUME = "SFX_VOLUME";
    public const string WEAPON_COUNTDOWN = "WEAPON_COUNTDOWN";
}
