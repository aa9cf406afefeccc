// Stand-in for the GuidReference of Unity's guid-based-reference sample (the project's copy, with IsEmpty): a working
// replacement, plain C#; not Unity's code. The reference holds a GUID that names a scene GameObject; copies of it (an
// Instantiate of the behaviour that holds it) keep the GUID, so they all resolve to the object it names now, as the
// package's GuidManager resolves a GUID to the object loaded with it (a reloaded scene's object included).
// Host API: new GuidReference(GameObject target), gameObject set.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GuidReference
{
    private static readonly Dictionary<string, GameObject> s_targets = new Dictionary<string, GameObject>();

    [SerializeField]
    private string _guid = Guid.NewGuid().ToString();

    public GuidReference()
    {
    }

    public GuidReference(GameObject target)
    {
        gameObject = target;
    }

    /// <summary>The referenced object; null when none was set or when it was destroyed.</summary>
    public GameObject gameObject
    {
        get => s_targets.TryGetValue(_guid, out GameObject target) && target != null ? target : null;
        set => s_targets[_guid] = value;
    }

    /// <summary>True when no object was ever referenced (a destroyed target still counts as set).</summary>
    public bool IsEmpty => !s_targets.TryGetValue(_guid, out GameObject target) || ReferenceEquals(target, null);

    public override string ToString() => IsEmpty ? "(empty)" : gameObject != null ? gameObject.name : "(destroyed)";
}
