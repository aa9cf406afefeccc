/*
 * Copies RoundCount into both the runtime round count of the shared round config and
 * PartyConfig.PointsNumber. This happens at enter, on every update, or at exit, as Time selects.
 */
using UnityEngine;

/// <summary>
/// Change the round count.
/// </summary>
public class AnimationSetRoundCount : StateMachineBehaviour
{
    public AnimationEffectTime Time;

    /// <summary>
    /// Round count.
    /// </summary>
    public int RoundCount;

    private void SetValue()
    {
        ScriptableObjectReferences.Instance.RoundConfig.RuntimeRoundCount = RoundCount;
        PartyConfig.PointsNumber = RoundCount;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateEnter)
            SetValue();
    }

    /// <summary>
    /// With the update timing, both values are rewritten on every frame the state stays active,
    /// overriding any change made to them in between.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateUpdate)
            SetValue();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateExit)
            SetValue();
    }
}
