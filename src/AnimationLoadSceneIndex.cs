/*
 * Loads the entry of SceneNameToLoad chosen by the integer animator parameter ParameterIndex, at
 * state enter or exit as Time selects. It loads through NetworkManager in a Photon room and
 * through SceneManager offline.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Load a scene to index like this:
/// 0: scene_1
/// 1: scene_2
/// etc.
/// </summary>
public class AnimationLoadSceneIndex : StateMachineBehaviour
{
    public AnimationActionTime Time;
    public SceneReference[] SceneNameToLoad;
    public string ParameterIndex;

    private void LoadScene(Animator animator)
    {
        // The value is used directly as an array index. With two scenes only 0 and 1 are valid;
        // any other value throws IndexOutOfRangeException.
        var value = animator.GetInteger(ParameterIndex);
        if (PhotonNetwork.InRoom)
            NetworkManager.LoadScene(SceneNameToLoad[value]);
        else
            SceneManager.LoadScene(SceneNameToLoad[value]);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            LoadScene(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            LoadScene(animator);
    }
}
