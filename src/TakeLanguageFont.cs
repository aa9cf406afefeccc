/*
 * Applies language-specific font settings from TranslationManager to a Text on Awake, and
 * UpdateText forces the Text to redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class TakeLanguageFont : MonoBehaviour
{
    [SerializeField, ConditionalField]
    protected Text _text;
    /// <summary>
    /// These are passed by ref on each Apply, so values that ApplyLanguage writes here persist
    /// between calls.
    /// </summary>
    protected int _initSizeFont = -1;
    protected float _initLineSpacing = -1f;
    protected Vector2? _initPos;

    public TranslationManager TranslationManager => TranslationManager.Instance;
    
    void Awake()
    {
        Apply();
    }

    public virtual void Apply()
    {
        TranslationManager.ApplyLanguage(_text, ref _initSizeFont, ref _initLineSpacing, ref _initPos);
    }

    public virtual void UpdateText()
    {
        _text.SetAllDirty();
    }
}
