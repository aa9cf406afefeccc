/*
 * Quits the application through Application.Quit when the state is entered, updated or exited, as
 * Time selects.
 */
using UnityEngine;

/// <summary>
/// Exit game on animation enter.
/// </summary>
public class AnimationExitGame : StateMachineBehaviour
{
    public AnimationEffectTime Time;

    private void DoExitGame()
    {
        Application.Quit();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateEnter)
            DoExitGame();
    }

    /// <summary>
    /// With the update timing, Quit is requested on every frame the state stays active, not just
    /// once.
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateUpdate)
            DoExitGame();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateExit)
            DoExitGame();
    }
}
