/*
 * Writes a string into the UI Text on the target GameObject, optionally replacing the translation
 * id inside Value with its translated string.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationSetText : AnimationSetValueBase<string>
{
    private Text _text;

    /// <summary>
    /// This property hides the TranslationManager type inside the class, which is why the type is
    /// reached through global:: elsewhere.
    /// </summary>
    private TranslationManager TranslationManager => global::TranslationManager.Instance;

    [SerializeField]
    private string _translationId;

    [SerializeField]
    [HideInInspector]
    private string _lastTranslationId;

    public string Description;
    public Empty UpdateIdButton;

    protected override void SetValue()
    {
        if (_text == null)
        {
            _text = _targetGameObject.GetComponent<Text>();
        }
        if (!string.IsNullOrEmpty(_translationId))
        {
            global::TranslationManager.Instance.ApplyLanguage(_text);
            // Replaces every occurrence of the id in Value with its translation, after
            // ApplyLanguage has been given the Text.
            _text.text = Value.Replace(_translationId, TranslationManager.Translate(_translationId));
        }
        else
        {
            _text.text = Value;
        }
    }
}
