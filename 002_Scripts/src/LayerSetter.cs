using MyBox;
using UnityEngine;

public class LayerSetter : MonoBehaviour
{
    public LayerValue LayerToSet;

    private int _startLayer;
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

        _startLayer = collision.gameObject.layer;
        collision.gameObject.layer = (int)LayerToSet;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.isTrigger)
        {
            return;
        }

        collision.gameObject.layer = _startLayer;
    }
}
