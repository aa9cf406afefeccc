/// <summary>
/// Implemented by objects that are notified through OnPostTeleport after a teleport.
/// </summary>
public interface IScreenLoopElement
{
    void OnPostTeleport();
}
