/*
 * Asks the SpawnManager singleton to spawn players, passing the configured delay and quick-spawn
 * flag, when its state is entered or exited, whichever Time names. Any other Time value spawns
 * nothing.
 */
using UnityEngine;

public class AnimationSpawnPlayers : StateMachineBehaviour {
    public AnimationActionTime Time;

    public float SpawnPlayerDelay = 0.25f;

    public bool QuickSpawn;
        
    private void SpawnPlayers() {
        SpawnManager.Instance.SpawnPlayers(SpawnPlayerDelay, QuickSpawn);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateEnter) {
            SpawnPlayers();    
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationActionTime.OnStateExit) {
            SpawnPlayers();
        }
    }
}
