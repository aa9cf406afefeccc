/*
 * Only stores a PlayerController in Killer and has no behaviour of its own.
 */
using UnityEngine;

public class CollisionKiller : MonoBehaviour
{
    public PlayerController Killer;
}
