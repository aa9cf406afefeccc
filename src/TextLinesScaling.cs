/*
 * Moves a RectTransform's bottom edge down to fit a given number of text lines, each line being
 * the font size plus FontLineSpace tall. UpdateSize stores the count so that a UIManager
 * resolution change can reapply it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextLinesScaling : MonoBehaviour
{
    public RectTransform RectTransform;
    public RectTransform ParentTransform;
    public Text Lines;
    public int FontLineSpace = 2;
    public int StartPixels = 8;

    public int CurrentLines =>
        Lines.text.Split(System.Environment.NewLine.ToCharArray()).Length;

    public int MaxLines => (int) ((ParentTransform.rect.height * RectTransform.anchorMax.y - StartPixels) / (Lines.fontSize + FontLineSpace));

    public int LineSize => FontLineSpace + Lines.fontSize;

    private int _lines;
    
    void Start()
    {
        UIManager.ResolutionChanged += OnResolutionChanged;
    }

    void OnDestroy()
    {
        UIManager.ResolutionChanged -= OnResolutionChanged;
    }

    private void OnResolutionChanged(int newWidth, int newHeight)
    {
        UpdateSize(_lines);
    }

    public void UpdateSize( int lines)
    {
        _lines = lines;
        var(top, bottom) = ParentTransform != null
            ? (ParentTransform.rect.yMax * RectTransform.anchorMax.y, ParentTransform.rect.yMin * RectTransform.anchorMax.y)
            : (Screen.height, 0f);

        // For example, with a top of 500 and 3 lines of font 20 and spacing 2: 500 - 66 = 434,
        // minus StartPixels 8 gives 426, and the result is never lower than bottom.
        var offset = top - lines * LineSize;
        if (lines > 0)
        {
            offset -= StartPixels;
        }

        offset = Mathf.Max(offset, bottom);
        
        RectTransform.offsetMin = RectTransform.offsetMin.SetY(offset);
    }
}
