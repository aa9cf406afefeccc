/*
 * Moves non-trigger colliders that enter this trigger onto LayerToSet. It keeps each GameObject's
 * previous layer and restores it when the object leaves.
 */
using System.Collections.Generic;
using MyBox;
using UnityEngine;

public class LayerSetter : MonoBehaviour
{
    public LayerValue LayerToSet;

    private readonly Dictionary<GameObject, int> _startLayers = new Dictionary<GameObject, int>();
    private BoxCollider2D _box;

    void Start()
    {
        _box = GetComponent<BoxCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.isTrigger)
        {
            return;
        }

        // TryAdd keeps the first saved layer if the object enters again before leaving, so a
        // second collider can't overwrite the original with LayerToSet.
        _startLayers.TryAdd(collision.gameObject, collision.gameObject.layer);
        collision.gameObject.layer = (int)LayerToSet;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.isTrigger)
        {
            return;
        }

        // Only objects recorded on entry are restored, and removing the entry lets a later entry
        // save afresh.
        if (_startLayers.Remove(collision.gameObject, out int startLayer))
        {
            collision.gameObject.layer = startLayer;
        }
    }
}
