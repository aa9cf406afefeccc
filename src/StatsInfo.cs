using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Statistics of all sessions: total play time and number of sessions (this one counted once, at the first use).
/// </summary>
public static class StatsInfo
{
    private const string PlayTimeKey = "PlayTime";
    private const string SessionCountKey = "SessionCount";

    /// <summary>
    /// Runs once, at the first access to any member, so the session is counted and saved only once
    /// per run.
    /// </summary>
    static StatsInfo()
    {
        Load();
        SessionCount++;
        PlayerPrefs.SetInt(SessionCountKey, SessionCount);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Play time of the previous sessions.
    /// </summary>
    public static TimeSpan PlayTimeAtStart { get; set; }

    /// <summary>
    /// Play time of all sessions, this one included (brought up to date when saved).
    /// </summary>
    public static TimeSpan PlayTime { get; set; }

    public static int SessionCount { get; set; }

    internal static void Save()
    {
        // unscaledTime counts from startup, so the total is the saved time plus this run: 3600 s
        // saved and 120 s played give 3720 s.
        PlayTime = PlayTimeAtStart.Add(TimeSpan.FromSeconds(Time.unscaledTime));
        // "R" with the invariant culture keeps the seconds exact and readable whatever the
        // player's locale.
        PlayerPrefs.SetString(PlayTimeKey, PlayTime.TotalSeconds.ToString("R", CultureInfo.InvariantCulture));
        PlayerPrefs.SetInt(SessionCountKey, SessionCount);
    }

    /// <summary>
    /// After the save was wiped: time is counted from now and this session is the first one.
    /// </summary>
    internal static void Reset()
    {
        // A negative start cancels the time already played this run: reset at unscaledTime 50, a
        // later Save at 80 gives 30 s.
        PlayTimeAtStart = TimeSpan.FromSeconds(-Time.unscaledTime);
        PlayTime = TimeSpan.Zero;
        SessionCount = 1;
        PlayerPrefs.SetInt(SessionCountKey, SessionCount);
    }

    private static void Load()
    {
        // A failed parse leaves seconds at 0, so the count starts over.
        double.TryParse(PlayerPrefs.GetString(PlayTimeKey, "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds);
        PlayTimeAtStart = TimeSpan.FromSeconds(seconds);
        PlayTime = PlayTimeAtStart;
        SessionCount = PlayerPrefs.GetInt(SessionCountKey, 0);
    }
}
