/*
 * Places players on a level's spawn points and pools instantiated objects by model. Start shuffles
 * an order of spawn indices, and when NeverSamePositionConsecutively is set it reshuffles until no
 * slot repeats the previous scene's order. SpawnPlayers stores its options and waits through
 * NetworkManager; a coroutine then creates the local player when online, or each enabled playing
 * descriptor offline. SetupNewPlayer names, parents, customises and positions each player.
 * GetObject and GiveBackObject use a per-model Instances pool kept in a serialisable dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Photon.Pun;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SpawnManager : MonoBehaviour
{
    public static SpawnManager Instance { get; private set; }

    [CanBeNull] 
    public LevelInfo LevelInfo;
    [SerializeField]
    private CacheDictionary _cache = new CacheDictionary();
    public bool NeverSamePositionConsecutively = true;
    public PhotonView PhotonView;

    public Transform SpawnTarget;


    private int[] _spawnIndexes;
    private bool _spawnDone;
    /// <summary>
    /// A static copy of the last order that outlives this object across scenes, so the next shuffle
    /// can be compared with it.
    /// </summary>
    private static int[] s_spawnIndexes;


    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SceneManager.sceneUnloaded += SceneManagerOnSceneUnloaded;

        if (!GameManagers.IsDebug)
        {
            ShuffleSpawnIndexes();
        }
        else
        {
            // Debug mode skips the shuffle.
            enabled = true;
        }
    }

    private void ShuffleSpawnIndexes()
    {
        if (LevelInfo != null)
        {
            _spawnDone = true;
            var maxIndex = LevelInfo.SpawnPoints.Count;

            // Compares the old and new orders position by position. It captures maxIndex, so it
            // sees the raised value below. Example: previous [1,0,2] and new [1,2,0] match at
            // index 0, so the loop shuffles again.
            bool AnyHasSamePositionConsecutively() =>
                s_spawnIndexes.SubSegment(0, maxIndex).Any((item, index) => Equals(item, _spawnIndexes[index]));

            // Raised to two, so the shuffle always draws from at least two indices.
            if (maxIndex < 2)
            {
                maxIndex = 2;
            }

            if (PhotonNetwork.InRoom)
            {
                // Seeds Unity's random generator from the room's shared Seed property, so clients
                // in the same room that run this draw the same order.
                UnityEngine.Random.InitState((int) PhotonNetwork.CurrentRoom.CustomProperties["Seed"]);
            }

            do
            {
                _spawnIndexes = GameplayHelpers.GetRandomRange(0, maxIndex).ToArray();
            } while (NeverSamePositionConsecutively && (s_spawnIndexes != null && AnyHasSamePositionConsecutively()));

            // A copy, so this order becomes the reference for the next scene's shuffle.
            s_spawnIndexes = _spawnIndexes.ToArray();
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneUnloaded -= SceneManagerOnSceneUnloaded;
    }

    private float _spawnPlayerDelay = 0;
    private bool _quickSpawn;

    public void SpawnPlayers(float spawnPlayerDelay, bool quickSpawn)
    {
        if (LevelInfo == null)
        {
            return;
        }
        
        _spawnPlayerDelay = spawnPlayerDelay;
        // Stored for the coroutine, which reads both values after the wait.
        _quickSpawn = quickSpawn;

        if (quickSpawn)
        {
            AudioHelpers.PlaySound(WwiseID.PLAY_CHARACTER_APPEARS, gameObject);
        }
        // PrivateSpawnPlayers is handed to NetworkManager.WaitForPlayers as the callback.
        NetworkManager.WaitForPlayers(PrivateSpawnPlayers, nameof(SpawnPlayers));
    }

    void PrivateSpawnPlayers()
    {
        // Start player spawn coroutine
        StartCoroutine(SpawnPlayersCoroutine());
    }

    private IEnumerator SpawnPlayersCoroutine()
    {
        int spawnIndex = 0;
        PlayerController controller;
        if (PhotonNetwork.InRoom)
        {
            // Online, only the local player's descriptor is used; Single throws when none or
            // several match.
            PlayerDescriptor playerDesc = PlayerManager.Players.Single(p => p?.NetPlayer == PhotonNetwork.LocalPlayer);
            var gameObject = PhotonNetwork.Instantiate("Player", Vector3.zero, Quaternion.identity);
            // Named "p1" so that SetupNewPlayer's replacement of "1" turns it into the player's
            // number.
            gameObject.name = "p1";
            controller = gameObject.GetComponent<PlayerController>();
            controller.ShowSpawn = !_quickSpawn;
            // Online, the player's own index picks the shuffled slot; offline, a running counter
            // does.
            SetupNewPlayer(playerDesc.PlayerIndex, playerDesc, controller);
        }
        else
        {
            foreach (PlayerDescriptor playerDescriptor in PlayerManager.Players.Where(pd => pd != null
                                                                                                            && pd.Enabled
                                                                                                            && pd.IsPlaying))
            {
                GameObject obj;
                if (playerDescriptor.CachedCharacter != null)
                {
                    // A cached character takes precedence over the customisation's character.
                    obj = playerDescriptor.CachedCharacter;
                }
                else
                {
                    obj = playerDescriptor.PlayerCustomization.Character;
                }

                // Goes through the pool, so an instance freed earlier for this model is reused.
                controller = GetObject(obj).GetComponent<PlayerController>();
                SetupNewPlayer(spawnIndex++, playerDescriptor, controller);
                controller.ShowSpawn = !_quickSpawn;
               
                // Waits _spawnPlayerDelay, as set by SpawnPlayers, between successive players.
                yield return Yielders.Get(_spawnPlayerDelay);
            }
        }

        // Raised once the loop finishes, or right after the single online player.
        UIManager.Instance.Animator.SetBool(AnimatorConsts.AllPlayersSpawned, true);
    }

    void SetupNewPlayer(int spawnIndex, PlayerDescriptor playerDesc, PlayerController controller)
    {
        var obj = controller.gameObject;

        obj.transform.SetParent(SpawnTarget, false);
        // Every "1" in the name is replaced; for example "p1" with PlayerIndex 2 becomes "p3".
        obj.name = obj.name.Replace("1", (playerDesc.PlayerIndex+1).ToString());
        controller.PlayerDescriptor = playerDesc;
        if (SpawnTarget != null)
        {
            obj.transform.SetParent(SpawnTarget, false);
        }
        controller.ApplyCustomization(playerDesc.PlayerCustomization);
        if (playerDesc.ControlType == ControlType.LocalBot)
        {
            // Bots get the easy AI data, cloned, and start in the battle state.
            controller.AddAndSetupBotComponent().SetState(Bot.State.Battle, ScriptableObjectReferences.Instance.AIData.Easy.Clone());
        }


        // The spawn index is mapped through the shuffled order; for example, with order [2,0,1],
        // index 0 goes to spawn point 2, keyed as a PlayerNumber.
        int actualIndex = _spawnIndexes[spawnIndex];
        obj.transform.position = LevelInfo.SpawnPoints[(PlayerNumber) actualIndex].position;
    }

    public void OnPlayerInstantiated(PlayerController playerController, Photon.Realtime.Player sender)
    {
        // First throws if no descriptor belongs to the sender.
        var player = PlayerManager.Players.First(p => p?.NetPlayer == sender);
        playerController.gameObject.name = "p1";
        SetupNewPlayer(player.PlayerIndex, player, playerController);
    }

    public GameObject GetObject(GameObject model)
    {
        // The first request for a model creates its empty pool.
        if (!_cache.ContainsKey(model))
        {
            _cache[model] = new Instances();
        }

        return _cache[model].GetAvailableInstance(model);
    }

    public void GiveBackObject(GameObject model, GameObject instance)
    {
        if (model == null)
        {
            LogHelpers.LogError("No model!");
            return;
        }
        _cache[model].Free(instance);
    }

    private void SceneManagerOnSceneUnloaded(Scene scene)
    {
        // Any scene unload destroys this manager.
        Destroy(gameObject);
    }

   /// <summary>
   /// Only free instances are listed in a pool, so an instance currently in use gives null.
   /// </summary>
   public GameObject GetModel(GameObject instance) =>
       _cache.Where(kp => kp.Value.Contains(instance)).Select(kp => kp.Key).FirstOrDefault();
}

[System.Serializable]
public class Instances
{
    [SerializeField]
    private List<GameObject> _availableObjects = new List<GameObject>();

    public bool Contains(GameObject instance) => _availableObjects.Contains(instance);


    public GameObject GetAvailableInstance(GameObject model)
    {
        var instance = _availableObjects.FirstOrDefault();
        if (instance == null)
        {
            // New instances appear off the map at (-100, -100).
            var noMapPosition = new Vector3(-100f, -100f, 0f);
            instance = NetworkManager.Instantiate(model.name + "Net", noMapPosition, Quaternion.identity);
            // Online, models whose name contains "bomb" (ignoring case) are network-spawned from
            // the "Net" prefab and start inactive; otherwise a local copy of the model is made.
            if (PhotonNetwork.InRoom && model.name.Contains("bomb", StringComparison.OrdinalIgnoreCase))
            {
                instance = PhotonNetwork.Instantiate(model.name + "Net", noMapPosition,
                                                     Quaternion.identity);
                instance.SetActive(false);
            }
            else
            {
                instance = UnityEngine.Object.Instantiate(model, noMapPosition, Quaternion.identity);
            }
        }
        else
        {
            _availableObjects.Remove(instance);
        }

        var poolObject = instance.GetComponent<IPoolObject>();
        if (poolObject != null)
        {
            // Records the model on the instance, which GiveBackObject needs as its key.
            poolObject.Model = model;
        }
        return instance;
    }

    public void Free(GameObject instance)
    {
        // No duplicate check: an instance freed twice is listed twice and can be handed out twice.
        _availableObjects.Add(instance);
    }
}

/// <summary>
/// Closes the generic dictionary over GameObject and Instances for the _cache field.
/// </summary>
[System.Serializable]
public class CacheDictionary : SerializableDictionary<GameObject, Instances>
{
    
}
