/*
 * Game-wide config asset reached through the static Instance, which GameManagers assigns when it
 * first instantiates the managers; it links the gameplay globals and holds flags for game rules
 * and UI control.
 */
using MyBox;
using UnityEngine;

/// <summary>
/// Super game configuration, only changeable in editor or with special options
/// </summary>
public class GlobalGameConfig : ScriptableObject
{
    public static GlobalGameConfig Instance;

    public GameplayGlobalsConfig GameplayGlobalsConfig;

    /// <summary>
    /// True when either the sound effects volume or the music volume is nonzero; audio counts as
    /// disabled only when both are 0.
    /// </summary>
    public bool AudioEnabled => SettingsManager.SoundEffectsVolume != 0 || SettingsManager.MusicsVolume != 0;

    [Header("Game Rules")]
    public bool PlayerCanSelectSameColor;

    [Header("UI")]
    public bool AllowUIControlFromKeyboard = true;
    public bool AllowUIDirectionControlWithSticks;
    [ConditionalField(nameof(AllowUIDirectionControlWithSticks), true)]
    public bool AllowUIDirectionControlWithLeftStickOnly;
}
