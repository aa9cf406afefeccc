/// <summary>
/// Implement this interface to indicate that your classes have a delayed initialization process.
/// </summary>
public interface IInitializable {
  /// <summary>
  /// Optional, may be needed for some classes extensibility.
  /// Usually this class will implement the virtual method and it will do its thing, on the end invoking the base.Intialize()
  /// Class extending that class will instead override the method, instead of the initialize function.
  /// If initialized outside of the virtual method, class designers should add the attribute of RequireBase with the class-name
  /// in order to ensure the desired path is close.
  /// That way, super classes can still add their functionality properly.
  /// </summary>
  void Initialize();
}
