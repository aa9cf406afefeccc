/*
 * Color scheme for one player that copies each of its ten colors to the matching sprite or
 * controller on the target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerColorCustomization
{
    public string Name;
    public Color PlayerControllerColor;
    public Color PlayerSpriteColor;
    public Color LightSpriteColor;
    public Color ShadowSpriteColor;
    public Color SpawnFXHaloSpriteColor;
    public Color DirectionFeedbackSpriteColor;
    public Color BumpFeedbackAreaSpriteColor;
    public Color TauntSpriteColor;
    public Color BombEmptySpriteColor;
    public Color ThrowLineSpriteColor;

    public void ApplyTo(IPlayerCustomizationAppliant appliant)
    {
        appliant.Controller.Color = PlayerControllerColor;
        appliant.PlayerSprite.color = PlayerSpriteColor;
        appliant.LightSprite.color = LightSpriteColor;
        appliant.ShadowSprite.color = ShadowSpriteColor;
        appliant.SpawnFXHaloSprite.color = SpawnFXHaloSpriteColor;
        appliant.DirectionFeedbackSprite.color = DirectionFeedbackSpriteColor;
        appliant.BumpFeedbackAreaSprite.color = BumpFeedbackAreaSpriteColor;
        appliant.TauntSprite.color = TauntSpriteColor;
        appliant.BombEmptySprite.color = BombEmptySpriteColor;
        // The throw line color is applied to the shoot direction sprite, which is the one pairing
        // whose names differ.
        appliant.ShootDirectionSprite.color = ThrowLineSpriteColor;
    }
}
