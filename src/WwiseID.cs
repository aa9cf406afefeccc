/// <summary>
/// Wwise event ids posted through AudioHelpers.PlaySound. A Wwise id is the 32-bit FNV-1 hash of the
/// lower-case event name (given in the comment beside each value).
/// </summary>
public static class WwiseID
{
    /// <summary>
    /// Each value must equal the hash of the name beside it. Changing one without the other posts a
    /// different event, and the compiler cannot catch it.
    /// </summary>
    public const uint PLAY_BUY_ITEM_FAIL = 3212073643U; // "play_buy_item_fail"
    public const uint PLAY_CHARACTER_APPEARS = 2308557124U; // "play_character_appears"
    public const uint PLAY_CHARACTER_LAUNCH = 122456623U; // "play_character_launch"
    public const uint PLAY_DELETE_PROFILE = 531102397U; // "play_delete_profile"
    public const uint PLAY_DELETE_PROFILE_JAUGE = 2664038288U; // "play_delete_profile_jauge"
    public const uint PLAY_NEWLEADER = 1100784955U; // "play_newleader"
    public const uint PLAY_SFX_CHARACTER_SWITCH = 2710837266U; // "play_sfx_character_switch"
    public const uint PLAY_UI_BACK = 1386224142U; // "play_ui_back"
    public const uint PLAY_UI_CREATENAME = 2313033458U; // "play_ui_createname"
    /// <summary>
    /// Posted by WaitInput for every up, down, left and right menu move.
    /// </summary>
    public const uint PLAY_UI_MOVESELECT = 1316852924U; // "play_ui_moveselect"
    public const uint PLAY_UI_VALIDATE = 144464209U; // "play_ui_validate"
    public const uint PLAY_WEAPON_EJECT = 1904642992U; // "play_weapon_eject"
}
