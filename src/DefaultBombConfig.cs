/*
 * Bomb setup asset in which each setting has a serialized default and a runtime override; each
 * public getter returns the override when it is set and the default otherwise.
 */
using UnityEngine;

public class DefaultBombConfig : ScriptableObject
{
    [SerializeField] private GameObject DefaultDefaultBomb;
    public GameObject RuntimeDefaultBomb { private get; set; }
    public GameObject DefaultBomb => RuntimeDefaultBomb != null ? RuntimeDefaultBomb : DefaultDefaultBomb;

    [SerializeField] private bool DefaultRandom;
    /// <summary>
    /// A null override means unset, so false can still be forced at runtime; assigning null
    /// restores the serialized default.
    /// </summary>
    public bool? RuntimeRandom { private get; set; }
    public bool Random => RuntimeRandom ?? DefaultRandom;

    [SerializeField] private bool DefaultFullRandom;
    public bool? RuntimeFullRandom { private get; set; }
    public bool FullRandom => RuntimeFullRandom ?? DefaultFullRandom;

    [SerializeField] private int DefaultDefaultBombCount = 3;
    public int? RuntimeDefaultBombCount { private get; set; }
    public int DefaultBombCount => RuntimeDefaultBombCount ?? DefaultDefaultBombCount;
    
}
