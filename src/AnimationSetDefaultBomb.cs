using UnityEngine;

/// <summary>
/// Writes Value as the default bomb into both the runtime config and PartyConfig, at the moment
/// chosen by Time.
/// </summary>
public class AnimationSetDefaultBomb : StateMachineBehaviour
{
    public AnimationEffectTime Time;
    public GameplayGlobalsConfig Config;
    public GlobalGameConfig GlobalGameConfig;
    public GameObject Value;
    
    private void SetValue()
    {
        Config.DefaultBombConfig.RuntimeDefaultBomb = Value;
        PartyConfig.Bomb = Value;
    }
    
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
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
        // With OnStateUpdate selected, the value is rewritten on every frame while the state is
        // active.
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
