/*
 * Serializable pair of int bounds; nothing checks that Min stays below Max.
 */
using System;

[System.Serializable]
public struct RangedInt
{
  public int Min;
  public int Max;
}
