/*
 * Writes the Value field into SettingsManager as the music volume whenever the state is entered.
 */
using UnityEngine;

public class SetMusicsVolume : StateMachineBehaviour
{
    public int Value;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        SettingsManager.MusicsVolume = Value;
    }
}
