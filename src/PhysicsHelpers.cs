/*
 * Applies one gravity vector to both 3D and 2D physics.
 */
using UnityEngine;

public static class PhysicsHelpers
{
    public static void SetGravity(Vector2 gravity)
    {
        Physics.gravity = gravity;
        Physics2D.gravity = gravity;
    }
}
