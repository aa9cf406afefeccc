/// <summary>
/// Marks an object that customizations (colours, sprites, gradients, names) can be applied to.
/// </summary>
public interface ICustomizationAppliant
{
}
