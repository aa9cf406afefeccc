/*
 * Unlocks the chosen achievement through AchievementHelpers when the state is entered or exited,
 * as the Time field selects.
 */
using UnityEngine;

public class AnimationUnlockAchievement : StateMachineBehaviour
{
    /// <summary>
    /// Hides UnityEngine.Time within this class; the value of this field picks entry or exit.
    /// </summary>
    public AnimationActionTime Time;

    public Achievement AchievementName;

    private void UnlockAchievement()
    {
        AchievementHelpers.SetAchievement(AchievementName);
    }

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (Time == AnimationActionTime.OnStateEnter)
        {
            UnlockAchievement();
        }
    }

    public override void OnStateExit(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (Time == AnimationActionTime.OnStateExit)
        {
            UnlockAchievement();
        }
    }
}
