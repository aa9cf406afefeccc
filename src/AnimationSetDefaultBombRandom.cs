/*
 * Writes the random and full-random bomb options into the default bomb config and the party
 * config, at the state enter, update or exit moment chosen by Time.
 */
using System;
using UnityEngine;

public class AnimationSetDefaultBombRandom : StateMachineBehaviour
{
    public AnimationEffectTime Time;
    public GameplayGlobalsConfig Config;
    public GlobalGameConfig GlobalGameConfig;
    public bool Random;
    public bool FullRandom;
    
    /// <summary>
    /// With Time set to OnStateUpdate this runs every frame, so a random bomb is selected again on
    /// each update while Random is true.
    /// </summary>
    private void SetValue()
    {
        Config.DefaultBombConfig.RuntimeRandom = Random;
        Config.DefaultBombConfig.RuntimeFullRandom = FullRandom;
        PartyConfig.BombFullRandom = FullRandom;
        
        // Select first bomb now to display it asap
        if (Random)
        {
            BombDispenser.Instance.SelectRandomBomb();
        }
        // Set after SelectRandomBomb, so the party config still holds the old flag while that
        // selection runs.
        PartyConfig.BombRandom = Random;
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateEnter)
        {
            SetValue();
        }
    }
    
    // OnStateUpdate is called right after Animator.OnAnimatorMove()
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateUpdate)
        {
            SetValue();
        }
    }
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateExit)
        {
            SetValue();
        }
    }
}
