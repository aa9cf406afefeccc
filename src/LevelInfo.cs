/*
 * On Awake, raises LevelLoaded for any listeners, then applies the party's configured game mode.
 */
using System;
using UnityEngine;

public class LevelInfo : MonoBehaviour
{
    public SpawnPointInfo   SpawnPoints;

    public static event Action LevelLoaded;

    private void Awake()
    {
        LevelLoaded?.Invoke();
        
        PartyConfig.ApplyGameMode();
    }
}
