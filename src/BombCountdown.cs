/*
 * Adds a countdown sound parameter to the animation speed scaling: each update it rescales the
 * animator's BombExplosionPercentage and sends the result to the WEAPON_COUNTDOWN RTPC.
 */
using UnityEngine;

public class BombCountdown : AnimationSpeedScaler
{
    [ReadOnly]
    public string BombExplosionPercentage = "BombExplosionPercentage";
    [ReadOnly]
    public string FirstContactDone = "FirstContactDone";
    public float FeedbackThreshold = 0.75f; // starting percentage where BombExplosionPercentage value is used
    
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Rescales from the threshold: with the default 0.75, a percentage of 0.75 gives 1, 0.875
        // gives 0.5 and 1 gives 0, while 0.5 gives 2.
        float GetExplosionPercentage()
        {
            return 1 - ( (animator.GetFloat(BombExplosionPercentage) - FeedbackThreshold) / (1 - FeedbackThreshold));
        }
        
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        AudioHelpers.PlayRTPC(WwiseRTPC.WEAPON_COUNTDOWN, GetExplosionPercentage() );
    }
}
