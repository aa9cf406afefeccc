/*
 * Stores the Value field as the vibrations setting in SettingsManager each time the state is
 * entered.
 */
using UnityEngine;

public class EnableVibrations : StateMachineBehaviour
{
    public bool Value;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        SettingsManager.VibrationsEnabled = Value;
    }
}
