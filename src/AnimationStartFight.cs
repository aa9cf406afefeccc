/*
 * Calls StartFight at state enter or exit, as Time selects; each callback compares Time with its
 * own AnimationActionTime value.
 */
using UnityEngine;

public class AnimationStartFight : StateMachineBehaviour
{
    public AnimationActionTime Time;

    private void StartFight()
    {
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            StartFight();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            StartFight();
    }
}
