/*
 * Asset listing candidate arenas, bombs and game conditions; each Random property calls
 * RandomElement on its array every time it is read.
 */
using UnityEngine;

public class RandomManager : ScriptableObject
{
    public SceneReference[] PossibleScenes;
    public SceneReference RandomArena => PossibleScenes.RandomElement();

    public GameObject[] PossibleBombs;
    public GameObject RandomBomb => PossibleBombs.RandomElement();

    public GameCondition[] PossibleConditions;
    public GameCondition RandomCondition => PossibleConditions.RandomElement();
}
