/*
 * Remembers when Set was last called; IsSet is true for BufferDuration seconds after that, and
 * Unset clears it immediately.
 */
using UnityEngine;

public class BufferedEvent
{
    public float BufferDuration = .15f;
    private float _setTime = float.MinValue;
    public bool IsSet
    {
        get { return Time.time - _setTime < BufferDuration; }
    }

    public void Set()
    {
        _setTime = Time.time;
    }

    public void Unset()
    {
        _setTime = float.MinValue;
    }
}
