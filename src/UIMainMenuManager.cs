/*
 * Exposes the main menu's translatable texts through a static Instance, set on Awake and cleared
 * on destroy.
 */
using UnityEngine;

public class UIMainMenuManager : MonoBehaviour
{
    public TakeLanguageFont[] TextTranslates;
    public static UIMainMenuManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
