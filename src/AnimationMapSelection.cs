/*
 * Animator state behaviour for the map row of a selection menu. On entering the state it shows or
 * hides the referenced lock line according to whether ItemId is locked in the shop. While the
 * selected-line parameter equals MapSelectionIndex, Left or Right input plays a move sound and
 * plays the previous or next map's state.
 */
using UnityEngine;

public class AnimationMapSelection : StateMachineBehaviour
{
    [ReadOnly][HideInInspector]
    public int SelectedLineIndexHash;
    [ReadOnly]
    public string SelectedLineIndex = "SelectedLineIndex";

    [ReadOnly]
    public int MapSelectionIndex = 3;
    
    [GuidReference(order = 1)]
    public GuidReference Lock;
    
    [DataValidValues("ItemIdValidValues")]
    public string ItemId;
    
    protected UIActions UIActions;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // The global:: prefix is needed because the UIActions field hides the UIActions type name
        // inside this class.
        UIActions = global::UIActions.Instance;
        
        var itemLockLine = Lock.gameObject.GetComponent<ItemLockLine>();
        if (ShopConfig.Reference.IsLocked(ItemId))
        {
            itemLockLine.ShowLock();
        }
        else
        {
            itemLockLine.HideLock();
        }
    }
    
    // OnStateUpdate is called right after Animator.OnAnimatorMove()
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reacts only while the selected line is the map row, index 3 by default.
        if (animator.GetInteger(SelectedLineIndexHash) != MapSelectionIndex)
            return;
        
        if (UIActions.Left)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(ShopConfig.Reference.GetPreviousMap(ItemId).LevelModeStateName);
        }
        if (UIActions.Right)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(ShopConfig.Reference.GetNextMap(ItemId).LevelModeStateName);
        }
    }
}
