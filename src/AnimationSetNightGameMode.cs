using UnityEngine;

/// <summary>
/// Set game mode to Night on animation enter.
/// </summary>
public class AnimationSetNightGameMode : AnimationSetGameMode
{
    public override void SetGameMode()
    {
        // Base setup runs before the night camera and condition flags are set.
        base.SetGameMode();
        CameraManager.NightMode = true;
        PartyConfig.Condition = GameCondition.ByNight;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        SetGameMode();
    }
}
