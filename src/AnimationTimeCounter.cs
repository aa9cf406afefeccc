/*
 * Changes a float parameter by IncrementPerSecond per real second while the state runs, ignoring
 * time scale; the default of -1 takes a Cooldown of 2 down to 0 in two seconds, and the value is
 * not clamped.
 */
using UnityEngine;

public class AnimationTimeCounter : StateMachineBehaviour {

    public string ParameterName = "Cooldown";
    public float IncrementPerSecond = -1f;

    public override void OnStateUpdate(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {

        float value = animator.GetFloat(ParameterName);
        value += Time.unscaledDeltaTime * IncrementPerSecond;

        animator.SetFloat(ParameterName, value);
    }
}
