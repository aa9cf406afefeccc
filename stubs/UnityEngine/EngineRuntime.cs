// Stand-in for the Unity player loop: the frame loop, message calls, coroutines, Destroy and Instantiate's copies.
// Plain and in-process; the start (Host) drives it frame by frame. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A player loop runs one frame per call to Frame. It applies a pending scene load and runs
    /// Start until no new behaviour starts. It then takes fixed steps from the accumulated delta,
    /// each running FixedUpdate, physics and fixed-wait coroutines, then Update, next-frame
    /// coroutines, animators, LateUpdate, end-of-frame coroutines and due destroys. Message methods
    /// are found by reflection, cached per type and name, and their exceptions are counted.
    /// Instantiate copies the game object tree, then copies fields with references into the source
    /// tree remapped to the copies, and awakens the copies once the build scope ends.
    /// </summary>
    public static class EngineRuntime
    {
        private static readonly Assembly s_stubAssembly = typeof(Object).Assembly;
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Component> s_components = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_pendingAwake = new List<Object>();
        private static readonly List<(Object target, float time)> s_destroyQueue = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static int s_buildDepth;
        private static float s_fixedAccumulator;

        internal static bool CreatingAssets;

        /// <summary>Exceptions thrown by the game's message methods and coroutines (logged, as Unity does, then counted here).</summary>
        public static int ExceptionCount { get; private set; }

        public static Exception LastException { get; private set; }

        /// <summary>Game objects made inside <paramref name="make"/> are prefab assets: never awoken nor updated; Instantiate makes live copies.</summary>
        public static T CreatePrefab<T>(Func<T> make)
        {
            bool previous = CreatingAssets;
            CreatingAssets = true;
            try
            {
                return make();
            }
            finally
            {
                CreatingAssets = previous;
            }
        }

        /// <summary>Awake/OnEnable of what is made inside the returned scope wait for its end, as when Unity loads a scene.</summary>
        public static IDisposable BeginBuild()
        {
            s_buildDepth++;
            return new BuildScope();
        }

        private sealed class BuildScope : IDisposable
        {
            private bool _disposed;

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                if (--s_buildDepth > 0)
                {
                    return;
                }
                while (s_pendingAwake.Count > 0)
                {
                    Object[] pending = s_pendingAwake.ToArray();
                    s_pendingAwake.Clear();
                    foreach (Object target in pending)
                    {
                        if (target is Component component)
                        {
                            AwakenIfReady(component);
                        }
                        else if (target is ScriptableObject asset)
                        {
                            AwakenAsset(asset);
                        }
                    }
                }
            }
        }

        /// <summary>One frame of the player loop: starts, fixed steps with physics, Update, coroutines, animators, LateUpdate, destroys.</summary>
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            SceneManager.ProcessPendingLoad();
            RunStarts();
            s_fixedAccumulator += Time.deltaTime;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                CallAll("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(WaitKind.FixedUpdate);
                Time.EndFixedStep();
            }
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(WaitKind.NextFrame);
            foreach (Animator animator in AllLive<Animator>().ToArray())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.FrameUpdate();
                }
            }
            CallAll("LateUpdate");
            ResumeCoroutines(WaitKind.EndOfFrame);
            ProcessDestroyQueue();
        }

        /// <summary>Runs frames of <paramref name="deltaTime"/> for <paramref name="seconds"/> of unscaled time.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f, Func<bool> stop = null)
        {
            for (float elapsed = 0; elapsed < seconds && (stop == null || !stop()); elapsed += deltaTime)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>What Unity does when the application quits: OnApplicationQuit on every behaviour, then PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in LiveComponents().OfType<MonoBehaviour>().ToArray())
            {
                CallMessage(behaviour, "OnApplicationQuit", null, false);
            }
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every object but the prefab assets and forgets the scenes, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.Where(g => g.transform.parent == null && !g.IsAsset).ToArray())
            {
                DestroyNow(go);
            }
            s_coroutines.Clear();
            s_pendingAwake.Clear();
            s_destroyQueue.Clear();
            s_buildDepth = 0;
            s_fixedAccumulator = 0;
            ExceptionCount = 0;
            LastException = null;
            Time.Reset();
            SceneManager.Reset();
        }

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static void Register(Component component) => s_components.Add(component);

        internal static IEnumerable<GameObject> LiveObjects() =>
            s_objects.Where(g => !g.IsDestroyed && !g.IsAssetTree && g.SceneData.Loaded);

        internal static IEnumerable<Component> LiveComponents() =>
            s_components.Where(c => !c.IsDestroyed && !c.gameObject.IsAssetTree && c.gameObject.SceneData.Loaded);

        /// <summary>Live components of type T on active game objects of the loaded scenes.</summary>
        internal static IEnumerable<T> AllLive<T>() where T : Component =>
            LiveComponents().OfType<T>().Where(c => c.gameObject.activeInHierarchy);

        internal static List<GameObject> Tree(GameObject root)
        {
            var result = new List<GameObject> { root };
            for (int i = 0; i < result.Count; i++)
            {
                result.AddRange(result[i].transform.Children.Select(c => c.gameObject));
            }
            return result;
        }

        // ---- Awake, OnEnable, OnDisable ----

        internal static void AwakenIfReady(Component component)
        {
            if (component is not Behaviour behaviour || behaviour.IsDestroyed || behaviour.Awoken)
            {
                return;
            }
            GameObject go = behaviour.gameObject;
            if (go.IsAssetTree || !go.activeInHierarchy)
            {
                return;
            }
            if (s_buildDepth > 0)
            {
                if (!s_pendingAwake.Contains(behaviour))
                {
                    s_pendingAwake.Add(behaviour);
                }
                return;
            }
            behaviour.Awoken = true;
            CallMessage(behaviour, "Awake", null, false);
            if (behaviour.EnabledFlag && !behaviour.IsDestroyed && go.activeInHierarchy)
            {
                SetEnabledState(behaviour, true);
            }
        }

        internal static void AwakenAsset(ScriptableObject asset)
        {
            if (s_buildDepth > 0)
            {
                s_pendingAwake.Add(asset);
                return;
            }
            CallMessage(asset, "Awake", null, false);
            CallMessage(asset, "OnEnable", null, false);
        }

        internal static void SetEnabledState(Behaviour behaviour, bool on)
        {
            if (on && !behaviour.EnabledCalled)
            {
                behaviour.EnabledCalled = true;
                CallMessage(behaviour, "OnEnable", null, false);
                behaviour.OnBecameActiveAndEnabled();
            }
            else if (!on && behaviour.EnabledCalled)
            {
                behaviour.EnabledCalled = false;
                CallMessage(behaviour, "OnDisable", null, false);
                behaviour.OnBecameInactiveOrDisabled();
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (Behaviour behaviour in go.Components.OfType<Behaviour>().ToArray())
            {
                if (active)
                {
                    if (!behaviour.Awoken)
                    {
                        AwakenIfReady(behaviour);
                    }
                    else if (behaviour.EnabledFlag)
                    {
                        SetEnabledState(behaviour, true);
                    }
                }
                else
                {
                    SetEnabledState(behaviour, false);
                    s_coroutines.Where(c => c.Owner == behaviour).ToList().ForEach(c => c.Done = true);
                }
            }
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            if (!s_methods.TryGetValue((type, name + withArgument), out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    MethodInfo[] candidates = t.GetMethods(flags).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                    method = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0)) ?? candidates.FirstOrDefault();
                }
                s_methods[(type, name + withArgument)] = method;
            }
            return method;
        }

        /// <summary>Calls a message method by reflection (any visibility); an IEnumerator result starts as a coroutine.</summary>
        internal static bool CallMessage(Object target, string name, object argument, bool withArgument)
        {
            MethodInfo method = FindMethod(target.GetType(), name, withArgument && argument != null);
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { argument } : Array.Empty<object>();
            try
            {
                object result = method.Invoke(target, args);
                // Any message whose method returns an IEnumerator becomes a coroutine here,
                // including Awake and Update, while Unity refuses coroutines for such messages.
                if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                {
                    StartCoroutine(behaviour, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
            return true;
        }

        internal static void Report(Exception e)
        {
            ExceptionCount++;
            LastException = e;
            Debug.LogException(e);
        }

        /// <summary>
        /// Behaviours with the same execution order run by creation order (instance id) in this
        /// stub, while Unity gives no fixed order among them.
        /// </summary>
        private static IEnumerable<MonoBehaviour> Ordered() =>
            LiveComponents().OfType<MonoBehaviour>()
                .OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0)
                .ThenBy(b => b.InstanceId)
                .ToArray();

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour behaviour in Ordered())
                {
                    if (behaviour.Awoken && !behaviour.Started && behaviour.isActiveAndEnabled)
                    {
                        behaviour.Started = true;
                        any = true;
                        CallMessage(behaviour, "Start", null, false);
                    }
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour behaviour in Ordered())
            {
                if (behaviour.Started && behaviour.isActiveAndEnabled)
                {
                    CallMessage(behaviour, message, null, false);
                }
            }
        }

        // ---- coroutines ----

        internal enum WaitKind
        {
            NextFrame,
            FixedUpdate,
            EndOfFrame
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = owner };
            coroutine.Stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                coroutine.Done = true;
                return coroutine;
            }
            s_coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner) =>
            s_coroutines.Where(c => c.Owner == owner).ToList().ForEach(c => c.Done = true);

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.Done)
            {
                if (coroutine.Stack.Count == 0)
                {
                    coroutine.Done = true;
                    return;
                }
                IEnumerator top = coroutine.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    coroutine.Done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.Stack.Pop();
                    continue;
                }
                coroutine.Kind = WaitKind.NextFrame;
                coroutine.ResumeFrame = Time.frameCount + 1;
                coroutine.Until = 0;
                coroutine.Awaited = null;
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        coroutine.Until = Time.time + wait.Seconds;
                        coroutine.ResumeFrame = 0;
                        return;
                    case WaitForFixedUpdate _:
                        coroutine.Kind = WaitKind.FixedUpdate;
                        return;
                    case WaitForEndOfFrame _:
                        coroutine.Kind = WaitKind.EndOfFrame;
                        return;
                    case Coroutine awaited:
                        coroutine.Awaited = awaited;
                        return;
                    case IEnumerator nested:
                        coroutine.Stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        private static void ResumeCoroutines(WaitKind kind)
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.Done || coroutine.Owner.IsDestroyed || !coroutine.Owner.gameObject.activeInHierarchy)
                {
                    coroutine.Done = true;
                    continue;
                }
                if (coroutine.Kind != kind)
                {
                    continue;
                }
                bool ready = kind != WaitKind.NextFrame
                             || (coroutine.Awaited != null ? coroutine.Awaited.Done
                                 : coroutine.ResumeFrame > 0 ? Time.frameCount >= coroutine.ResumeFrame
                                 : Time.time >= coroutine.Until);
                if (ready)
                {
                    Step(coroutine);
                }
            }
            s_coroutines.RemoveAll(c => c.Done);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (ReferenceEquals(target, null) || target.IsDestroyed)
            {
                return;
            }
            s_destroyQueue.Add((target, Time.time + Math.Max(0, delay)));
        }

        private static void ProcessDestroyQueue()
        {
            foreach ((Object target, float time) in s_destroyQueue.ToArray())
            {
                if (time <= Time.time)
                {
                    s_destroyQueue.Remove((target, time));
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (ReferenceEquals(target, null) || target.IsDestroyed)
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    List<GameObject> tree = Tree(go);
                    foreach (Behaviour behaviour in tree.SelectMany(g => g.Components.OfType<Behaviour>()).ToArray())
                    {
                        SetEnabledState(behaviour, false);
                    }
                    foreach (Component component in tree.SelectMany(g => g.Components).ToArray())
                    {
                        DestroyComponent(component, false);
                    }
                    go.transform.ParentValue?.Children.Remove(go.transform);
                    foreach (GameObject g in tree)
                    {
                        g.IsDestroyed = true;
                        s_objects.Remove(g);
                    }
                    break;
                // Destroying a Transform destroys its whole game object in this stub, while Unity
                // refuses and logs an error that the Transform can't be destroyed.
                case Transform transform:
                    DestroyNow(transform.gameObject);
                    break;
                case Component component:
                    DestroyComponent(component, true);
                    break;
                default:
                    CallMessage(target, "OnDisable", null, false);
                    CallMessage(target, "OnDestroy", null, false);
                    target.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component, bool detach)
        {
            if (component is Behaviour behaviour)
            {
                SetEnabledState(behaviour, false);
                if (behaviour.Awoken)
                {
                    CallMessage(behaviour, "OnDestroy", null, false);
                }
                behaviour.OnDestroyedInternal();
                s_coroutines.Where(c => c.Owner == behaviour).ToList().ForEach(c => c.Done = true);
            }
            component.IsDestroyed = true;
            s_components.Remove(component);
            if (detach)
            {
                component.Detach();
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go, parent, position, rotation);
                case Component component:
                    GameObject copy = CloneGameObject(component.gameObject, parent, position, rotation);
                    return copy.Components[component.gameObject.Components.IndexOf(component)];
                default:
                    var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, asset, new Dictionary<Object, Object>(), 0);
                    asset.name = original.name + "(Clone)";
                    if (asset is ScriptableObject scriptable)
                    {
                        AwakenAsset(scriptable);
                    }
                    return asset;
            }
        }

        private static GameObject CloneGameObject(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            bool creatingAssets = CreatingAssets;
            CreatingAssets = false;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (BeginBuild())
            {
                copy = CopyTree(original, map);
                copy.name = original.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && p.Key.GetType() != typeof(Transform)).ToArray())
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                    ((Component)pair.Value).OnCloned((Component)pair.Key);
                }
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    copy.transform.rotation = rotation.Value;
                }
                foreach (Component component in map.Values.OfType<Component>())
                {
                    AwakenIfReady(component);
                }
            }
            CreatingAssets = creatingAssets;
            return copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.SetActiveSilently(source.activeSelf);
            if (source.transform.GetType() != typeof(Transform))
            {
                copy.AddComponent(source.transform.GetType());
            }
            Transform from = source.transform;
            Transform to = copy.transform;
            to.LocalPositionValue = from.LocalPositionValue;
            to.LocalRotationValue = from.LocalRotationValue;
            to.LocalScaleValue = from.LocalScaleValue;
            map[source] = copy;
            map[from] = to;
            foreach (Component component in source.Components.Where(c => c is not Transform))
            {
                var componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.Attach(copy);
                Register(componentCopy);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)componentCopy).EnabledFlag = behaviour.EnabledFlag;
                }
                map[component] = componentCopy;
            }
            foreach (Transform child in from.Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.ParentValue = to;
                to.Children.Add(childCopy.transform);
            }
            return copy;
        }

        private static readonly HashSet<Type> s_coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(GameObject)
        };

        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Stub-declared fields: all, shallow with references remapped (deep in nested data); game-declared: Unity's serialized fields, deep.</summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            bool isComponent = source is Component;
            for (Type type = source.GetType(); type != null && !s_coreTypes.Contains(type) && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(Transform))
                {
                    continue;
                }
                bool stubType = type.Assembly == s_stubAssembly;
                foreach (FieldInfo field in type.GetFields(InstanceFields))
                {
                    object value = field.GetValue(source);
                    if (stubType)
                    {
                        if (isComponent)
                        {
                            field.SetValue(target, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                        }
                        else if (TryCloneValue(value, map, depth, true, out object cloned))
                        {
                            field.SetValue(target, cloned);
                        }
                    }
                    else if (IsSerialized(field) && TryCloneValue(value, map, depth, false, out object cloned))
                    {
                        field.SetValue(target, cloned);
                    }
                }
            }
        }

        private static bool IsSerialized(FieldInfo field) =>
            !field.IsInitOnly && !field.IsLiteral && field.GetCustomAttribute<NonSerializedAttribute>() == null
            && (field.IsPublic || field.GetCustomAttributes().Any(a => a.GetType().Name == "SerializeField"))
            && !typeof(Delegate).IsAssignableFrom(field.FieldType);

        private static bool TryCloneValue(object value, Dictionary<Object, Object> map, int depth, bool anyClass, out object result)
        {
            result = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object o:
                    result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                    return true;
                case Delegate _:
                    return anyClass;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                return true;
            }
            if (depth > 10)
            {
                return false;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryCloneValue(array.GetValue(i), map, depth + 1, anyClass, out object element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            bool serializable = type.GetCustomAttribute<SerializableAttribute>() != null;
            // List<> and Dictionary<,> values are deep-copied here, but Unity's serializer does
            // not handle Dictionary, so a Unity clone does not get the source's dictionary
            // contents.
            bool collection = type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>));
            if (!serializable && !collection && !anyClass)
            {
                return false;
            }
            object instance;
            try
            {
                instance = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(type);
            }
            if (value is IDictionary dictionary && instance is IDictionary dictionaryCopy)
            {
                dictionaryCopy.Clear();
                foreach (DictionaryEntry entry in dictionary)
                {
                    TryCloneValue(entry.Key, map, depth + 1, anyClass, out object key);
                    TryCloneValue(entry.Value, map, depth + 1, anyClass, out object element);
                    dictionaryCopy[key] = element;
                }
            }
            else if (value is IList list && instance is IList listCopy && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                foreach (object item in list)
                {
                    TryCloneValue(item, map, depth + 1, anyClass, out object element);
                    listCopy.Add(element);
                }
                result = listCopy;
                return true;
            }
            if (type.Assembly != typeof(object).Assembly)
            {
                CopyFields(value, instance, map, depth + 1);
            }
            result = instance;
            return true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        internal EngineRuntime.WaitKind Kind;
        internal int ResumeFrame;
        internal float Until;
        internal Coroutine Awaited;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }
}
