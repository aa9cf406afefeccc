/*
 * Places a RectTransform's vertical anchors just below UpperObject, recomputing them at start and
 * on every UIManager resolution change.
 */
using UnityEngine;

public class SetAnchorYMaxTo : MonoBehaviour
{
    public RectTransform RectTransform;
    public RectTransform ParentTransform;
    public RectTransform UpperObject;
    public float MinOffset;

    void Start()
    {
        UIManager.ResolutionChanged += OnResolutionChanged;
        OnResolutionChanged(Screen.width, Screen.height);
    }

    void OnDestroy()
    {
        UIManager.ResolutionChanged -= OnResolutionChanged;
    }

    void OnResolutionChanged(int newWidth, int newHeight)
    {
        var parentHeight = ParentTransform != null ? ParentTransform.rect.height : newHeight;
        var upperHeight = UpperObject.rect.height - UpperObject.anchoredPosition.y;
        // Fraction of the parent height left below the upper object: a parent of 1000 with an
        // upper height of 300 at y 0 gives 1 - 300/1000 = 0.7.
        var diff = 1f - upperHeight / parentHeight;

        RectTransform.SetAnchorMaxY(diff);
        RectTransform.SetAnchorMinY(diff + MinOffset);
    }
}
