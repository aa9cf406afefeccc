/*
 * Loads a scene at state enter or exit, as Time selects. Inside a Photon room it loads through
 * NetworkManager and uses OnlineSceneNameToLoad, but falls back to SceneNameToLoad when the online
 * scene's path is null or empty. Offline it loads SceneNameToLoad directly with SceneManager, and
 * the online scene is ignored.
 */
using JetBrains.Annotations;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnimationLoadScene : StateMachineBehaviour
{
    public AnimationActionTime Time;

    [NotNull] public SceneReference SceneNameToLoad;
    [NotNull] public SceneReference OnlineSceneNameToLoad;

    private void LoadScene()
    {
        if (PhotonNetwork.InRoom)
        {
            if (!string.IsNullOrEmpty(OnlineSceneNameToLoad.ScenePath))
                NetworkManager.LoadScene(OnlineSceneNameToLoad);
            else
                NetworkManager.LoadScene(SceneNameToLoad);
        }
        else
        {
            SceneManager.LoadScene(SceneNameToLoad);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            LoadScene();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            LoadScene();
    }
}
