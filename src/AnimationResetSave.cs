/*
 * Wipes saved data through SaveManager.ResetAll when the state is entered or exited, as the Time
 * field selects.
 */
using UnityEngine;

public class AnimationResetSave : StateMachineBehaviour {
    /// <summary>
    /// Inside this class the name Time refers to this field, so UnityEngine.Time would need its
    /// full name here.
    /// </summary>
    public AnimationActionTime Time;

    private void ResetSave()
    {
        SaveManager.ResetAll();
    }

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        if (Time == AnimationActionTime.OnStateEnter)
        {
            ResetSave();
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
            ResetSave();
        }
    }
}
