/*
 * On entering its state, resets the party mode through the base class and then sets the condition
 * to Classic.
 */
using UnityEngine;

public class AnimationSetClassicGameMode : AnimationSetGameMode
{
    public override void SetGameMode()
    {
        base.SetGameMode();
        
        PartyConfig.Condition = GameCondition.Classic;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        
        SetGameMode();
    }
}
