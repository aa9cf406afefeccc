/*
 * Applies a uniform UIScale to the UIManager's transform once, at start.
 */
using UnityEngine;

public class ResizeUI : MonoBehaviour
{
    public float UIScale = 1;

    private void Start()
    {
        UIManager.Instance.transform.localScale = Vector3.one * UIScale;
    }
}
