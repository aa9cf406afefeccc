/*
 * Refills each player's bomb after it explodes. When PlayerBombThrowing.BombSent fires, it records
 * who sent the bomb and subscribes to the bomb's Exploded event. On explosion it unsubscribes,
 * waits the player's refill time, takes the next bomb model from SpawnManager's pool and gives it
 * to the player. GetNextBombModel chooses that model from per-player custom bombs or the party
 * configuration, including a per-round random bomb chosen at Awake or through SelectRandomBomb.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class BombDispenser : MonoBehaviour
{
    public static BombDispenser Instance;
    public FullRandomConfig FullRandomConfig;

    public DefaultBombConfig DefaultBombConfig;

    [CanBeNull]
    public static GameObject[] CustomBombs;

    private static GameObject s_randomRoundBomb;

    private void Awake()
    {
        PlayerBombThrowing.BombSent += OnBombSent;
        SelectRandomBomb();
        Instance = this;
    }

    public void SelectRandomBomb()
    {
        // Static, so the round bomb survives the dispenser being recreated; GetNextBombModel uses
        // it when PartyConfig.BombRandom is set.
        s_randomRoundBomb = FullRandomConfig.AllBombPrefabs.RandomElementExcept(s_randomRoundBomb);
    }

    private void OnDestroy()
    {
        PlayerBombThrowing.BombSent -= OnBombSent;
        Instance = null;
    }

    private readonly Dictionary<BombBehavior, PlayerController> _playersByBomb = new Dictionary<BombBehavior, PlayerController>();

    private void OnBombSent(PlayerController playerWhoSentBomb, BombBehavior sentBomb)
    {
        // The indexer overwrites an existing entry if the same pooled bomb is sent again.
        _playersByBomb[sentBomb] = playerWhoSentBomb;
        sentBomb.Exploded += RefillBomb;
    }

    private void RefillBomb(BombBehavior bomb)
    {
        bomb.Exploded -= RefillBomb;
        // The player is read before the entry is removed, so the coroutine keeps its own
        // reference.
        StartCoroutine(DispenseBomb(_playersByBomb[bomb], bomb));
        _playersByBomb.Remove(bomb);
    }

    private IEnumerator DispenseBomb([NotNull] PlayerController player, BombBehavior bomb)
    {
        yield return Yielders.Get(player.PlayerBombThrowing.BombRefillTime);
        var nextBombModel = GetNextBombModel(player, bomb);
        BombBehavior newBomb = SpawnManager.Instance.GetObject(nextBombModel).GetComponent<BombBehavior>();
        player.PlayerBombThrowing.AddBomb(newBomb);
    }

    /// <summary>
    /// Precedence: a custom bomb at the player's index; if CustomBombs exists but that slot is
    /// null, full random excluding the exploded model; otherwise the party settings pick full
    /// random, the round bomb or PartyConfig.Bomb.
    /// </summary>
    internal GameObject GetNextBombModel([NotNull] PlayerController player, [CanBeNull] BombBehavior bomb = null)
    {
        if (CustomBombs != null) {
            GameObject customBomb = CustomBombs[player.PlayerIndex];
            if (customBomb != null) {
                return customBomb;
            }

            return FullRandomConfig.AllBombPrefabs.RandomElementExcept(bomb?.Model);
        }

        return PartyConfig.BombFullRandom ? FullRandomConfig.AllBombPrefabs.RandomElementExcept(bomb?.Model) :

            (PartyConfig.BombRandom ? s_randomRoundBomb : PartyConfig.Bomb);
    }
}
