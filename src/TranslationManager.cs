using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's texts in every language, read from a tab-separated table: a header "id, language..." then one row per
/// text id. Rows whose id starts with '@' hold per-language layout factors (@FONT_SIZE_FACTOR, @LINE_SPACING_FACTOR,
/// @OFFSET_X, @OFFSET_Y); '#' starts a comment line; "\n" in a cell is a line break.
/// </summary>
public class TranslationManager : ScriptableObject
{
    public const string DefaultFileName = "translations.tsv";
    private const string FontSizeFactorId = "@FONT_SIZE_FACTOR";
    private const string LineSpacingFactorId = "@LINE_SPACING_FACTOR";
    private const string OffsetXId = "@OFFSET_X";
    private const string OffsetYId = "@OFFSET_Y";

    public static TranslationManager Instance { get; set; }

    [Tooltip("The translation table; empty = translations.tsv next to the game assembly. A relative path starts there too.")]
    public string TranslationFilePath;

    public string DefaultLanguage = "english";

    /// <summary>
    /// Keeps the original layout per Text without keeping the Text alive; the entry goes with the
    /// Text.
    /// </summary>
    private readonly ConditionalWeakTable<Text, TextLayout> _initialLayouts = new ConditionalWeakTable<Text, TextLayout>();
    private List<string> _languages;
    private Dictionary<string, string[]> _rows;
    private string _language;

    public List<string> AvailableLanguages()
    {
        EnsureLoaded();
        return new List<string>(_languages);
    }

    public void SetLanguage(string language)
    {
        EnsureLoaded();
        if (_languages.Contains(language))
        {
            _language = language;
        }
        else
        {
            // An unknown language falls back to the default one instead of failing.
            Debug.LogWarning($"Unknown language '{language}', using '{DefaultLanguage}'.");
            _language = DefaultLanguage;
        }
    }

    /// <summary>
    /// The text of <paramref name="translationId"/> in the current language (the default language's when missing);
    /// an unknown id is returned as it is.
    /// </summary>
    public string Translate(string translationId)
    {
        // Checked before loading, so an empty id never triggers a load or a warning.
        if (string.IsNullOrEmpty(translationId))
            return string.Empty;
        EnsureLoaded();
        if (!_rows.TryGetValue(translationId, out var row))
        {
            Debug.LogWarning($"No translation for '{translationId}'.");
            // An unknown id is returned unchanged, so a missing text stays visible with its id.
            return translationId;
        }
        var text = Cell(row, _language);
        if (string.IsNullOrEmpty(text))
            text = Cell(row, DefaultLanguage);
        return string.IsNullOrEmpty(text) ? translationId : text;
    }

    /// <summary>
    /// Adapts the text's font size, line spacing and position to the current language; the original values are
    /// remembered per Text.
    /// </summary>
    public void ApplyLanguage(Text text)
    {
        if (text == null)
            return;
        // A new layout holds -1 / -1 / null, so the first call stores the Text's original values.
        var layout = _initialLayouts.GetValue(text, _ => new TextLayout());
        ApplyLanguage(text, ref layout.FontSize, ref layout.LineSpacing, ref layout.Position);
    }

    /// <summary>
    /// Adapts the text's font size, line spacing and position to the current language. The first call stores the
    /// text's original values in the refs (-1 / -1 / null mean "not stored yet"); each call starts from them.
    /// </summary>
    public void ApplyLanguage(Text text, ref int initSizeFont, ref float initLineSpacing, ref Vector2? initPos)
    {
        if (text == null)
            return;
        EnsureLoaded();
        // Factors apply to the stored originals, not the current values, so repeated calls never
        // compound: size 20 with factor 1.5 gives 30 every time.
        if (initSizeFont < 0)
            initSizeFont = text.fontSize;
        if (initLineSpacing < 0)
            initLineSpacing = text.lineSpacing;
        var rectTransform = text.rectTransform;
        if (initPos == null && rectTransform != null)
            initPos = rectTransform.anchoredPosition;

        text.fontSize = Mathf.RoundToInt(initSizeFont * Factor(FontSizeFactorId, 1f));
        text.lineSpacing = initLineSpacing * Factor(LineSpacingFactorId, 1f);
        if (rectTransform != null && initPos != null)
            rectTransform.anchoredPosition = initPos.Value + new Vector2(Factor(OffsetXId, 0f), Factor(OffsetYId, 0f));
    }

    /// <summary>
    /// identity is 1 for factors and 0 for offsets; a missing row, a missing cell or an unparsable
    /// value yields it. Only the current language is read here, with no fallback to the default.
    /// </summary>
    private float Factor(string id, float identity)
    {
        if (!_rows.TryGetValue(id, out var row))
            return identity;
        var cell = Cell(row, _language);
        return float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : identity;
    }

    private string Cell(string[] row, string language)
    {
        // Column 0 holds the id, so language i is in cell i + 1; an unknown language or a short
        // row gives null.
        int index = _languages.IndexOf(language);
        return index >= 0 && index + 1 < row.Length ? row[index + 1] : null;
    }

    private void EnsureLoaded()
    {
        // Loads once; when the file is missing, the empty tables stay and no second attempt is
        // made.
        if (_rows != null)
            return;
        _rows = new Dictionary<string, string[]>();
        _languages = new List<string>();

        var path = ResolvePath();
        if (path == null)
        {
            Debug.LogWarning($"Translation table not found ('{TranslationFilePath}' / {DefaultFileName}): texts keep their ids.");
        }
        else
        {
            Read(File.ReadAllLines(path));
        }

        // The default language is always listed, so SetLanguage accepts it even without a table.
        if (!_languages.Contains(DefaultLanguage))
            _languages.Add(DefaultLanguage);
        if (_language == null)
            _language = DefaultLanguage;
    }

    private void Read(string[] lines)
    {
        bool header = true;
        foreach (var line in lines)
        {
            // Blank and '#' lines are skipped before the header too; the first other line is the
            // header.
            if (line.Trim().Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                continue;
            var cells = line.Split('\t');
            if (header)
            {
                header = false;
                for (int i = 1; i < cells.Length; i++)
                {
                    _languages.Add(cells[i].Trim());
                }
                continue;
            }
            for (int i = 1; i < cells.Length; i++)
            {
                // A literal backslash-n in a cell becomes a line break; the id cell is left as it
                // is.
                cells[i] = cells[i].Replace("\\n", "\n");
            }
            // A repeated id replaces the earlier row.
            _rows[cells[0].Trim()] = cells;
        }
    }

    private string ResolvePath()
    {
        // The assembly directory is tried first, then AppContext.BaseDirectory; the first existing
        // file wins. Path.Combine returns an absolute TranslationFilePath unchanged.
        var assemblyDirectory = Path.GetDirectoryName(typeof(TranslationManager).Assembly.Location);
        var candidates = new List<string>();
        foreach (var directory in new[] { assemblyDirectory, AppContext.BaseDirectory })
        {
            if (string.IsNullOrEmpty(directory))
                continue;
            candidates.Add(string.IsNullOrEmpty(TranslationFilePath)
                ? Path.Combine(directory, DefaultFileName)
                : Path.Combine(directory, TranslationFilePath));
        }
        return candidates.Find(File.Exists);
    }

    private class TextLayout
    {
        public int FontSize = -1;
        public float LineSpacing = -1f;
        public Vector2? Position;
    }
}
