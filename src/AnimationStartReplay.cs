/*
 * Starts replay playback at state enter or exit, as Time selects. It sets the ReplayStateParameter
 * bool to true and hands the player a callback that sets it back to false. The material-based
 * replay player is used when one exists, otherwise the plain one. A sound plays when EventId is
 * not zero.
 */
using MyBox;
using UnityEngine;

/// <summary>
/// Starts the replay on enter or exit and show the replay to screen.
/// </summary>
public class AnimationStartReplay : StateMachineBehaviour
{
    public AnimationActionTime Time;

    [ReadOnly] public string ReplayStateParameter = "Replay";

    public string EventName;
    [ReadOnly] public uint EventId;

    private void ShowReplay(Animator animator)
    {
        animator.SetBool(ReplayStateParameter, true);
        // The lambda captures this animator, so the bool is cleared on the same animator that set
        // it.
        GetReplayInstance().StartReplay(() => { animator.SetBool(ReplayStateParameter, false); });
        if (EventId != 0)
            AudioHelpers.PlaySound(EventId, animator.gameObject);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            ShowReplay(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            ShowReplay(animator);
    }

    private static IReplayPlayer GetReplayInstance()
    {
        return MaterialReplayPlayer.Instance != null ? (IReplayPlayer) MaterialReplayPlayer.Instance : ReplayPlayer.Instance;
    }
}
