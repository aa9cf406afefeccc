/*
 * Once this state has been exited, every later entry jumps to mainMenu_SubTitles. The flag is
 * static, so it is shared by all instances.
 */
using UnityEngine;

public class SkipPressStart : StateMachineBehaviour
{
    private static bool _canSkip;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_canSkip)
            animator.Play("mainMenu_SubTitles");
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _canSkip = true;
    }
}
