/*
 * Plays one of several audio events on state enter or exit, as chosen by Time, and picks the event
 * by the current value of an integer animator parameter used as an index into AudioEvents.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationPlayAudioEventInt : StateMachineBehaviour
{
    public AnimationActionTime Time;
    [ValidValues("ParameterNames")]
    public string ParameterName;
    
    [ReadOnly]
    public int ParameterNameHash;
    
    public AudioEvent[] AudioEvents; // index match ParameterName

    /// <summary>
    /// Named by the ValidValues attribute on ParameterName; it returns null.
    /// </summary>
    protected IList<string> ParameterNames()
    {
        return null;
    }

    private GlobalGameConfig Config => ScriptableObjectReferences.Instance.GlobalGameConfig;

    private void SetWwiseEvent(Animator animator)
    {
        if (!Config.AudioEnabled)
            return;
        
        // The parameter's value is the index: a value of 2 plays AudioEvents[2], and a negative
        // value or one past the array's end throws IndexOutOfRangeException.
        var audioEvent = AudioEvents[animator.GetInteger(ParameterNameHash)];
        
        // A non-zero EventId takes priority; zero falls back to the event name.
        if (audioEvent.EventId != 0)
        {
            AudioHelpers.PlaySound(audioEvent.EventId, animator.gameObject);
        }
        else
        {
            AudioHelpers.PlaySound(audioEvent.EventName, animator.gameObject);   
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
