/*
 * Loads the next fight scene at state enter or exit, as Time selects. When
 * PartyConfig.ArenaFullRandom is set, it draws a random unlocked arena, other than the active one,
 * from the map shop items' build indexes; otherwise it reloads the active scene. When
 * ConditionFullRandom is set, it also switches to a different random condition and applies it.
 * With WaitSceneLoaded, the LockName bool stays true on the animator until the chosen scene has
 * loaded.
 */
using MyBox;
using System.Linq;
using ZenvaVo;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Reload scene on animation enter or exit.
/// If ArenaFullRandom is on, load a random arena between all the arenas except the current.
/// </summary>
public class AnimationReloadScene : StateMachineBehaviour
{
    public AnimationActionTime Time;
    [ConditionalField(nameof(WaitSceneLoaded), true), ReadOnly] public string LockName = "Lock";
    public ShopConfig ShopConfig;
    public bool WaitSceneLoaded;

    private int _nextMapBuildIndex;
    private Animator _animator;
    /// <summary>
    /// A static cache shared by all instances. It is filled once from the ShopConfig of whichever
    /// instance runs first, and entries equal to -1 are dropped.
    /// </summary>
    private static int[] s_battleSceneBuildIndexes;

    private void ReloadScene(Animator animator)
    {
        _animator = animator;
        if (PartyConfig.ArenaFullRandom)
        {
            if (s_battleSceneBuildIndexes == null)
                s_battleSceneBuildIndexes = ShopConfig.MapShopItems
                    .Select(m => m.MapSceneBuildIndex)
                    .Where(i => i != -1)
                    .ToArray();

            _nextMapBuildIndex = SceneManager.GetActiveScene().buildIndex;
            // The loop starts from the active index, so the first draw excludes the active scene;
            // each later draw excludes only the previous draw. It ends when an unlocked map is
            // drawn. Single throws if no shop item, or more than one, has the drawn index.
            do
            {
                _nextMapBuildIndex = s_battleSceneBuildIndexes.RandomElementExcept(_nextMapBuildIndex);
            } while (!ShopConfig.MapShopItems.Single(m => m.MapSceneBuildIndex == _nextMapBuildIndex).IsUnlocked());
        }
        else
        {
            var activeScene = SceneManager.GetActiveScene();
            _nextMapBuildIndex = activeScene.buildIndex;
        }

        if (PartyConfig.ConditionFullRandom)
        {
            PartyConfig.Condition = PartyConfig.Conditions.RandomElementExcept(PartyConfig.Condition);
            PartyConfig.ApplyGameMode();
        }

        if (WaitSceneLoaded)
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
            _animator.SetBool(LockName, true);
        }

        PartyManager.NextFightSceneBuildIndex = _nextMapBuildIndex;
        SceneManager.LoadScene(_nextMapBuildIndex);
    }

    private void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // Loads of any other scene are ignored and leave the handler subscribed.
        if (loadedScene.buildIndex == _nextMapBuildIndex)
        {
            _animator.SetBool(LockName, false);
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateEnter)
            ReloadScene(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationActionTime.OnStateExit)
            ReloadScene(animator);
    }
}
