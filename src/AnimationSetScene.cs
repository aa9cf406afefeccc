/*
 * Records the arena choice in PartyConfig at state enter or exit, as Time selects. FullRandom only
 * turns ArenaFullRandom on and never turns it off, and in that case Arena keeps its previous
 * value.
 */
using UnityEngine;

/// <summary>
/// Set the scene to load for the game.
/// </summary>
public class AnimationSetScene : StateMachineBehaviour
{
    public AnimationActionTime Time;

    public SceneReference SceneNameToLoad;
    public bool FullRandom;

    private void SetScene()
    {
        if (FullRandom)
        {
            PartyConfig.ArenaFullRandom = true;
        }
        else
        {
            PartyConfig.Arena = SceneNameToLoad;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            SetScene();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            SetScene();
    }
}
