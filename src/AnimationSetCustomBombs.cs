/*
 * While its state is active, sets the UI manager animator's CustomBombs flag and gives
 * BombDispenser one empty bomb slot per player; on exit it clears both.
 */
using UnityEngine;

public class AnimationSetCustomBombs : StateMachineBehaviour
{
    [ReadOnly] public string CustomBombs = "CustomBombs";
    public int CustomBombsHash;
    /// <summary>
    /// The callbacks use only CustomBombsHash, so the hash must match the CustomBombs string stored
    /// here.
    /// </summary>
    private void Reset()
    {
        CustomBombsHash = Animator.StringToHash(CustomBombs);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        UIManager.Instance.Animator.SetBool(CustomBombsHash, true);
        BombDispenser.CustomBombs = new GameObject[PlayerManager.PlayerCount];
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        UIManager.Instance.Animator.SetBool(CustomBombsHash, false);
        BombDispenser.CustomBombs = null;
    }
}
