/*
 * A serializable named color pair that ApplyTo copies onto a cuve's player name text and glass
 * sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class CuveCustomization
{
    public string Name;
    public Color PlayerNameTextMeshColor;
    public Color CuveGlassSpriteColor;

    public void ApplyTo(ICuve appliant)
    {
        appliant.PlayerName.color = PlayerNameTextMeshColor;
        appliant.CuveGlass.color = CuveGlassSpriteColor;
    }
}
