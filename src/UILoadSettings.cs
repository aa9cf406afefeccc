/*
 * Copies saved settings into an animator's parameters so the settings UI opens in the matching
 * state, at Start and again on each later enable. InitAnimator writes the vibration, volume and
 * language values, then forces one animator step so transitions on them take effect at once.
 */
using UnityEngine;

public class UILoadSettings : MonoBehaviour
{
    public static readonly int VibrationsEnabledId = Animator.StringToHash("VibrationsEnabled");
    public static readonly int VibrationsLockedOffId = Animator.StringToHash("VibrationsLockedOff");
    public static readonly int NoVibrationWhenLessThan4PlayersOnlyId = Animator.StringToHash("NoVibrationWhenLessThan4PlayersOnly");
    public static readonly int SoundEffectsVolumeId = Animator.StringToHash("SoundEffectsVolume");
    public static readonly int MusicsVolumeId = Animator.StringToHash("MusicsVolume");
    public static readonly int LanguageId = Animator.StringToHash("Language");

    [ReadOnly]
    public string VibrationsEnabled = "VibrationsEnabled";

    [ReadOnly]
    public string SoundEffectsVolume = "SoundEffectsVolume";

    [ReadOnly]
    public string MusicsVolume = "MusicsVolume";
    public Animator Animator;

    private bool _animatorAwake;

    void Start()
    {
        InitAnimator();
        _animatorAwake = true;
    }

    void OnEnable()
    {
        // This is skipped before Start, which does the first initialization itself, because
        // OnEnable runs before Start on a new object.
        if (_animatorAwake)
        {
            InitAnimator();
        }
    }

    private void InitAnimator()
    {
        void UpdateTransitions()
        {
            // Switching to AlwaysAnimate lets Update evaluate even a culled animator. Afterwards
            // culling is set to CullCompletely, whatever the mode was before.
            Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            Animator.Update(Time.deltaTime);
            Animator.cullingMode = AnimatorCullingMode.CullCompletely;
        }

        Animator.SetBool(VibrationsEnabledId, SettingsManager.VibrationsEnabled);
        Animator.SetInteger(SoundEffectsVolumeId, SettingsManager.SoundEffectsVolume);
        Animator.SetInteger(MusicsVolumeId, SettingsManager.MusicsVolume);
        // The language is passed as its position in AvailableLanguages rather than as the language
        // itself.
        Animator.SetInteger(LanguageId, TranslationManager.Instance.AvailableLanguages().IndexOf(SettingsManager.Language));
        Animator.SetBool(VibrationsLockedOffId, SettingsManager.VibrationsLockedOff);
        Animator.SetBool(NoVibrationWhenLessThan4PlayersOnlyId, SettingsManager.NoVibrationWhenLessThan4PlayersOnly);
        UpdateTransitions();
    }
}
