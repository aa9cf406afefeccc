/*
 * Stops the replay recorder at state enter or exit, as Time selects, or once the state has been
 * active for longer than OrAfter seconds, whichever comes first. _stopped prevents a second stop
 * within one visit. Exit also clears PartyManager.IsBetweenEndScoringAndEndParty.
 */
using UnityEngine;

/// <summary>
/// Stop recording the replay.
/// </summary>
public class AnimationStopReplayRecording : StateMachineBehaviour
{
    public AnimationActionTime Time;
    [Tooltip("In seconds")] public float OrAfter;

    private float _enterTime;
    private bool _stopped;

    private void StopRecording()
    {
        _stopped = true;
        ReplayRecorder.Instance?.StopRecording();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // UnityEngine.Time is fully qualified because the Time field hides it inside this class.
        _enterTime = UnityEngine.Time.time;
        _stopped = false;
        if (!_stopped && Time == AnimationActionTime.OnStateEnter)
            StopRecording();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!_stopped && UnityEngine.Time.time - _enterTime > OrAfter)
            StopRecording();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!_stopped && Time == AnimationActionTime.OnStateExit)
            StopRecording();
        PartyManager.IsBetweenEndScoringAndEndParty = false;
    }
}
