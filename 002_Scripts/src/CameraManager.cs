using System;

/// <summary>
/// Camera-wide rendering state: the night mode of the "by night" condition.
/// </summary>
public static class CameraManager
{
    private static bool s_nightMode;

    /// <summary>
    /// Raised with the new value when the night mode changes (cameras and lights react to it).
    /// </summary>
    public static event Action<bool> NightModeChanged;

    public static bool NightMode
    {
        get => s_nightMode;
        set
        {
            if (s_nightMode == value)
                return;
            s_nightMode = value;
            NightModeChanged?.Invoke(value);
        }
    }
}
