/// <summary>
/// Holds one shared tiny float constant, 0.00001, as PMaths.Epsilon.
/// </summary>
public static class PMaths
{
  public const float Epsilon = 1E-05F;
}
