/*
 * Opens the friends dialog of the Steam overlay through Steamworks.NET at state entry or exit, as
 * the Time field selects.
 */
using Steamworks;
using UnityEngine;

public class AnimationSteamRemotePlayInvite : StateMachineBehaviour
{
    public AnimationActionTime Time;

    private void OpenInvitationOverlay()
    {
        // Runs on every matching entry or exit, so looping back into the state opens the overlay
        // again.
        SteamFriends.ActivateGameOverlay("Friends");
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
        {
            OpenInvitationOverlay();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
        {
            OpenInvitationOverlay();
        }
    }
}
