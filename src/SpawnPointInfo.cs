/*
 * A serializable map from each PlayerNumber to its spawn Transform, held by LevelInfo.
 */
using System;
using PickBack;
using UnityEngine;

[Serializable]
public class SpawnPointInfo : SerializableDictionary<PlayerNumber, Transform>
{
}
