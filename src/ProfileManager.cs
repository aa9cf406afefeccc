/*
 * Keeps the list of profiles and stores it in PlayerPrefs: one key holds the profile names joined
 * by newlines, and each profile saves its own keys. Instance loads lazily on first read. Save
 * writes every profile, then the names. RemoveProfile rewrites only the names and flushes
 * PlayerPrefs to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The named player profiles, loaded from PlayerPrefs on first use.
/// </summary>
public class ProfileManager
{
    private const string ProfilesKey = "Profiles";
    private const char Separator = '\n';

    private static ProfileManager s_instance;

    public static ProfileManager Instance
    {
        get => s_instance ?? (s_instance = Load());
        set => s_instance = value;
    }

    public List<ProfileInfo> Profiles { get; set; } = new List<ProfileInfo>();

    /// <summary>
    /// The profile with this name, null when there is none.
    /// </summary>
    public static ProfileInfo GetProfile(string name)
    {
        return Instance.Profiles.FirstOrDefault(p => p.Name == name);
    }

    public void RemoveProfile(ProfileInfo profile)
    {
        Profiles.Remove(profile);
        SaveNames();
        PlayerPrefs.Save();
    }

    internal void Save()
    {
        foreach (var profile in Profiles)
        {
            profile.Save();
        }
        SaveNames();
    }

    internal static ProfileManager Load()
    {
        var names = PlayerPrefs.GetString(ProfilesKey, string.Empty).Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
        // Distinct drops repeated names, so "a\nb\na" loads two profiles. Each profile's data
        // comes from ProfileInfo.Load.
        return new ProfileManager { Profiles = names.Distinct().Select(ProfileInfo.Load).ToList() };
    }

    private void SaveNames()
    {
        PlayerPrefs.SetString(ProfilesKey, string.Join(Separator.ToString(), Profiles.Select(p => p.Name)));
    }
}
