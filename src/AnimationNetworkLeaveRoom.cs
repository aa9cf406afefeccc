/*
 * Leaves the network room through NetworkManager when its state is entered or exited, whichever
 * moment the Time field picks. Any other Time value does nothing.
 */
using UnityEngine;

public class AnimationNetworkLeaveRoom : StateMachineBehaviour {
    public AnimationActionTime Time;
    
    private void LeaveRoom() {
        NetworkManager.LeaveRoom();
    }

     public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateEnter) {
            LeaveRoom();    
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateExit) {
            LeaveRoom();
        }
    }
}
