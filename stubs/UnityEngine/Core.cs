// Stand-in for UnityEngine's core (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject):
// a plain in-process runtime driven by the start (EngineRuntime); not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The core object model runs in-process. Each Object gets a number from a counter, and a
    /// destroyed one compares equal to null. Creating a GameObject or adding a component registers
    /// it with EngineRuntime, which queues or calls Awake. SetActive and SetParent compare
    /// activeInHierarchy before and after the change and pass each object whose value changed to
    /// EngineRuntime, which calls OnEnable or OnDisable. Transforms store local values and work out
    /// world position, rotation and scale through the parent chain.
    /// </summary>
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    /// <summary>Orders the message calls of a MonoBehaviour type (lower first), as Unity's script execution order.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }

    public class Object
    {
        private static int s_nextId;
        private readonly int _id = ++s_nextId;
        private string _name;
        internal bool IsDestroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        internal int InstanceId => _id;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.IsDestroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.IsDestroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsDestroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj, float t = 0f) => EngineRuntime.ScheduleDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => EngineRuntime.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.SceneData = SceneManager.DontDestroyOnLoadScene;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => (T)EngineRuntime.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineRuntime.Clone(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)EngineRuntime.Clone(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)EngineRuntime.Clone(original, parent, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt; gives an empty
        /// array in this stub, unlike Unity, which returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineRuntime.LiveComponents().Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal Transform TransformComponent;
        internal SceneData OwnScene;
        internal bool IsAsset;
        private bool _activeSelf = true;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            OwnScene = SceneManager.ActiveSceneData;
            IsAsset = EngineRuntime.CreatingAssets;
            TransformComponent = new Transform();
            TransformComponent.Attach(this);
            EngineRuntime.Register(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => TransformComponent;

        /// <summary>
        /// Any int is kept in this stub, while Unity accepts only layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted in this stub, unlike Unity, whose tag setter throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public bool activeInHierarchy => !IsDestroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal SceneData SceneData
        {
            get => transform.parent == null ? OwnScene : transform.root.gameObject.OwnScene;
            set => OwnScene = value;
        }

        internal bool IsAssetTree => transform.root.gameObject.IsAsset;

        public Scene scene => new Scene(SceneData);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            List<GameObject> tree = EngineRuntime.Tree(this);
            Dictionary<GameObject, bool> before = tree.ToDictionary(g => g, g => g.activeInHierarchy);
            _activeSelf = value;
            foreach (GameObject go in tree)
            {
                if (before[go] != go.activeInHierarchy)
                {
                    EngineRuntime.OnActiveChanged(go, go.activeInHierarchy);
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var replacement = (Transform)Activator.CreateInstance(type, true);
                TransformComponent.ReplaceWith(replacement);
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            EngineRuntime.Register(component);
            EngineRuntime.AwakenIfReady(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            EngineRuntime.Tree(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.Components.OfType<T>()).ToArray();

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in Components.OfType<MonoBehaviour>().ToArray())
            {
                received |= EngineRuntime.CallMessage(behaviour, methodName, value, true);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }

        /// <summary>
        /// Only a whole-name match is found in this stub, while Unity also takes a path with '/'
        /// down the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            EngineRuntime.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject go, int index = -1)
        {
            _gameObject = go;
            go.Components.Insert(index < 0 ? go.Components.Count : index, this);
        }

        internal void Detach()
        {
            _gameObject?.Components.Remove(this);
        }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Called on a copy made by Instantiate, after the stub fields were copied shallowly from the source.</summary>
        internal virtual void OnCloned(Component source)
        {
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool Awoken;
        internal bool Started;
        internal bool EnabledCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (Awoken && gameObject.activeInHierarchy)
                {
                    EngineRuntime.SetEnabledState(this, value);
                }
            }
        }

        internal bool EnabledFlag
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool isActiveAndEnabled => !IsDestroyed && _enabled && gameObject.activeInHierarchy;

        internal virtual void OnBecameActiveAndEnabled()
        {
        }

        internal virtual void OnBecameInactiveOrDisabled()
        {
        }

        internal virtual void OnDestroyedInternal()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineRuntime.StartCoroutine(this, routine);

        public void StopAllCoroutines() => EngineRuntime.StopAllCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            EngineRuntime.AwakenAsset(instance);
            return instance;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 LocalPositionValue;
        internal Quaternion LocalRotationValue = Quaternion.identity;
        internal Vector3 LocalScaleValue = new Vector3(1, 1, 1);
        internal Transform ParentValue;
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent
        {
            get => ParentValue;
            set => SetParent(value);
        }

        public Transform root => ParentValue == null ? this : ParentValue.root;

        public Transform GetChild(int index) => Children[index];

        public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();

        public Vector3 localPosition
        {
            get => LocalPositionValue;
            set => LocalPositionValue = value;
        }

        public Vector3 localScale
        {
            get => LocalScaleValue;
            set => LocalScaleValue = value;
        }

        public Vector3 lossyScale => ParentValue == null ? LocalScaleValue : Scale(ParentValue.lossyScale, LocalScaleValue);

        public Quaternion rotation
        {
            get => ParentValue == null ? LocalRotationValue : ParentValue.rotation * LocalRotationValue;
            set => LocalRotationValue = ParentValue == null ? value : Quaternion.Inverse(ParentValue.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 position
        {
            get => ParentValue == null ? LocalPositionValue : ParentValue.TransformPoint(LocalPositionValue);
            set => LocalPositionValue = ParentValue == null ? value : ParentValue.InverseTransformPoint(value);
        }

        public Vector3 right
        {
            get => rotation * new Vector3(1, 0, 0);
            // This stub sets only a rotation about z from value's x and y and drops z, while Unity
            // sets rotation to FromToRotation from the right axis to value, in full 3D.
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg);
        }

        public Vector3 up
        {
            get => rotation * new Vector3(0, 1, 0);
            // As with right, only a z rotation is built from x and y, while Unity uses
            // FromToRotation from the up axis to value.
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg - 90f);
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == ParentValue)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            ParentValue?.Children.Remove(this);
            if (ParentValue != null && newParent == null)
            {
                gameObject.OwnScene = ParentValue.gameObject.SceneData;
                gameObject.IsAsset = ParentValue.gameObject.IsAssetTree;
            }
            ParentValue = newParent;
            newParent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? new Vector3(1, 1, 1) : newParent.lossyScale;
                LocalScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                foreach (GameObject go in EngineRuntime.Tree(gameObject))
                {
                    EngineRuntime.OnActiveChanged(go, go.activeInHierarchy);
                }
            }
        }

        internal void ReplaceWith(Transform replacement)
        {
            replacement.LocalPositionValue = LocalPositionValue;
            replacement.LocalRotationValue = LocalRotationValue;
            replacement.LocalScaleValue = LocalScaleValue;
            replacement.ParentValue = ParentValue;
            if (ParentValue != null)
            {
                ParentValue.Children[ParentValue.Children.IndexOf(this)] = replacement;
            }
            foreach (Transform child in Children)
            {
                child.ParentValue = replacement;
                replacement.Children.Add(child);
            }
            GameObject go = gameObject;
            Detach();
            replacement.Attach(go, 0);
            go.TransformComponent = replacement;
            IsDestroyed = true;
        }

        private static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        private static float Divide(float a, float b) => b == 0 ? 0 : a / b;
    }
}
