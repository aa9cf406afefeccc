/*
 * Wraps an InputField so that submitting non-blank text with Return or keypad Enter raises
 * InputEntered and then refocuses the field for the next entry.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextInput : MonoBehaviour
{
    public InputField InputField;
    
    public event Action<string> InputEntered;

    private void Awake()
    {
        InputField.onEndEdit.AddListener(OnEndEdit);
    }

    private void OnEndEdit(string input)
    {
        // onEndEdit also fires when the field loses focus, and checking the keys limits the
        // handling to keyboard submits.
        if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
        {
            if (!IsValid(input))
            {
                return;
            }

            InputEntered?.Invoke(input);
            StartCoroutine(ReselectInputField());
        }
    }

    private IEnumerator ReselectInputField()
    {
        yield return null;
        InputField.ActivateInputField();
        InputField.caretPosition = 0;
    }

    private bool IsValid(string input)
    {
        return !string.IsNullOrWhiteSpace(input);
    }
}
