/*
 * Kills a player that leaves this trigger, but only when the player's position is outside the
 * collider's bounds.
 */
using System;
using MyBox;
using UnityEngine;

public class TriggerKillOnExit : MonoBehaviour
{
    public Collider2D? _collider;

    private void Reset()
    {
        // Unity calls Reset in the editor, and it fills the field with this object's own collider.
        _collider = GetComponent<Collider2D>();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        var player = other.GetComponent<PlayerController>();
        if (player != null)
        {
            // A player whose position is still inside the bounds survives the exit.
            if (!_collider.bounds.Contains(other.transform.position))
            {
                player.Die(player.PlayerShootingMe );
            }
        }
    }
}
