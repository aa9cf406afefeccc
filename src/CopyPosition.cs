using UnityEngine;

/// <summary>
/// Keeps <see cref="Transform"/> (a visual detached from this object's hierarchy) at this object's position.
/// </summary>
public class CopyPosition : MonoBehaviour
{
    public Transform Transform;

    /// <summary>
    /// LateUpdate reads the position after this frame's Update moves.
    /// </summary>
    private void LateUpdate()
    {
        if (Transform != null)
        {
            Transform.position = transform.position;
        }
    }
}
