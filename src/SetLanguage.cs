/*
 * Applies a language on state entry and saves it to SettingsManager. While the LanguageEnabled
 * bool is true, left and right UI input jump to the neighbouring language states by name, with a
 * selection sound.
 */
using UnityEngine;

public class SetLanguage : StateMachineBehaviour
{
    public TranslationManager TranslationManager;
    public string Language;
    public string PreviousAnimation;
    public string NextAnimation;

    [ReadOnly]
    public string LanguageEnabled = "LanguageEnabled";
    [ReadOnly]
    public int LanguageSelectionIndex = 3;
    [HideInInspector]
    [ReadOnly]
    public int LanguageEnabledIndexHash;

    private UIActions _uiActions;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo animatorStateInfo,
        int layerIndex
    )
    {
        // Cached here because OnStateUpdate reads input from it.
        _uiActions = UIActions.Instance;
        TranslationManager.SetLanguage(Language);
        SettingsManager.Language = Language;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Reads by LanguageEnabledIndexHash, a hidden field that is not computed in this class,
        // rather than by the LanguageEnabled string.
        if (!animator.GetBool(LanguageEnabledIndexHash)) return;

        if (_uiActions.Left)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(PreviousAnimation);
        }
        if (_uiActions.Right)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, animator.gameObject);
            animator.Play(NextAnimation);
        }
    }
}
