/*
 * Inspector-serialized group of language texts with their Canvas, looked up by index in
 * TextsUpdater.
 */
using System;
using UnityEngine;

[Serializable]
public class TextList
{
    [HideInInspector]
    public string Name;
    public Canvas Canvas;
    public TakeLanguageFont[] Items;
}
