/// <summary>
/// Camera-wide rendering state: the night mode of the "by night" condition.
/// </summary>
public static class CameraManager
{
    /// <summary>
    /// Static, so it stays set across scenes until assigned again.
    /// </summary>
    public static bool NightMode { get; set; }
}
