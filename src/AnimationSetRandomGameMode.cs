/*
 * On state enter, runs the base enter logic, then applies one game mode picked at random from
 * GameModes. It also stores FullRandom into PartyConfig.ConditionFullRandom.
 */
using ZenvaVo;
using UnityEngine;

/// <summary>
/// Choose one game mode randomly from a list.
/// </summary>
public class AnimationSetRandomGameMode : AnimationSetGameMode
{
    public AnimationSetGameMode[] GameModes;

    private AnimationSetGameMode _selectedGameMode;
    public bool FullRandom;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        _selectedGameMode = GameModes.RandomElement();
        _selectedGameMode.SetGameMode();
        PartyConfig.ConditionFullRandom = FullRandom;
    }
}
