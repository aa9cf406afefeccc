using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Per-profile statistics: parties played and won, counted at each party end once a StatsManager has woken.
/// </summary>
public class StatsManager : MonoBehaviour
{
    private const string NamesKey = "StatsProfiles";
    private const string KeyPrefix = "Stats_";
    private const string PlayedSuffix = "_PartiesPlayed";
    private const string WonSuffix = "_PartiesWon";
    private const char Separator = '\n';

    private static Dictionary<string, int> s_partiesPlayed;
    private static Dictionary<string, int> s_partiesWon;
    private static bool s_listening;

    private static Dictionary<string, int> PartiesPlayedByProfile
    {
        get
        {
            if (s_partiesPlayed == null)
                Load();
            return s_partiesPlayed;
        }
    }

    private static Dictionary<string, int> PartiesWonByProfile
    {
        get
        {
            if (s_partiesWon == null)
                Load();
            return s_partiesWon;
        }
    }

    private void Awake()
    {
        if (s_listening)
            return;
        s_listening = true;
        PartyManager.PartyEnds += OnPartyEnds;
    }

    public static int PartiesPlayed(string profileName)
    {
        return PartiesPlayedByProfile.TryGetValue(profileName, out int count) ? count : 0;
    }

    public static int PartiesWon(string profileName)
    {
        return PartiesWonByProfile.TryGetValue(profileName, out int count) ? count : 0;
    }

    /// <summary>
    /// Drops the statistics of a profile.
    /// </summary>
    public void RemoveProfile(string profileName)
    {
        PartiesPlayedByProfile.Remove(profileName);
        PartiesWonByProfile.Remove(profileName);
        PlayerPrefs.DeleteKey(KeyPrefix + profileName + PlayedSuffix);
        PlayerPrefs.DeleteKey(KeyPrefix + profileName + WonSuffix);
        Save();
        PlayerPrefs.Save();
    }

    internal static void Save()
    {
        var names = PartiesPlayedByProfile.Keys.Union(PartiesWonByProfile.Keys).ToArray();
        foreach (var name in names)
        {
            PlayerPrefs.SetInt(KeyPrefix + name + PlayedSuffix, PartiesPlayed(name));
            PlayerPrefs.SetInt(KeyPrefix + name + WonSuffix, PartiesWon(name));
        }
        PlayerPrefs.SetString(NamesKey, string.Join(Separator.ToString(), names));
    }

    internal static void Load()
    {
        s_partiesPlayed = new Dictionary<string, int>();
        s_partiesWon = new Dictionary<string, int>();
        var names = PlayerPrefs.GetString(NamesKey, string.Empty).Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var name in names)
        {
            s_partiesPlayed[name] = PlayerPrefs.GetInt(KeyPrefix + name + PlayedSuffix, 0);
            s_partiesWon[name] = PlayerPrefs.GetInt(KeyPrefix + name + WonSuffix, 0);
        }
    }

    private static void OnPartyEnds(PlayerDescriptor[] players, PlayerDescriptor[] winners)
    {
        foreach (var name in ProfileNames(players))
        {
            PartiesPlayedByProfile[name] = PartiesPlayed(name) + 1;
        }
        foreach (var name in ProfileNames(winners))
        {
            PartiesWonByProfile[name] = PartiesWon(name) + 1;
        }
    }

    private static IEnumerable<string> ProfileNames(PlayerDescriptor[] players)
    {
        if (players == null)
            return Enumerable.Empty<string>();
        return players
            .Where(p => p != null && p.PlayerCustomization != null)
            .Select(p => p.PlayerCustomization.DisplayName)
            .Where(name => name != null && ProfileManager.GetProfile(name) != null)
            .Distinct();
    }
}
