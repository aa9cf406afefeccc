/// <summary>
/// Exposes the owning Bot and lets callers change the owner's state by an integer value.
/// </summary>
public interface IBehaviorOwner
{
    Bot Bot { get; }
    void SetState(int state);
}
