/*
 * Calls Dispose on the BombBehavior attached to the animator's GameObject, at state enter or exit
 * as Time selects.
 */
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// dispose bomb
/// </summary>
public class AnimationDisposeBomb : StateMachineBehaviour
{
    public AnimationActionTime Time;

    private BombBehavior _bombBehavior;

    private void DisposeBomb(Animator animator)
    {
        // The component is looked up only on the first call and cached, so later enters and exits
        // reuse the same reference.
        if(_bombBehavior == null)
            _bombBehavior = animator.GetComponent<BombBehavior>();
        _bombBehavior.Dispose();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            DisposeBomb(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            DisposeBomb(animator);
    }
}
