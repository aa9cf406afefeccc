using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerGradientCustomization
{
    public string Name;
    public Gradient PlayerTrail;
    public Gradient PlayerExplosion;

    /// <summary>
    /// Particle modules are handles onto the system, so setting color on the local copy changes the
    /// live trail and explosion.
    /// </summary>
    public void ApplyTo(IPlayerCustomizationAppliant appliant)
    {
        var trail = appliant.Trail.colorOverLifetime;
        trail.color = new ParticleSystem.MinMaxGradient(PlayerTrail);
        var explosion = appliant.Explosion.colorOverLifetime;
        explosion.color = new ParticleSystem.MinMaxGradient(PlayerExplosion);
    }
}
