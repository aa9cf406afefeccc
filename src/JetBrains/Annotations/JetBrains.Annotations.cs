using System;

namespace JetBrains.Annotations
{
  /// <summary>
  /// Can be appplied to symbols of types derived from IEnumerable as well as to symbols of Task
  /// and Lazy classes to indicate that the value of a collection item, of the Task.Result property
  /// or of the Lazy.Value property can never be null.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field)]
  public sealed class ItemNotNullAttribute : Attribute
  {
    /// <summary>
    /// Carries no data and changes nothing at runtime; only static analysis reads it.
    /// </summary>
    public ItemNotNullAttribute() {}
  }
  
  /// <summary>
  /// Can be applied to symbols of types derived from IEnumerable as well as to symbols of Task
  /// and Lazy classes to indicate that the value of a collection item, of the Task.Result property
  /// or of the Lazy.Value property can be null.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field)]
  public sealed class ItemCanBeNullAttribute : Attribute
  {
    /// <summary>
    /// AllowMultiple and Inherited keep their defaults: one use per symbol, inherited by overrides.
    /// </summary>
    public ItemCanBeNullAttribute() {}
  }
}
