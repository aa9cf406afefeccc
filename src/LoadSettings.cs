/*
 * Copies the saved vibration and volume settings from SettingsManager into animator parameters on
 * state entry, and sends both volumes to Wwise as RTPC values scaled to the range 0 to 1. The
 * string fields only display the parameter names; the hashes actually used are static and built
 * from the same literals.
 */
using UnityEngine;

public class LoadSettings : StateMachineBehaviour
{

    public static readonly int VibrationsEnabledId =
        Animator.StringToHash("VibrationsEnabled");
    [ReadOnly]
    public string VibrationsEnabled = "VibrationsEnabled";

    public static readonly int SoundEffectsVolumeId =
        Animator.StringToHash("SoundEffectsVolume");
    [ReadOnly]
    public string SoundEffectsVolume = "SoundEffectsVolume";

    public static readonly int MusicsVolumeId =
        Animator.StringToHash("MusicsVolume");
    [ReadOnly]
    public string MusicsVolume = "MusicsVolume";

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        animator.SetBool(VibrationsEnabledId, SettingsManager.VibrationsEnabled);
        int sfxVolume = SettingsManager.SoundEffectsVolume;
        animator.SetInteger(SoundEffectsVolumeId, sfxVolume);
        // The float cast avoids integer division: with a MaxVolume of 10, a volume of 7 gives 0.7
        // rather than 0.
        AudioHelpers.PlayRTPC(WwiseRTPC.SFX_VOLUME, sfxVolume / (float)SettingsManager.MaxVolume);
        int musicVolume = SettingsManager.MusicsVolume;
        animator.SetInteger(MusicsVolumeId, SettingsManager.MusicsVolume);
        AudioHelpers.PlayRTPC(WwiseRTPC.MUSIC_VOLUME, musicVolume / (float)SettingsManager.MaxVolume);
    }
}
