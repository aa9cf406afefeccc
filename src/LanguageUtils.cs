using System.Collections.Generic;

/// <summary>
/// Maps .NET culture names ("fr-FR") to the game's language names, as used by the translation table
/// ("english", "french", ...). KeyboardInfo looks in <see cref="KeyboardsByCode"/> first: there, a culture whose
/// keyboard layout is not the usual one of its language names the language whose layout it uses
/// (Belgian Dutch types on AZERTY like French, Canadian French on QWERTY like English, Swiss French on QWERTZ like German).
/// </summary>
public static class LanguageUtils
{
    /// <summary>
    /// Maps a culture to the language of its keyboard layout, not of its text: fr-CA reads French
    /// but types on an English layout.
    /// </summary>
    public static Dictionary<string, string> KeyboardsByCode = new Dictionary<string, string>
    {
        { "fr-FR", "french" },
        { "fr-BE", "french" },
        { "fr-LU", "french" },
        { "fr-MC", "french" },
        { "nl-BE", "french" },
        { "fr-CA", "english" },
        { "fr-CH", "german" },
        { "it-CH", "german" },
        { "de-CH", "german" }
    };

    /// <summary>
    /// Keys are .NET culture names matched exactly and case-sensitively, so a culture missing here,
    /// such as nl-NL, has no language. Values must match the translation table's names.
    /// </summary>
    public static Dictionary<string, string> LanguagesByCode = new Dictionary<string, string>
    {
        { "en-US", "english" },
        { "en-GB", "english" },
        { "en-AU", "english" },
        { "en-CA", "english" },
        { "en-IE", "english" },
        { "en-NZ", "english" },
        { "fr-FR", "french" },
        { "fr-BE", "french" },
        { "fr-CA", "french" },
        { "fr-CH", "french" },
        { "fr-LU", "french" },
        { "de-DE", "german" },
        { "de-AT", "german" },
        { "de-CH", "german" },
        { "de-LU", "german" },
        { "es-ES", "spanish" },
        { "es-MX", "spanish" },
        { "es-AR", "spanish" },
        { "it-IT", "italian" },
        { "it-CH", "italian" },
        { "pt-PT", "portuguese" },
        { "pt-BR", "portuguese" },
        { "ru-RU", "russian" },
        { "pl-PL", "polish" },
        { "ja-JP", "japanese" },
        { "ko-KR", "korean" },
        { "zh-CN", "chinese" },
        { "zh-TW", "chinese" }
    };
}
