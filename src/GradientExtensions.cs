using UnityEngine;

public static class GradientExtensions
{
    /// <summary>
    /// A copy of the gradient (its keys and mode), independent of the original.
    /// </summary>
    public static Gradient Clone(Gradient gradient)
    {
        // A null gradient gives null instead of throwing.
        if (gradient == null)
        {
            return null;
        }
        // The mode is copied as well; a new Gradient otherwise starts in Blend.
        var clone = new Gradient { mode = gradient.mode };
        clone.SetKeys(gradient.colorKeys, gradient.alphaKeys);
        return clone;
    }
}
