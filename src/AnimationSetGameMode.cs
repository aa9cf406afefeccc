/*
 * Base class for game-mode menu states. Subclasses override SetGameMode and call the base first,
 * which clears full-random and resets the party mode before they apply their own settings. On
 * entering, unless Force is set, the lock line is shown or hidden by the shop's lock state for
 * ItemId. On update, while the animator's selected line equals ModeSelectionIndex, Left or Right
 * plays a move sound and jumps to the previous or next mode item's state.
 */
using JetBrains.Annotations;
using UnityEngine;

public abstract class AnimationSetGameMode : StateMachineBehaviour
{
    [ReadOnly]
    public string SelectedLineIndex = "SelectedLineIndex";
    /// <summary>
    /// Computed once from the literal, so changing the SelectedLineIndex field does not change
    /// which parameter is read.
    /// </summary>
    private static readonly int SelectedLineIndexHash = Animator.StringToHash("SelectedLineIndex");
    
    public string PreviousAnimation;
    public string NextAnimation;
    
    /// <summary>
    /// Force skips both the lock display and the left/right navigation, so Lock and ItemId are not
    /// read.
    /// </summary>
    public bool Force;
   
    [GuidReference(order = 1)] public GuidReference Lock;
    
    [DataValidValues("ItemIdValidValues")] public string ItemId;

    [ReadOnly] public int ModeSelectionIndex;

    protected UIActions UiActions;
    
    public virtual void SetGameMode()
    {
        PartyConfig.ConditionFullRandom = false;
        PartyConfig.ResetMode();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        UiActions = UIActions.Instance;
        
        if (!Force)
        {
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
    }
    
    // OnStateUpdate is called right after Animator.OnAnimatorMove()
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // A forced state, or a row other than this one, ignores input.
        if (Force || animator.GetInteger(SelectedLineIndexHash) != ModeSelectionIndex)
            return;

        if (UiActions.Left)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(ShopConfig.Reference.GetPreviousModeItem(ItemId).AnimStateName);
        }

        if (UiActions.Right)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(ShopConfig.Reference.GetNextModeItem(ItemId).AnimStateName);
        }
    }
}
