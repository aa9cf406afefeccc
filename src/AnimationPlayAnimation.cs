using UnityEngine;

/// <summary>
/// Play an animation when the normalized time of the state is at <see cref="ExitTime"/>.
/// </summary>
public class AnimationPlayAnimation : StateMachineBehaviour
{
    public string Animation;

    /// <summary>
    /// Normalized time of the state when the animation should be played
    /// </summary>
    public float ExitTime = 1f;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Checked every update, so Play repeats each frame this state stays active past ExitTime.
        if (stateInfo.normalizedTime >= ExitTime)
        {
            animator.Play(Animation);
        }
    }
}
