/*
 * Bundles one player's customization parts, index and network player. Both constructors set
 * DisplayName from the first entry of the name customization's text array. While in a Photon room,
 * MainName prefers the Photon nickname over DisplayName.
 */
using System;
using Photon.Pun;
using UnityEngine;

[Serializable]
public class PlayerCustomization
{
    public GameObject Character;

    public PlayerColorCustomization Colors;
    public NameCustomization Name;
    public SpriteCustomization Sprite;
    public UICustomization UI;
    public PlayerGradientCustomization Gradient;
    public CuveCustomization Cuve;
    public BombCustomization Bomb;

    public int Index;

    public string DisplayName;
    public Photon.Realtime.Player NetPlayer;

    /// <summary>
    /// Copy doesn't transfer DisplayName or NetPlayer, so DisplayName is recomputed here and
    /// NetPlayer stays null.
    /// </summary>
    public PlayerCustomization(PlayerCustomization custo)
    {
        Copy(custo);
        DisplayName = Name.PlayerTextMeshText[0];
    }

    public PlayerCustomization(GameObject character, PlayerColorCustomization colors, NameCustomization name, SpriteCustomization sprite, UICustomization ui, PlayerGradientCustomization gradient,
                               CuveCustomization cuve, BombCustomization bomb, int index)
    {
        Character = character;
        Colors = colors;
        Name = name;
        Sprite = sprite;
        UI = ui;
        Gradient = gradient;
        Cuve = cuve;
        Bomb = bomb;

        Index = index;
        DisplayName = Name.PlayerTextMeshText[0];
    }

    public string MainName
    {
        get
        {
            if (PhotonNetwork.InRoom && NetPlayer!= null)
            {
                // Takes at most the first four characters, lowercased: "Player7" gives "play", and
                // "Al" gives "al".
                return NetPlayer.NickName.Substring(0, Math.Min(4, NetPlayer.NickName.Length)).ToLower();
            }
            return DisplayName;
        }
    }

    public Color MainColor => Colors.PlayerControllerColor;

    /// <summary>
    /// The Cuve and Bomb entries are classes, so the copy shares the same objects with the source.
    /// </summary>
    internal void Copy(PlayerCustomization custo)
    {
        Character = custo.Character;
        Colors = custo.Colors;
        Name = custo.Name;
        Sprite = custo.Sprite;
        UI = custo.UI;
        Gradient = custo.Gradient;
        Cuve = custo.Cuve;
        Bomb = custo.Bomb;

        Index = custo.Index;
    }
}
