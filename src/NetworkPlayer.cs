/*
 * Static holder of the local user's display name, which defaults to the device name, and of a user
 * id that defaults to a fixed string, plus a constant key name.
 */
using UnityEngine;

public static class NetworkPlayer
{
    public const string UserNamePlayerPref = "UserNamePlayerPref";

    private static string _userDisplayName = SystemInfo.deviceName;
    public static string UserDisplayName
    {
        get { return _userDisplayName; }
        set { _userDisplayName = value; }
    }

    private static string _userId = "PlayerId";
    public static string UserId
    {
        get { return _userId; }
        set { _userId = value; }
    }
}
