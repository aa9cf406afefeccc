using UnityEngine;

public static class AnimatorUtils
{
    /// <summary>
    /// Sets the animator's "Enabled" bool parameter.
    /// </summary>
    public static void SetEnabled(Animator animator, bool enabled)
    {
        // The controller must have a bool parameter named Enabled.
        animator.SetBool(AnimatorConsts.Enabled, enabled);
    }
}
