/*
 * Writes the Value field into SettingsManager as the sound effects volume whenever the state is
 * entered.
 */
using UnityEngine;

public class SetSoundEffectsVolume : StateMachineBehaviour
{
    public int Value;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        SettingsManager.SoundEffectsVolume = Value;
    }
}
