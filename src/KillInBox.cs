/*
 * Kill collects the colliders overlapping a box centred at this position plus Offset, with size
 * ExtentSize and no rotation. Each collider carrying a PlayerController is moved to this object's
 * height, stopped, and killed with Triggerer as the killer.
 */
using MyBox;
using UnityEngine;

public class KillInBox : MonoBehaviour
{
    /// <summary>
    /// Static buffer shared by all instances; overlaps past the 64th are not returned.
    /// </summary>
    private static readonly Collider2D[] _cacheColliders = new Collider2D[64];

    public PlayerController Triggerer;
    public Vector2 ExtentSize;
    public Vector2 Offset;

    public void Kill()
    {
        var nbOverlap = Physics2D.OverlapBoxNonAlloc(transform.position + (Vector3) Offset, ExtentSize, 0, _cacheColliders);

        for (int i = 0; i < nbOverlap; i++)
        {
            var player = _cacheColliders[i].GetComponent<PlayerController>();
            if (player != null)
            {
                // SetY returns a copy of the position with y replaced, keeping the player's x.
                player.Rigidbody.position = player.Rigidbody.position.SetY(transform.position.y);
                player.Rigidbody.velocity = Vector2.zero;
                player.Die(Triggerer);
            }
        }
    }
}
