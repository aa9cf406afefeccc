/// <summary>
/// Kinds of control source, from none to local, bot, network or keyboard, with None as the zero
/// default.
/// </summary>
public enum ControlType
{
    None,
    LocalController,
    LocalBot,
    NetworkPlayer,
    LocalKeyboard
}
