/*
 * Drives a hold-to-delete profile gauge. Each frame the animator mirrors whether the delete input
 * is held, and it gets a trigger and a sound when the delete action fires. DeleteSelectedProfile
 * removes ActiveProfile from its stored info, from the profile manager and from the stats.
 */
using UnityEngine;

public class DeleteProfile : MonoBehaviour
{
    public Animator Animator;
    /// <summary>
    /// These hashes are hidden from the inspector and are not set in this class.
    /// </summary>
    [HideInInspector] public int DeletePressedHash;
    [HideInInspector] public int DeleteWasPressedHash;
    public StatsManager StatsManager;
    [System.NonSerialized]
    public ProfileInfo ActiveProfile;
    private UIActions _uiActions;
    // Start is called before the first frame update
    private void Start()
    {        
        _uiActions = UIActions.Instance;
    }

    // Update is called once per frame
    private void Update()
    {
        Animator.SetBool(DeletePressedHash, _uiActions.DeleteProfileIsPressed);

        if (_uiActions.DeleteProfile)
        {
            Animator.SetTrigger(DeleteWasPressedHash);
            AudioHelpers.PlaySound(WwiseID.PLAY_DELETE_PROFILE_JAUGE, gameObject);
        }
    }

    public void DeleteSelectedProfile()
    {
        // The name is captured before DeleteInfo runs, and that captured value is what
        // StatsManager receives.
        string oldProfile = ActiveProfile.Name;
        ActiveProfile.DeleteInfo();
        ProfileManager.Instance.RemoveProfile(ActiveProfile);
        StatsManager.RemoveProfile(oldProfile);
        AudioHelpers.PlaySound(WwiseID.PLAY_DELETE_PROFILE, gameObject);
    }
}
