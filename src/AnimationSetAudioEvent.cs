/*
 * Plays one audio event on state enter or exit, as chosen by Time, and skips it when audio is
 * disabled in the global game config.
 */
using UnityEngine;

public class AnimationSetAudioEvent : StateMachineBehaviour
{
    public AnimationActionTime Time;
    public string EventName;
    [ReadOnly]
    public uint EventId;

    private GlobalGameConfig Config => ScriptableObjectReferences.Instance.GlobalGameConfig;

    private void SetWwiseEvent(Animator animator)
    {
        if (!Config.AudioEnabled)
            return;
        
        // An EventId of zero means no id is set, so the event is played by its name instead.
        if (EventId == 0)
        {
            AudioHelpers.PlaySound(EventName, animator.gameObject);
        }
        else
        {
            AudioHelpers.PlaySound(EventId, animator.gameObject);   
        }
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
        {
            SetWwiseEvent(animator);
        }
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
        {
            SetWwiseEvent(animator);
        }
    }
}
