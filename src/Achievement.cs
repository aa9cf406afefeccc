/// <summary>
/// Ten achievement identifiers, numbered zero through nine in declaration order.
/// </summary>
public enum Achievement
{
    ChaosMaster,
    LargeFamily,
    GifMeFive,
    TheATeam,
    Unbreakable,
    ShopAddict,
    ColdDish,
    KingTroll,
    DeepLearning,
    CogipSpirit,
}
