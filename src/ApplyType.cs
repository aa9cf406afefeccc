/// <summary>
/// Picks how something is applied: multiplication, division or a function, with Multiply as the
/// zero default.
/// </summary>
public enum ApplyType
{
    Multiply,
    Divide,
    Function
}
