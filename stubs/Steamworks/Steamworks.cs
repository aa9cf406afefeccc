// Stand-in for Steamworks.NET (the Steam platform service): plain, in-process; not Valve's code.
// Achievements are kept in memory; overlay requests are recorded.
// Host/test API: SteamUserStats.AchievementSet (event), SteamUserStats.Achievements (unlocked names),
// SteamUserStats.ResetAllStats(bool), SteamFriends.OverlayRequests (dialog names, in order).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> s_unlocked = new HashSet<string>();

        /// <summary>Host/test API: raised with the achievement's name each time one is set.</summary>
        public static event Action<string> AchievementSet;

        /// <summary>Host/test API: the unlocked achievements.</summary>
        public static IReadOnlyCollection<string> Achievements => s_unlocked;

        public static bool SetAchievement(string pchName)
        {
            if (string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            s_unlocked.Add(pchName);
            AchievementSet?.Invoke(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = pchName != null && s_unlocked.Contains(pchName);
            return !string.IsNullOrEmpty(pchName);
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (bAchievementsToo)
            {
                s_unlocked.Clear();
            }
            return true;
        }
    }

    public static class SteamFriends
    {
        /// <summary>Host/test API: the overlay dialogs asked for, in order.</summary>
        public static List<string> OverlayRequests { get; } = new List<string>();

        public static void ActivateGameOverlay(string pchDialog) => OverlayRequests.Add(pchDialog);
    }
}
