/*
 * Extends ICustomizationAppliant with a player's controller and with the sprite renderers and
 * particle systems that player customization is applied to.
 */
using UnityEngine;

public interface IPlayerCustomizationAppliant : ICustomizationAppliant
{
    PlayerController Controller { get; }
    SpriteRenderer PlayerSprite { get; }
    SpriteRenderer LightSprite { get; }
    SpriteRenderer ShadowSprite { get; }
    SpriteRenderer SpawnFXHaloSprite { get; }
    SpriteRenderer DirectionFeedbackSprite { get; }
    SpriteRenderer BumpFeedbackAreaSprite { get; }
    SpriteRenderer TauntSprite { get; }
    SpriteRenderer BombEmptySprite { get; }
    SpriteRenderer ShootDirectionSprite { get; }
    ParticleSystem Trail { get; }
    ParticleSystem Explosion { get; }
}
