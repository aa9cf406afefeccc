using System.Collections.Generic;

/// <summary>
/// Implement this interface so property drawers that support the KeyAttribute, will look for keyable values on your own object.
/// </summary>
public interface IPropertyTarget {
  /// <summary>
  /// When true, this function will be called again by the property drawer, and join the resulting items with the ones obtained.
  /// </summary>
  IList<string> GetItems(bool recursive);
}
