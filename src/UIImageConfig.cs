/*
 * Asset holding sprite lookups for the UI: images keyed by game condition, arena scene, bomb
 * object and point count. It also holds separate sprites for random and full-random arena or bomb
 * choices. The nested subclasses give Unity a concrete serializable type for each
 * SerializableDictionary.
 */
using System;
using UnityEngine;

public class UIImageConfig : ScriptableObject
{
    [Serializable]
    public class ArenaConditionImageAssociation : SerializableDictionary<GameCondition, Sprite> { };

    [Serializable]
    public class ArenaNameImageAssociation : SerializableDictionary<SceneReference, Sprite> { };

    [Serializable]
    public class BombImageAssociation : SerializableDictionary<GameObject, Sprite> { };

    [Serializable]
    public class PointsNumberImageAssociation : SerializableDictionary<int, Sprite> { };

    public ArenaConditionImageAssociation ArenaConditionImages;
    public ArenaNameImageAssociation ArenaNameImages;
    public Sprite RandomArena;
    public Sprite FullRandomArena;
    public BombImageAssociation BombImages;
    public Sprite RandomBomb;
    public Sprite FullRandomBomb;
    public PointsNumberImageAssociation PointsNumberImages;
}
