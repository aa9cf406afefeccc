using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's settings, kept in PlayerPrefs across restarts.
/// </summary>
public static class SettingsManager
{
    public const int MaxVolume = 10;
    private const string DefaultLanguage = "english";

    private const string LanguageKey = "Language";
    private const string MusicsVolumeKey = "MusicsVolume";
    private const string SoundEffectsVolumeKey = "SoundEffectsVolume";
    private const string VibrationsEnabledKey = "VibrationsEnabled";
    private const string NoVibrationWhenLessThan4PlayersOnlyKey = "NoVibrationWhenLessThan4PlayersOnly";

    private static string s_language;
    private static int s_musicsVolume;
    private static int s_soundEffectsVolume;
    private static bool s_vibrationsEnabled;
    private static bool s_noVibrationWhenLessThan4PlayersOnly;

    static SettingsManager()
    {
        s_language = PlayerPrefs.GetString(LanguageKey, SystemLanguage());
        s_musicsVolume = Mathf.Clamp(PlayerPrefs.GetInt(MusicsVolumeKey, MaxVolume), 0, MaxVolume);
        s_soundEffectsVolume = Mathf.Clamp(PlayerPrefs.GetInt(SoundEffectsVolumeKey, MaxVolume), 0, MaxVolume);
        s_vibrationsEnabled = PlayerPrefs.GetInt(VibrationsEnabledKey, 1) != 0;
        s_noVibrationWhenLessThan4PlayersOnly = PlayerPrefs.GetInt(NoVibrationWhenLessThan4PlayersOnlyKey, 0) != 0;
    }

    public static string Language
    {
        get => s_language;
        set
        {
            s_language = string.IsNullOrEmpty(value) ? DefaultLanguage : value;
            Save();
        }
    }

    /// <summary>
    /// 0 to <see cref="MaxVolume"/>.
    /// </summary>
    public static int MusicsVolume
    {
        get => s_musicsVolume;
        set
        {
            s_musicsVolume = Mathf.Clamp(value, 0, MaxVolume);
            Save();
        }
    }

    /// <summary>
    /// 0 to <see cref="MaxVolume"/>.
    /// </summary>
    public static int SoundEffectsVolume
    {
        get => s_soundEffectsVolume;
        set
        {
            s_soundEffectsVolume = Mathf.Clamp(value, 0, MaxVolume);
            Save();
        }
    }

    public static bool VibrationsEnabled
    {
        get => s_vibrationsEnabled;
        set
        {
            s_vibrationsEnabled = value;
            Save();
        }
    }

    public static bool NoVibrationWhenLessThan4PlayersOnly
    {
        get => s_noVibrationWhenLessThan4PlayersOnly;
        set
        {
            s_noVibrationWhenLessThan4PlayersOnly = value;
            Save();
        }
    }

    /// <summary>
    /// Vibrations forced off by the connected controllers (set again at each start, so not saved).
    /// </summary>
    public static bool VibrationsLockedOff { get; set; }

    /// <summary>
    /// Writes every setting to PlayerPrefs (also after the save was wiped: settings are not part of it).
    /// </summary>
    internal static void Save()
    {
        PlayerPrefs.SetString(LanguageKey, s_language);
        PlayerPrefs.SetInt(MusicsVolumeKey, s_musicsVolume);
        PlayerPrefs.SetInt(SoundEffectsVolumeKey, s_soundEffectsVolume);
        PlayerPrefs.SetInt(VibrationsEnabledKey, s_vibrationsEnabled ? 1 : 0);
        PlayerPrefs.SetInt(NoVibrationWhenLessThan4PlayersOnlyKey, s_noVibrationWhenLessThan4PlayersOnly ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The language of the system's culture when the game has it, else english.
    /// </summary>
    private static string SystemLanguage()
    {
        var culture = CultureInfo.CurrentUICulture;
        if (!LanguageUtils.LanguagesByCode.TryGetValue(culture.Name, out var language))
            return DefaultLanguage;
        var translations = TranslationManager.Instance;
        if (translations != null && !translations.AvailableLanguages().Contains(language))
            return DefaultLanguage;
        return language;
    }
}
