/*
 * Shared read-only Unity vectors, grouped in Consts.Vector3 and Consts.Vector2 so calls read like
 * the built-in constants.
 */
using UnityEngine;

namespace Consts {
  public static class Vector3 {
    public static readonly UnityEngine.Vector3 down = new(0, -1, 0);
    public static readonly UnityEngine.Vector3 zForward = new(0, 0, 1);
    /// <summary>
    /// Sets x and z, leaving y at zero.
    /// </summary>
    public static readonly UnityEngine.Vector3 up2d = new(1, 0, 1);
    /// <summary>
    /// Every axis holds float.MaxValue.
    /// </summary>
    public static readonly UnityEngine.Vector3 max = new(float.MaxValue, float.MaxValue, float.MaxValue);
  }
  
  public static class Vector2 {
    public static readonly UnityEngine.Vector2 max = new(float.MaxValue, float.MaxValue);
    public static readonly UnityEngine.Vector2 min = new(float.MinValue, float.MinValue);
  }
}
