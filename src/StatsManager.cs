using UnityEngine;

/// <summary>
/// Per-profile statistics beyond the profile's own (ProfileInfo: play time, favourite hero): the game keeps none.
/// </summary>
public class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Drops the statistics of a profile.
    /// </summary>
    public void RemoveProfile(string profileName)
    {
    }
}
