/*
 * Exposes the sprite renderer used to show bomb-zone feedback.
 */
using UnityEngine;

public interface IBombAppliant
{
    SpriteRenderer BombZoneFeedback { get; }
}
