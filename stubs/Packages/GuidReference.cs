// Stand-in for the GuidReference of Unity's guid-based-reference sample (the project's copy, with IsEmpty): a working
// replacement, plain C#; not Unity's code. Here it holds the scene GameObject itself instead of its GUID.
// Host API: new GuidReference(GameObject target), gameObject set.
using System;
using UnityEngine;

[Serializable]
public class GuidReference
{
    [SerializeField]
    private GameObject _target;

    public GuidReference()
    {
    }

    public GuidReference(GameObject target)
    {
        _target = target;
    }

    /// <summary>The referenced object; null when none was set or when it was destroyed.</summary>
    public GameObject gameObject
    {
        get => _target != null ? _target : null;
        set => _target = value;
    }

    /// <summary>True when no object was ever referenced (a destroyed target still counts as set).</summary>
    public bool IsEmpty => ReferenceEquals(_target, null);

    public override string ToString() => IsEmpty ? "(empty)" : _target != null ? _target.name : "(destroyed)";
}
