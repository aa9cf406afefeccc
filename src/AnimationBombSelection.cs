/*
 * Animator state behaviour for the bomb row of a selection menu. On entering the state it shows or
 * hides the referenced lock line according to whether the shop reports ItemId as locked. On each
 * update, while the animator's selected-line parameter equals BombSelectionIndex, Left or Right
 * input plays a move sound and jumps straight to the previous or next bomb's state.
 */
using UnityEngine;

public class AnimationBombSelection : StateMachineBehaviour
{
    /// <summary>
    /// Hash passed to GetInteger in OnStateUpdate; this class never assigns it.
    /// </summary>
    [ReadOnly][HideInInspector]
    public int SelectedLineIndexHash;
    
    [ReadOnly]
    public string SelectedLineIndex = "SelectedLineIndex";

    [GuidReference(order = 1)]
    public GuidReference Lock;
    
    [DataValidValues("ItemIdValidValues")]
    public string ItemId;
    
    protected UIActions UiActions;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        UiActions = UIActions.Instance;
        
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
        // Input is handled only while this row (index 1 by default) is the selected line.
        if (animator.GetInteger(SelectedLineIndexHash) != BombSelectionIndex)
            return;
        
        if (UiActions.Left)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(ShopConfig.Reference.GetPreviousBomb(ItemId).BombStateName);
        }
        if (UiActions.Right)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(ShopConfig.Reference.GetNextBomb(ItemId).BombStateName);
        }
    }
    
    [ReadOnly]
    public int BombSelectionIndex = 1;
}
