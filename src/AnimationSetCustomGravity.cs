/*
 * Game mode that, on entering its state, resets the party mode, copies the inspector gravity Value
 * into the shared CustomValue, applies it as physics gravity and marks the condition ZeroGravity.
 */
using UnityEngine;

public class AnimationSetCustomGravity : AnimationSetGameMode
{
    public static Vector3 CustomValue = new Vector3(0f, -3f,0f);
    public GlobalGameConfig GlobalGameConfig;

    public Vector3 Value = new Vector3(0f, -9.81f, 0f);
    /// <summary>
    /// Static, so it reapplies the last stored CustomValue without an instance; that value starts
    /// at (0,-3,0) until SetGameMode overwrites it.
    /// </summary>
    public static void SetMicroGravity()
    {
        PhysicsHelpers.SetGravity(CustomValue);
        PartyConfig.Condition = GameCondition.ZeroGravity;
    }

    public override void SetGameMode()
    {
        base.SetGameMode();
        
        CustomValue = Value;
        
        SetMicroGravity();
    }
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        
        SetGameMode();
    }
}
