/*
 * A bomb the owner steers with a device while the owner cannot move. Initialize keeps the throw
 * direction at Speed and freezes the owner, who can move again when it explodes. Touching anything
 * but the owner makes it explode, on the player it hit if there is one.
 */
using UnityEngine;

public class TeleGuidedBomb : BombBehavior
{
    public float Speed;

    public override void Initialize()
    {
        base.Initialize();
        Owner.CanMove = false;
        // A zero starting velocity stays zero, since normalizing a zero vector gives zero.
        RigidBody.velocity = RigidBody.velocity.normalized * Speed;
    }

    protected override void BeforeExplode()
    {
        base.BeforeExplode();
        Owner.CanMove = true;
    }

    private void Update()
    {
        if (Device == null)
        {
            return;
        }

        if (Device.Direction.Down.IsPressed)
        {
            RigidBody.velocity = Vector2.down * Speed;
        }

        if (Device.Direction.Up.IsPressed)
        {
            RigidBody.velocity = Vector2.up * Speed;
        }

        if (Device.Direction.Left.IsPressed)
        {
            RigidBody.velocity = Vector2.left * Speed;
        }

        // The checks run in order and later ones win, so holding up and right moves the bomb
        // right.
        if (Device.Direction.Right.IsPressed)
        {
            RigidBody.velocity = Vector2.right * Speed;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerController player = collision.collider.GetComponent<PlayerController>();
        if (player != Owner)
        {
            if (player != null)
            {
                Explode(player);
            }
            else
            {
                Explode();
            }
        }
    }
}
