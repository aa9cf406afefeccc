/*
 * Keeps the coin count and the unlocked shop item ids in PlayerPrefs, saving after each change;
 * the ids are stored as one newline-joined string and read back into a fresh set on every query.
 * SaveAll and ResetAll also drive the statistics and profile stores, and ResetAll keeps the
 * settings across the wipe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The save game in PlayerPrefs: coins, unlocked shop items, and (through <see cref="SaveAll"/>) session statistics,
/// profiles and per-profile statistics.
/// </summary>
public static class SaveManager
{
    private const string CoinsKey = "Coins";
    private const string UnlockedItemsKey = "UnlockedItems";
    private const char Separator = '\n';

    public static int Coins
    {
        get => PlayerPrefs.GetInt(CoinsKey, 0);
        set
        {
            // Negative values are stored as 0, so spending more than is held leaves 0 coins.
            PlayerPrefs.SetInt(CoinsKey, Math.Max(0, value));
            PlayerPrefs.Save();
        }
    }

    public static bool IsItemUnlocked(string itemId)
    {
        return !string.IsNullOrEmpty(itemId) && UnlockedItems().Contains(itemId);
    }

    public static void UnlockItem(string itemId)
    {
        if (string.IsNullOrEmpty(itemId))
            return;
        var items = UnlockedItems();
        // Add is false for an id already unlocked, so the string is rewritten only when it grows;
        // "a\nb" plus "c" becomes "a\nb\nc".
        if (items.Add(itemId))
        {
            PlayerPrefs.SetString(UnlockedItemsKey, string.Join(Separator.ToString(), items));
            PlayerPrefs.Save();
        }
    }

    public static int UnlockedItemCount()
    {
        return UnlockedItems().Count;
    }

    public static void SaveAll()
    {
        StatsInfo.Save();
        ProfileManager.Instance.Save();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Wipes coins, unlocks, profiles and statistics; the settings are kept.
    /// </summary>
    public static void ResetAll()
    {
        // The settings are read, every key deleted and the settings written back; only then are
        // statistics reset and profiles reloaded from the emptied prefs.
        SettingsManager.KeepAcross(PlayerPrefs.DeleteAll);
        StatsInfo.Reset();
        ProfileManager.Instance = ProfileManager.Load();
        PlayerPrefs.Save();
    }

    private static HashSet<string> UnlockedItems()
    {
        // RemoveEmptyEntries turns a missing key (empty string) into an empty set.
        return new HashSet<string>(PlayerPrefs.GetString(UnlockedItemsKey, string.Empty)
            .Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries));
    }
}
