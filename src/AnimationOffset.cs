/*
 * On state enter, restarts the current state on this layer at a normalized time: either the fixed
 * Offset or a random value drawn from RandomRange.
 */
using MyBox;
using UnityEngine;

/// <summary>
/// Offset the current animation.
/// </summary>
public class AnimationOffset : StateMachineBehaviour
{
    public bool IsRandom = true;

    [ConditionalField(nameof(IsRandom), true)] [MinMaxRange(0, 1)]
    public RangedFloat RandomRange;

    [ConditionalField(nameof(IsRandom), false)]
    public float Offset;

    private void Reset()
    {
        RandomRange = new RangedFloat {Min = 0f, Max = 1f};
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsRandom)
        {
            // A state hash of 0 makes Play keep the current state and change only its time. For
            // example, a range of 0.25 to 0.5 starts somewhere between a quarter and half of the
            // way through.
            animator.Play(0, layerIndex, Random.Range(RandomRange.Min, RandomRange.Max));
        }
        else
        {
            animator.Play(0, layerIndex, Offset);
        }
    }
}
