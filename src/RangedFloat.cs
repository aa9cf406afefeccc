/*
 * Serializable pair of float bounds; nothing checks that Min stays below Max.
 */
using UnityEngine;

[System.Serializable]
public struct RangedFloat {
  public float Min;
  public float Max;
}
