/*
 * Applies zero gravity: after the base setup, zeroes both the stored custom gravity and the
 * physics gravity, then records ZeroGravity as the party condition. State enter runs the base
 * enter, then this setup.
 */
using ZenvaVo;
using UnityEngine;

/// <summary>
/// Set game mode to zero gravity on animation enter.
/// </summary>
public class AnimationSetZeroGravity : AnimationSetGameMode
{
    public override void SetGameMode()
    {
        base.SetGameMode();

        AnimationSetCustomGravity.CustomValue = Vector3.zero;
        PhysicsHelpers.SetGravity(Vector3.zero);
        PartyConfig.Condition = GameCondition.ZeroGravity;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        SetGameMode();
    }
}
