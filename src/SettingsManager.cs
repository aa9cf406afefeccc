using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's settings, read from and written to PlayerPrefs (kept across restarts).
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

    public static string Language
    {
        get
        {
            // With nothing stored, the default is the system's language.
            var language = PlayerPrefs.GetString(LanguageKey, SystemLanguage());
            var translations = TranslationManager.Instance;
            // A language the translations lack falls back to english; with no TranslationManager
            // the value is returned unchecked.
            return translations != null && !translations.AvailableLanguages().Contains(language) ? DefaultLanguage : language;
        }
        set
        {
            // Null or empty is stored as english.
            PlayerPrefs.SetString(LanguageKey, string.IsNullOrEmpty(value) ? DefaultLanguage : value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 0 to <see cref="MaxVolume"/>.
    /// </summary>
    public static int MusicsVolume
    {
        // Clamped on read too, so an out-of-range stored value still gives 0 to 10; the default is
        // full volume.
        get => Mathf.Clamp(PlayerPrefs.GetInt(MusicsVolumeKey, MaxVolume), 0, MaxVolume);
        set => SaveInt(MusicsVolumeKey, Mathf.Clamp(value, 0, MaxVolume));
    }

    /// <summary>
    /// 0 to <see cref="MaxVolume"/>.
    /// </summary>
    public static int SoundEffectsVolume
    {
        get => Mathf.Clamp(PlayerPrefs.GetInt(SoundEffectsVolumeKey, MaxVolume), 0, MaxVolume);
        set => SaveInt(SoundEffectsVolumeKey, Mathf.Clamp(value, 0, MaxVolume));
    }

    public static bool VibrationsEnabled
    {
        // A missing key means enabled.
        get => PlayerPrefs.GetInt(VibrationsEnabledKey, 1) != 0;
        set => SaveInt(VibrationsEnabledKey, value ? 1 : 0);
    }

    public static bool NoVibrationWhenLessThan4PlayersOnly
    {
        get => PlayerPrefs.GetInt(NoVibrationWhenLessThan4PlayersOnlyKey, 1) != 0;
        set => SaveInt(NoVibrationWhenLessThan4PlayersOnlyKey, value ? 1 : 0);
    }

    /// <summary>
    /// Vibrations forced off by the connected controllers (set again at each start, so not saved).
    /// </summary>
    public static bool VibrationsLockedOff { get; set; }

    /// <summary>
    /// Runs <paramref name="wipe"/> (a reset of the save) and writes the settings back: they are not part of the save.
    /// </summary>
    internal static void KeepAcross(Action wipe)
    {
        // Read through the getters, so the language comes back already checked and the volumes
        // clamped.
        var (language, musics, effects, vibrations, noVibration) =
            (Language, MusicsVolume, SoundEffectsVolume, VibrationsEnabled, NoVibrationWhenLessThan4PlayersOnly);
        // Every setter below calls PlayerPrefs.Save, so the restored settings are written at once.
        wipe();
        (Language, MusicsVolume, SoundEffectsVolume, VibrationsEnabled, NoVibrationWhenLessThan4PlayersOnly) =
            (language, musics, effects, vibrations, noVibration);
    }

    private static void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The language of the system's culture (the getter falls back to english when the game has not got it).
    /// </summary>
    private static string SystemLanguage()
    {
        var culture = CultureInfo.CurrentUICulture;
        // Looked up by CultureInfo.Name, which carries the region (e.g. fr-FR); a name not in the
        // table gives english.
        return LanguageUtils.LanguagesByCode.TryGetValue(culture.Name, out var language) ? language : DefaultLanguage;
    }
}
