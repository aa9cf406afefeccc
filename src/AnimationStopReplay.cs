/*
 * Stops replay playback at state enter or exit, as Time selects. It uses the material-based replay
 * player if one exists, otherwise the plain one, then plays the sound for EventId when it is not
 * zero.
 */
using MyBox;
using UnityEngine;

/// <summary>
/// Stops the replay on enter or exit.
/// </summary>
public class AnimationStopReplay : StateMachineBehaviour
{
    public AnimationActionTime Time;

    public string EventName;
    [ReadOnly] public uint EventId;

    private void StopReplay(Animator animator)
    {
        GetReplayInstance().StopReplay();
        // Zero skips the sound, so the field's default value plays nothing.
        if (EventId != 0)
            AudioHelpers.PlaySound(EventId, animator.gameObject);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            StopReplay(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            StopReplay(animator);
    }

    private static IReplayPlayer GetReplayInstance()
    {
        return MaterialReplayPlayer.Instance != null ? (IReplayPlayer) MaterialReplayPlayer.Instance : ReplayPlayer.Instance;
    }
}
