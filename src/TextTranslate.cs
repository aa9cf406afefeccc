/*
 * Sets a Text to the translation of _translationId after applying the language font settings, then
 * refreshes it now and again one second later. An optional width scaler is resized along the way.
 * Refreshes run as coroutines, so they start only while the object is active.
 */
using System.Collections;
using UnityEngine;

public class TextTranslate : TakeLanguageFont
{
    public string Description;
    [SerializeField]
    private string _translationId;
    [SerializeField, HideInInspector]
    private string _lastTranslationId;
    public ScalerFromText WidthScalerFromText;

    public override void Apply()
    {
        base.Apply();
        _text.text = TranslationManager.Translate(_translationId);
        if (WidthScalerFromText != null)
        {
            WidthScalerFromText.UpdateScale();
        }
        if (enabled && gameObject.activeInHierarchy)
        {
            // Checking enabled and active first avoids starting a coroutine on an inactive object,
            // which Unity refuses with an error.
            StartCoroutine(UpdateDelayed());
        }
    }

    public override void UpdateText()
    {
        base.UpdateText();
        if (WidthScalerFromText != null && gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateScale());
        }
    }

    IEnumerator UpdateScale()
    {
        yield return null;
        WidthScalerFromText.UpdateScale();
    }

    [ContextMenu("UpdateText")]
    void OnEnable()
    {
        StartCoroutine(UpdateDelayed());
    }

    IEnumerator UpdateDelayed()
    {
        UpdateText();
        yield return Yielders.Get(1f);
        UpdateText();
    }
}
