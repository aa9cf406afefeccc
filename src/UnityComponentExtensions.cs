using UnityEngine;

/// <summary>
/// Extension methods on Unity objects and components.
/// </summary>
public static class UnityComponentExtensions
{
    /// <summary>An instance of the model from the spawn manager's pool (given back to it when the instance is disposed).</summary>
    public static GameObject CloneModel(this GameObject model)
    {
        return SpawnManager.Instance.GetObject(model);
    }

    /// <summary>The world area seen by an orthographic camera.</summary>
    public static Bounds GetOrthographicBounds(this Camera camera)
    {
        // orthographicSize is half the height: size 5 and aspect 16/9 give 10 by 17.78 units.
        float height = 2f * camera.orthographicSize;
        float width = height * camera.aspect;
        return new Bounds(camera.transform.position, new Vector3(width, height, 0f));
    }

    /// <summary>Sizes and places the box collider so that it covers the bounds (in x and y).</summary>
    public static void SetBounds(this BoxCollider2D collider, Bounds bounds)
    {
        Transform colliderTransform = collider.transform;
        Vector3 scale = colliderTransform.lossyScale;
        Vector3 offset = bounds.center - colliderTransform.position;
        // The offset is in local units, so it is divided by the signed scale; the size uses its
        // absolute value because it must stay positive.
        collider.offset = new Vector2(offset.x / scale.x, offset.y / scale.y);
        collider.size = new Vector2(bounds.size.x / Mathf.Abs(scale.x), bounds.size.y / Mathf.Abs(scale.y));
    }

    /// <summary>Sets the particle count of a burst and writes the burst back into the emission module.</summary>
    public static void SetCount(this ParticleSystem.Burst burst, ParticleSystem.EmissionModule emission, int index, int count)
    {
        // Burst is a struct passed by value, so the new count takes effect only through SetBurst.
        burst.count = count;
        emission.SetBurst(index, burst);
    }

    /// <summary>Sets the scale of the shape module (which writes through to its particle system).</summary>
    public static void SetScale(this ParticleSystem.ShapeModule shape, Vector3 scale)
    {
        shape.scale = scale;
    }

    public static void SetAnchorMaxY(this RectTransform t, float y)
    {
        t.anchorMax = new Vector2(t.anchorMax.x, y);
    }

    public static void SetAnchorMinY(this RectTransform t, float y)
    {
        t.anchorMin = new Vector2(t.anchorMin.x, y);
    }

    public static void SetLocalY(this RectTransform t, float y)
    {
        t.localPosition = t.localPosition.SetY(y);
    }

    public static void SetWidth(this RectTransform t, float width)
    {
        t.sizeDelta = new Vector2(width, t.sizeDelta.y);
    }
}
