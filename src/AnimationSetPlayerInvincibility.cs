/*
 * Sets whether a player can die when its state is entered or exited, as Time chooses. CanDie on
 * the animator's PlayerController becomes the inverse of Invincible.
 */
using UnityEngine;

public class AnimationSetPlayerInvincibility : StateMachineBehaviour {
    public AnimationActionTime Time;
    public bool Invincible;

    private PlayerController _player;

    private void SetPlayerInvincibility(Animator animator) {
        // The controller is looked up once and then cached. If none is found, an error is logged,
        // nothing changes, and the lookup is tried again on the next call.
        if (_player == null) {
            _player = animator.GetComponent<PlayerController>();
        }
        
        if(_player == null)
        {
            LogHelpers.LogError("There is no PlayerController on "+animator.gameObject.name,animator);
            return;
        }

        _player.CanDie = !Invincible;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateEnter) {
            SetPlayerInvincibility(animator);    
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateExit) {
            SetPlayerInvincibility(animator);
        }
    }
}
