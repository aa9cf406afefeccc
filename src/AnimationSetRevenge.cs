/*
 * Sets the static PartyManager.IsRevengeParty flag to Value each time its state is entered.
 */
using UnityEngine;

public class AnimationSetRevenge : StateMachineBehaviour {
    public bool Value;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        PartyManager.IsRevengeParty = Value;
    }
}
