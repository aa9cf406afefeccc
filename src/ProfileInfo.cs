using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// A named player profile: its play time and how often each hero (character colour) was picked.
/// </summary>
public class ProfileInfo
{
    private const string KeyPrefix = "Profile_";
    private const string PlayTimeSuffix = "_PlayTime";
    private const string FavoriteHeroesSuffix = "_FavoriteHeroes";

    /// <summary>
    /// Indexed by hero (character colour) index and grown on demand, so an index past the end means
    /// zero picks.
    /// </summary>
    private readonly List<int> _heroPickCounts = new List<int>();

    public ProfileInfo(string name)
    {
        Name = name;
    }

    public string Name { get; set; }

    /// <summary>
    /// Time.unscaledTime when the profile's character was selected, 0 when not playing.
    /// </summary>
    public float StartPlayingUnscaleTime { get; set; }

    public TimeSpan PlayTime { get; private set; }

    /// <summary>
    /// The most picked hero index, -1 when none was picked.
    /// </summary>
    public int FavoriteHero
    {
        get
        {
            int favorite = -1;
            for (int i = 0; i < _heroPickCounts.Count; i++)
            {
                // Strict greater-than keeps the lowest index on a tie, and a count of 0 never
                // wins; e.g. counts [2,5,5] give 1.
                if (_heroPickCounts[i] > 0 && (favorite == -1 || _heroPickCounts[i] > _heroPickCounts[favorite]))
                    favorite = i;
            }
            return favorite;
        }
    }

    public void IncrementFavoriteHero(int characterIndex)
    {
        if (characterIndex < 0)
            return;
        // Pads with zeros up to the index; e.g. index 3 on an empty list adds four zeros, then
        // counts the last one.
        while (_heroPickCounts.Count <= characterIndex)
        {
            _heroPickCounts.Add(0);
        }
        _heroPickCounts[characterIndex]++;
    }

    /// <summary>
    /// Adds the time played since <see cref="StartPlayingUnscaleTime"/> and restarts counting from now.
    /// </summary>
    public void UpdatePlayTime()
    {
        // 0 means not playing, so nothing is added.
        if (StartPlayingUnscaleTime == 0)
            return;
        float now = Time.unscaledTime;
        // Math.Max keeps a start time later than now from subtracting play time.
        PlayTime += TimeSpan.FromSeconds(Math.Max(0f, now - StartPlayingUnscaleTime));
        // Restarting from now means repeated calls never count the same interval twice.
        StartPlayingUnscaleTime = now;
    }

    /// <summary>
    /// Erases the persisted data of the profile.
    /// </summary>
    public void DeleteInfo()
    {
        PlayerPrefs.DeleteKey(KeyPrefix + Name + PlayTimeSuffix);
        PlayerPrefs.DeleteKey(KeyPrefix + Name + FavoriteHeroesSuffix);
        PlayTime = TimeSpan.Zero;
        _heroPickCounts.Clear();
    }

    internal void Save()
    {
        // "R" with the invariant culture round-trips the double with a '.' separator, so Load
        // parses it on any system locale.
        PlayerPrefs.SetString(KeyPrefix + Name + PlayTimeSuffix, PlayTime.TotalSeconds.ToString("R", CultureInfo.InvariantCulture));
        // Stored as comma-separated counts, e.g. "2,0,5".
        PlayerPrefs.SetString(KeyPrefix + Name + FavoriteHeroesSuffix, string.Join(",", _heroPickCounts));
    }

    internal static ProfileInfo Load(string name)
    {
        var profile = new ProfileInfo(name);
        // A missing or unparsable value leaves seconds at 0.
        double.TryParse(PlayerPrefs.GetString(KeyPrefix + name + PlayTimeSuffix, "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds);
        profile.PlayTime = TimeSpan.FromSeconds(seconds);
        var counts = PlayerPrefs.GetString(KeyPrefix + name + FavoriteHeroesSuffix, string.Empty);
        // Each entry that fails to parse becomes a count of 0.
        profile._heroPickCounts.AddRange(counts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(c => int.TryParse(c, NumberStyles.Integer, CultureInfo.InvariantCulture, out int count) ? count : 0));
        return profile;
    }
}
