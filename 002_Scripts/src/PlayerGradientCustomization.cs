using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerGradientCustomization
{
    public string Name;
    public Gradient PlayerTrail;
    public Gradient PlayerExplosion;
}
