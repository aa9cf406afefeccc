/*
 * Asks the ScoreTextLine on the animator's GameObject to show its medals, at state entry or exit
 * as the Time field selects.
 */
using UnityEngine;

public class AnimationShowMedals : StateMachineBehaviour
{
    public AnimationActionTime Time;

    private ScoreTextLine _scoreTextLine;

    private void ShowMedals(Animator animator)
    {
        // Looked up once and cached, so the component must sit on the same GameObject as the
        // Animator.
        if (_scoreTextLine == null)
        {
            _scoreTextLine = animator.GetComponent<ScoreTextLine>();
        }
        _scoreTextLine.ShowMedals();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
        {
            ShowMedals(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
        {
            ShowMedals(animator);
        }
    }
}
