/*
 * Keeps an animator float parameter derived from another parameter on state enter, on every update
 * and on exit. The derived value is the base itself, its reciprocal, or the base mapped through a
 * curve, depending on ApplyType.
 */
using UnityEngine;

public class AnimationSpeedScaler : StateMachineBehaviour {
    [Tooltip("Name of the animator parameter to use to calculate SpeedParameter")]
    public string BaseParameter;
    public string SpeedParameter;

    public ApplyType ApplyType;

    [ConditionalField(nameof(ApplyType), ApplyType.Function)]
    public AnimationCurve ParameterFunction;

    private void SetSpeed(Animator animator, float speed) {
        animator.SetFloat(SpeedParameter, speed);
    }

    /// <summary>
    /// A base of 2 gives 2 with Multiply and 0.5 with Divide, and a float base of 0 with Divide
    /// gives infinity. Any ApplyType other than Multiply or Divide falls through to the curve.
    /// </summary>
    private float GetSpeed(Animator animator) {
        if(ApplyType == ApplyType.Multiply) return animator.GetFloat(BaseParameter);
        if (ApplyType == ApplyType.Divide) return 1 / animator.GetFloat(BaseParameter);
        return ParameterFunction.Evaluate(animator.GetFloat(BaseParameter));
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        SetSpeed(animator, GetSpeed(animator));
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        SetSpeed(animator, GetSpeed(animator));
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        SetSpeed(animator, GetSpeed(animator));
    }
}
