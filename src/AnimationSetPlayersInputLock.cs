/*
 * Sets the static PlayerController.InputLocked flag to InputLocked on state enter or exit, as Time
 * chooses. Because the flag is static, it affects all players at once and needs no animator
 * lookup.
 */
using UnityEngine;

public class AnimationSetPlayersInputLock : StateMachineBehaviour {
    public AnimationActionTime Time;

    public bool InputLocked;

    private void SetPlayersInputState() {
        PlayerController.InputLocked = InputLocked;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateEnter) {
            SetPlayersInputState();    
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateExit) {
            SetPlayersInputState();
        }
    }
}
