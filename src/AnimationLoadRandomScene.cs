/*
 * On state enter, keeps the scenes in RandomScenes whose build index matches an unlocked map shop
 * item and loads one of them at random. In a Photon room it loads through NetworkManager, and only
 * on the master client; offline it uses SceneManager. It then shows one of two backgrounds, chosen
 * by FullRandom. State exit subscribes to sceneLoaded, and the next loaded scene hides that same
 * background.
 */
using MyBox;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Load a random scene from the list into the game.
/// </summary>
public class AnimationLoadRandomScene : StateMachineBehaviour
{
    public SceneReference[] RandomScenes;
    public bool FullRandom;

    private Animator _animator;

    private void SetRandomScene()
    {
        SceneReference[] unlockedScenes = RandomScenes.Where(s => ShopConfig.Reference.MapShopItems.Any(m => m.MapSceneBuildIndex == SceneUtility.GetBuildIndexByScenePath(s) && m.IsUnlocked())).ToArray();
        if (PhotonNetwork.InRoom)
        {
            // Non-master clients return here, before the background step, so they neither load a
            // scene nor show a background.
            if (!PhotonNetwork.IsMasterClient)
                return;
            NetworkManager.LoadScene(unlockedScenes.RandomElement());
        }
        else
        {
            SceneManager.LoadScene(unlockedScenes.RandomElement());
        }

        if (FullRandom)
            UIManager.Instance.FullRandomMapBG.SetActive(true);
        else
            UIManager.Instance.RandomMapBG.SetActive(true);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _animator = animator;
        SetRandomScene();
    }

    private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        // The handler unsubscribes before doing anything else, so it runs for a single load only.
        SceneManager.sceneLoaded -= SceneManagerOnSceneLoaded;
        RemoveBG();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
    }

    private void RemoveBG()
    {
        if (FullRandom)
            UIManager.Instance.FullRandomMapBG.SetActive(false);
        else
            UIManager.Instance.RandomMapBG.SetActive(false);
    }
}
