// Stand-in for the SceneReference Unity helper (JohannesMP's gist): a working replacement, plain C#; not its code.
// A scene named by its path (as registered with SceneManager.RegisterScene); converts to that path, and two
// references to the same path are equal (so it works as a dictionary key).
// Host API: new SceneReference(string scenePath), ScenePath set.
using System;
using UnityEngine;

[Serializable]
public class SceneReference : IEquatable<SceneReference>
{
    [SerializeField]
    private string scenePath = string.Empty;

    public SceneReference()
    {
    }

    public SceneReference(string scenePath)
    {
        this.scenePath = scenePath ?? string.Empty;
    }

    public string ScenePath
    {
        get => scenePath;
        set => scenePath = value ?? string.Empty;
    }

    public static implicit operator string(SceneReference sceneReference) => sceneReference?.ScenePath;

    public bool Equals(SceneReference other) => other is not null && string.Equals(scenePath, other.scenePath, StringComparison.Ordinal);

    public override bool Equals(object obj) => obj is SceneReference other && Equals(other);

    public override int GetHashCode() => (scenePath ?? string.Empty).GetHashCode();

    public override string ToString() => scenePath;
}
