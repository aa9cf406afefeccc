/*
 * Lets only one animator animate across all instances, tracked in the static VisibleAnimator:
 * showing one fully culls the previous one.
 */
using UnityEngine;

public class SetAnimatorVisible : MonoBehaviour
{
    public Animator Animator;
    
    public static Animator VisibleAnimator = null;
    
    public void ChangeAnimatorVisible()
    {
        // Repeating the call for the animator that is already visible changes nothing.
        if (VisibleAnimator != null && VisibleAnimator == Animator) return;
        if (VisibleAnimator != null)
        {
            VisibleAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
        }
        Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        VisibleAnimator = Animator;
    }

    private void OnDestroy()
    {
        // Clears the shared record only if this component's animator is the visible one.
        if (VisibleAnimator != null && VisibleAnimator == Animator)
        {
            VisibleAnimator = null;
        }
    }
}
