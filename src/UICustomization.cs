/*
 * UI color scheme: one method colors the player's score and name text, and the other colors the
 * skull image in the score panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UICustomization
{
    public string Name;
    public Color ScorePlayerTextColor;
    public Color ScorePlayerSkullImageColor;
    public Color PlayerNameTextColor;
    public Color HUDSkullColor;

    public void ApplyPlayerColors(IUIAppliant appliant)
    {
        appliant.ScorePlayerText.color = ScorePlayerTextColor;
        appliant.PlayerNameText.color = PlayerNameTextColor;
    }

    public void ApplyKillerColors(IUIAppliant appliant)
    {
        appliant.ScorePlayerSkullImage.color =  ScorePlayerSkullImageColor;
    }
}
