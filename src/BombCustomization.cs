/*
 * A serializable named color that ApplyTo writes onto an appliant's bomb zone feedback.
 */
using System;
using UnityEngine;

[Serializable]
public class BombCustomization
{
    public string Name;
    public Color BombKillAreaColor;

    public void ApplyTo(IBombAppliant appliant)
    {
        appliant.BombZoneFeedback.color = BombKillAreaColor;
    }
}
