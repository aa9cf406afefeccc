/// <summary>
/// A behavior node with start, per-frame, fixed-step and stop hooks, a settable termination flag
/// and a duration.
/// </summary>
public interface IBehaviorNode
{
    void OnStart();
    void OnUpdate();
    void OnFixedUpdate();
    void OnStop();
    bool Terminated { get; set; }
    float Duration { get; }
}
