/// <summary>
/// Unity layer indices by name; indices 3, 6 and 7 have no entry.
/// </summary>
public enum LayerValue
{
    Default = 0,
    TransparentFX = 1,
    IgnoreRaycast = 2,
    Water = 4,
    UI = 5,
    CatchBox = 8,
    Platform = 9,
    Player = 10,
    PlayerGrabbing = 11,
    PlayerTrigger = 12,
    PhysicsTrigger = 13
}
