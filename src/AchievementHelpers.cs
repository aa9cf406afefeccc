/*
 * Wraps Steam achievement calls so callers pass an Achievement enum value, which is turned into
 * its name string before SteamUserStats sees it. Unlocking logs either a success or an error line.
 * Reading returns Steam's success flag and passes the achieved state back through an out
 * parameter.
 */
using System.Linq;
using Steamworks;
using UnityEngine;


    public static class AchievementHelpers
    {
        /// <summary>
        /// Name of every Achievement member as a string, in enum order, in the same form the Steam
        /// calls receive.
        /// </summary>
        public static readonly string[] AchievementsArray = typeof(Achievement)
            .GetEnumValues()
            .ToEnumerable<Achievement>()
            .Select(e => e.ToString())
            .ToArray();

        public static void SetAchievement(Achievement achivement)
        {
            SetAchievement(achivement.ToString());
        }

        private static void SetAchievement(string achievement)
        {
            // A false result from Steam is only logged as an error and is not retried.
            if (SteamUserStats.SetAchievement(achievement))
            {
                LogHelpers.Log("Congratulations! " + achievement + " unlocked!");
            }
            else
            {
                LogHelpers.LogError("Error unlocking " + achievement + ".");
            }
        }

        public static bool GetAchievement(Achievement achievement, out bool achieved)
        {
            return GetAchievement(achievement.ToString(), out achieved);
        }

        private static bool GetAchievement(string achievement, out bool achieved)
        {
            return SteamUserStats.GetAchievement(achievement, out achieved);
        }
    }
