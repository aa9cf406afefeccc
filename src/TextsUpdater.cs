/*
 * Reapplies language settings and redraws every text in the TextList at the given index.
 */
using UnityEngine;

public class TextsUpdater : MonoBehaviour
{
    public TextList[] TextTranslates;

    public void UpdateTexts(int index)
    {
        TextTranslates[index].Items.Foreach(t =>
        {
            t.Apply();
            t.UpdateText();
        });
    }
}
