// Stand-in for UnityEngine's Animator: plain, in-process; not Unity's code. It runs the base layer of a
// RuntimeAnimatorController that the start (Host) builds (AnimatorController.cs plays the part of Unity's Animator Controller
// asset): parameters, states with StateMachineBehaviours and animation events, instant transitions. Nothing is animated.
//
// One step (FrameUpdate once per frame from the core loop, or Update(deltaTime) by hand):
//   1. a Play asked while the animator could not take it is applied; with no current state the default state is entered
//      (OnStateEnter of its behaviours);
//   2. the state's time advances (deltaTime * state speed * multiplier parameter / length), OnStateUpdate
//      is called, then the animation events whose normalized time was crossed are sent with SendMessage;
//   3. transitions are checked, Any State ones first, then the current state's, in declaration order; the first whose
//      conditions hold fires: it consumes the triggers it used, OnStateExit on the old state, OnStateEnter on the new one.
//      Triggers that no transition used stay set until ResetTrigger (Unity's rule).
// Play(...) called from a behaviour or an animation event of this animator is applied right after that callback round
// (and the step's transitions are skipped); called from elsewhere it switches at once (exit old, enter new).
// Disabling the animator or its object drops its state and parameter values (back to the defaults) unless
// keepAnimatorControllerStateOnDisable; OnStateExit is not called then, nor on destroy (as Unity).
// After each step, OnAnimatorMove is called on the enabled MonoBehaviours of the animator's object (as Unity does).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private const int MaxPlaysInARow = 8;
        private const int MaxEventLoopsPerStep = 64;

        private static readonly ConcurrentDictionary<int, string> s_namesByHash = new ConcurrentDictionary<int, string>();

        private RuntimeAnimatorController _controller;
        private float[] _floatValues = Array.Empty<float>();
        private int[] _intValues = Array.Empty<int>();
        private bool[] _boolValues = Array.Empty<bool>();
        private AnimatorStateDef _currentState;
        private float _normalizedTime;
        private bool _eventsFromEntryTime;
        private Dictionary<AnimatorStateDef, StateMachineBehaviour[]> _behaviourInstances;
        private Dictionary<StateMachineBehaviour, StateMachineBehaviour> _instanceByTemplate;
        private (AnimatorStateDef State, float NormalizedTime)? _pendingPlay;
        private int _callbackDepth;
        private bool _stepping;
        private int _generation;
        private HashSet<string> _warnings = new HashSet<string>();

        private enum Callback
        {
            Enter,
            Update,
            Exit
        }

        // ---- settings ----

        // The controller (an asset, shared). Setting another one starts over from its default state and values.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => _controller;
            set
            {
                if (ReferenceEquals(_controller, value))
                {
                    return;
                }
                _controller = value;
                _behaviourInstances = null;
                _instanceByTemplate = null;
                ResetToDefaults();
            }
        }

        public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;

        public AnimatorUpdateMode updateMode { get; set; } = AnimatorUpdateMode.Normal;

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        // Stand-in extra for the start and tests: the current state's name (null before the first step).
        public string currentStateName => _currentState?.Name;

        // ---- hashes ----

        // CRC32 of the UTF-8 name: the same number for the same string, in every run.
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(name);
            int hash = unchecked((int)(ImageConversion.Crc32(0xFFFFFFFFu, bytes, 0, bytes.Length) ^ 0xFFFFFFFFu));
            s_namesByHash.TryAdd(hash, name);
            return hash;
        }

        private static string NameOfHash(int hash) =>
            s_namesByHash.TryGetValue(hash, out string name) ? $"{name}' (hash {hash})" : $"Hash {hash}'";

        // ---- parameters ----

        public AnimatorControllerParameter[] parameters =>
            _controller == null ? Array.Empty<AnimatorControllerParameter>() : _controller.CopyParameters();

        public int parameterCount => _controller?.ParameterCount ?? 0;

        public bool GetBool(string name) => TryFind(name, out int i) && IsBoolLike(i) && _boolValues[i];

        public bool GetBool(int id) => TryFind(id, out int i) && IsBoolLike(i) && _boolValues[i];

        public void SetBool(string name, bool value) => Store(TryFind(name, out int i) && IsBoolLike(i), _boolValues, i, value);

        public void SetBool(int id, bool value) => Store(TryFind(id, out int i) && IsBoolLike(i), _boolValues, i, value);

        public float GetFloat(string name) => TryFind(name, out int i) && IsType(i, AnimatorControllerParameterType.Float) ? _floatValues[i] : 0f;

        public float GetFloat(int id) => TryFind(id, out int i) && IsType(i, AnimatorControllerParameterType.Float) ? _floatValues[i] : 0f;

        public void SetFloat(string name, float value) =>
            Store(TryFind(name, out int i) && IsType(i, AnimatorControllerParameterType.Float), _floatValues, i, value);

        public void SetFloat(int id, float value) =>
            Store(TryFind(id, out int i) && IsType(i, AnimatorControllerParameterType.Float), _floatValues, i, value);

        public int GetInteger(string name) => TryFind(name, out int i) && IsType(i, AnimatorControllerParameterType.Int) ? _intValues[i] : 0;

        public int GetInteger(int id) => TryFind(id, out int i) && IsType(i, AnimatorControllerParameterType.Int) ? _intValues[i] : 0;

        public void SetInteger(string name, int value) =>
            Store(TryFind(name, out int i) && IsType(i, AnimatorControllerParameterType.Int), _intValues, i, value);

        public void SetInteger(int id, int value) =>
            Store(TryFind(id, out int i) && IsType(i, AnimatorControllerParameterType.Int), _intValues, i, value);

        public void SetTrigger(string name) => SetBool(name, true);

        public void SetTrigger(int id) => SetBool(id, true);

        /// <summary>
        /// Only the name form exists in this stub: Unity also offers ResetTrigger(int id), and
        /// neither SetTrigger form nor SetBool gives a hash-based way to clear a trigger here
        /// except SetBool(int, false).
        /// </summary>
        public void ResetTrigger(string name) => SetBool(name, false);

        // The arrays are read after the lookup, which may have grown them.
        private static void Store<T>(bool found, T[] values, int index, T value)
        {
            if (found)
            {
                values[index] = value;
            }
        }

        private bool TryFind(string name, out int index)
        {
            index = -1;
            if (!HasController())
            {
                return false;
            }
            if (name != null && _controller.TryGetParameterIndex(name, out index))
            {
                return true;
            }
            Warn($"Parameter '{name}' does not exist.");
            return false;
        }

        private bool TryFind(int id, out int index)
        {
            index = -1;
            if (!HasController())
            {
                return false;
            }
            if (_controller.TryGetParameterIndex(id, out index))
            {
                return true;
            }
            Warn($"Parameter '{NameOfHash(id)} does not exist.");
            return false;
        }

        private bool HasController()
        {
            if (_controller == null)
            {
                Warn("Animator is not playing an AnimatorController");
                return false;
            }
            EnsureParameterStorage();
            return true;
        }

        private bool IsBoolLike(int index) =>
            IsType(index, AnimatorControllerParameterType.Bool, AnimatorControllerParameterType.Trigger, "Bool/Trigger");

        private bool IsType(int index, AnimatorControllerParameterType wanted) => IsType(index, wanted, wanted, wanted.ToString());

        private bool IsType(int index, AnimatorControllerParameterType wanted, AnimatorControllerParameterType orWanted, string used)
        {
            AnimatorControllerParameterType type = _controller.GetParameterDef(index).type;
            if (type == wanted || type == orWanted)
            {
                return true;
            }
            Warn($"Parameter type mismatch: '{_controller.GetParameterDef(index).name}' is a {type}, used as a {used}.");
            return false;
        }

        // Grows the value arrays when the controller got parameters after this animator was bound.
        private void EnsureParameterStorage()
        {
            int count = _controller.ParameterCount;
            if (_floatValues.Length == count)
            {
                return;
            }
            int old = _floatValues.Length;
            Array.Resize(ref _floatValues, count);
            Array.Resize(ref _intValues, count);
            Array.Resize(ref _boolValues, count);
            for (int i = old; i < count; i++)
            {
                SetDefault(i);
            }
        }

        private void SetDefault(int index)
        {
            AnimatorControllerParameter p = _controller.GetParameterDef(index);
            _floatValues[index] = p.defaultFloat;
            _intValues[index] = p.defaultInt;
            _boolValues[index] = p.type == AnimatorControllerParameterType.Bool && p.defaultBool;
        }

        private void Warn(string message)
        {
            // Each distinct message is logged once per animator (a clone starts with an empty
            // set), whereas Unity logs its parameter and state warnings again on every offending
            // call.
            if (_warnings.Add(message))
            {
                string owner = gameObject != null ? gameObject.name : "?";
                Debug.LogWarning($"{message} (Animator on '{owner}')");
            }
        }

        // Plays the state (name or "Base Layer.name"). normalizedTime -Infinity: from the start, or go on if it is the current state.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        // Plays the state with this hash; hash 0 means the current state (only its time changes).
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer argument is never read in this stub, so every Play goes to the single base
            // layer, whereas Unity plays on the given layer (and, for -1, on the first layer
            // holding the state).
            if (!HasController())
            {
                return;
            }
            if (stateNameHash == 0)
            {
                if (!float.IsNegativeInfinity(normalizedTime) && _currentState != null)
                {
                    _normalizedTime = normalizedTime;
                    _eventsFromEntryTime = true;
                }
                return;
            }
            AnimatorStateDef state = _controller.FindState(stateNameHash);
            if (state == null)
            {
                Warn($"Animator.GotoState: State could not be found ('{NameOfHash(stateNameHash)})");
                return;
            }
            _pendingPlay = (state, normalizedTime);
            if (_callbackDepth == 0 && !_stepping && isActiveAndEnabled)
            {
                ApplyPendingPlays();
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored here; Unity reports the state of the layer asked for, and this
            // stub always answers for its one base layer.
            if (_currentState != null)
            {
                return MakeStateInfo(_currentState, _normalizedTime);
            }
            AnimatorStateDef next = _pendingPlay?.State ?? _controller?.DefaultState;
            return next != null ? MakeStateInfo(next, 0f) : default;
        }

        // ---- stepping ----

        // Steps the animator by hand by deltaTime seconds, as Unity's Animator.Update.
        public void Update(float deltaTime)
        {
            if (IsDestroyed || gameObject == null || !gameObject.activeInHierarchy || IsCulled())
            {
                return;
            }
            Step(deltaTime);
            AnimatorMove();
        }

        // Called once per frame by the core loop for every active and enabled animator.
        internal void FrameUpdate()
        {
            if (!isActiveAndEnabled || IsCulled())
            {
                return;
            }
            // AnimatePhysics is stepped here once per frame with Time.deltaTime, like Normal,
            // whereas Unity steps such an animator with the physics loop, in time with
            // FixedUpdate.
            Step(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            AnimatorMove();
        }

        private void AnimatorMove()
        {
            if (_controller == null || IsDestroyed)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                if (behaviour.isActiveAndEnabled)
                {
                    EngineRuntime.CallMessage(behaviour, "OnAnimatorMove", null, false);
                }
            }
        }

        // CullCompletely: no update unless an enabled Renderer is on this object or below (a UI panel has none).
        private bool IsCulled()
        {
            // Unity's CullCompletely stops updating while the renderers are not visible to any
            // camera; this stub has no visibility test and only asks whether some renderer below
            // is enabled, so an enabled renderer off screen keeps the animator running.
            if (cullingMode != AnimatorCullingMode.CullCompletely)
            {
                return false;
            }
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
            {
                if (renderer.enabled)
                {
                    return false;
                }
            }
            return true;
        }

        private void Step(float deltaTime)
        {
            if (_controller == null || _stepping || IsDestroyed || _controller.States.Count == 0)
            {
                return;
            }
            EnsureParameterStorage();
            _stepping = true;
            int generation = _generation;
            try
            {
                ApplyPendingPlays();
                if (Interrupted(generation))
                {
                    return;
                }
                if (_currentState == null)
                {
                    EnterState(_controller.DefaultState, 0f);
                    if (Interrupted(generation))
                    {
                        return;
                    }
                    ApplyPendingPlays();
                    if (Interrupted(generation) || _currentState == null)
                    {
                        return;
                    }
                }

                AnimatorStateDef state = _currentState;
                float from = _normalizedTime;
                float to = from + deltaTime * state.Speed * SpeedMultiplier(state) / state.EffectiveLength;
                bool fromInclusive = _eventsFromEntryTime;
                _eventsFromEntryTime = false;
                _normalizedTime = to;

                CallBehaviours(state, Callback.Update);
                if (Interrupted(generation) || ApplyPendingPlays() || Interrupted(generation))
                {
                    return;
                }
                if (_currentState == state)
                {
                    FireEvents(state, from, to, fromInclusive, generation);
                    if (Interrupted(generation) || ApplyPendingPlays() || Interrupted(generation))
                    {
                        return;
                    }
                }

                // One transition per step, as Unity takes one per layer and update.
                AnimatorTransitionDef transition = FindTransition();
                if (transition != null)
                {
                    ConsumeTriggers(transition);
                    ExitCurrentState();
                    if (Interrupted(generation))
                    {
                        return;
                    }
                    EnterState(transition.Destination, 0f);
                    if (!Interrupted(generation))
                    {
                        ApplyPendingPlays();
                    }
                }
            }
            finally
            {
                _stepping = false;
            }
        }

        // True when the animator was destroyed or reset (disabled, new controller) during a callback.
        private bool Interrupted(int generation) => IsDestroyed || generation != _generation;

        private float SpeedMultiplier(AnimatorStateDef state)
        {
            if (string.IsNullOrEmpty(state.SpeedParameter))
            {
                return 1f;
            }
            if (_controller.TryGetParameterIndex(state.SpeedParameter, out int index)
                && _controller.GetParameterDef(index).type == AnimatorControllerParameterType.Float)
            {
                EnsureParameterStorage();
                return _floatValues[index];
            }
            Warn($"Speed multiplier parameter '{state.SpeedParameter}' of state '{state.Name}' is not a Float parameter.");
            return 1f;
        }

        // Applies the Play asked last; a Play asked by the entered state's behaviours is applied in turn (bounded).
        private bool ApplyPendingPlays()
        {
            bool applied = false;
            int generation = _generation;
            for (int n = 0; n < MaxPlaysInARow && _pendingPlay != null; n++)
            {
                var play = _pendingPlay.Value;
                _pendingPlay = null;
                applied = true;
                bool restart = !float.IsNegativeInfinity(play.NormalizedTime);
                if (play.State == _currentState && !restart)
                {
                    continue;
                }
                if (_currentState != null)
                {
                    ExitCurrentState();
                    if (Interrupted(generation))
                    {
                        return true;
                    }
                }
                EnterState(play.State, restart ? play.NormalizedTime : 0f);
                if (Interrupted(generation))
                {
                    return true;
                }
            }
            return applied;
        }

        private void EnterState(AnimatorStateDef state, float normalizedTime)
        {
            if (state == null)
            {
                return;
            }
            _currentState = state;
            _normalizedTime = normalizedTime;
            _eventsFromEntryTime = true;
            CallBehaviours(state, Callback.Enter);
        }

        private void ExitCurrentState()
        {
            if (_currentState != null)
            {
                CallBehaviours(_currentState, Callback.Exit);
            }
        }

        private void CallBehaviours(AnimatorStateDef state, Callback callback)
        {
            StateMachineBehaviour[] behaviours = GetStateBehaviours(state);
            if (behaviours.Length == 0)
            {
                return;
            }
            int generation = _generation;
            _callbackDepth++;
            try
            {
                foreach (StateMachineBehaviour behaviour in behaviours)
                {
                    if (behaviour == null)
                    {
                        continue;
                    }
                    // Each behaviour gets the state as it is now (an earlier one may have moved its time).
                    AnimatorStateInfo info = MakeStateInfo(state, _normalizedTime);
                    try
                    {
                        switch (callback)
                        {
                            case Callback.Enter:
                                behaviour.OnStateEnter(this, info, 0);
                                break;
                            case Callback.Update:
                                behaviour.OnStateUpdate(this, info, 0);
                                break;
                            default:
                                behaviour.OnStateExit(this, info, 0);
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        EngineRuntime.Report(e);
                    }
                    if (Interrupted(generation))
                    {
                        break;
                    }
                }
            }
            finally
            {
                _callbackDepth--;
            }
        }

        private void FireEvents(AnimatorStateDef state, float from, float to, bool fromInclusive, int generation)
        {
            if (state.Events.Count == 0 || to < from || (to == from && !fromInclusive))
            {
                return;
            }
            int firstLoop = 0;
            int lastLoop = 0;
            if (state.Loop)
            {
                firstLoop = (int)Math.Floor(from);
                lastLoop = Math.Min((int)Math.Floor(to), firstLoop + MaxEventLoopsPerStep);
            }
            _callbackDepth++;
            try
            {
                for (int loop = firstLoop; loop <= lastLoop; loop++)
                {
                    foreach (AnimatorEventDef animationEvent in state.Events)
                    {
                        float at = loop + animationEvent.NormalizedTime;
                        bool afterStart = fromInclusive ? at >= from : at > from;
                        if (!afterStart || at > to)
                        {
                            continue;
                        }
                        try
                        {
                            // An event whose function no component has is dropped silently here,
                            // whereas Unity logs an error that the animation event has no
                            // receiver.
                            gameObject.SendMessage(animationEvent.FunctionName, animationEvent.Argument,
                                SendMessageOptions.DontRequireReceiver);
                        }
                        catch (Exception e)
                        {
                            EngineRuntime.Report(e);
                        }
                        if (Interrupted(generation))
                        {
                            return;
                        }
                    }
                }
            }
            finally
            {
                _callbackDepth--;
            }
        }

        private AnimatorTransitionDef FindTransition()
        {
            foreach (AnimatorTransitionDef transition in _controller.AnyStateTransitions)
            {
                if (!transition.CanTransitionToSelf && transition.Destination == _currentState)
                {
                    continue;
                }
                if (Holds(transition))
                {
                    return transition;
                }
            }
            foreach (AnimatorTransitionDef transition in _currentState.Transitions)
            {
                if (Holds(transition))
                {
                    return transition;
                }
            }
            return null;
        }

        private bool Holds(AnimatorTransitionDef transition)
        {
            if (transition.HasExitTime)
            {
                if (_normalizedTime < transition.ExitTime.Value)
                {
                    return false;
                }
            }
            else if (transition.Conditions.Count == 0)
            {
                return false;
            }
            foreach (AnimatorCondition condition in transition.Conditions)
            {
                if (!Holds(condition))
                {
                    return false;
                }
            }
            return true;
        }

        private bool Holds(AnimatorCondition condition)
        {
            if (condition.parameter == null || !_controller.TryGetParameterIndex(condition.parameter, out int index))
            {
                Warn($"Transition condition on unknown parameter '{condition.parameter}'.");
                return false;
            }
            AnimatorControllerParameterType type = _controller.GetParameterDef(index).type;
            switch (type)
            {
                case AnimatorControllerParameterType.Bool:
                case AnimatorControllerParameterType.Trigger:
                    if (condition.mode == AnimatorConditionMode.If)
                    {
                        return _boolValues[index];
                    }
                    if (condition.mode == AnimatorConditionMode.IfNot)
                    {
                        return !_boolValues[index];
                    }
                    break;
                case AnimatorControllerParameterType.Int:
                    int intValue = _intValues[index];
                    switch (condition.mode)
                    {
                        case AnimatorConditionMode.Equals:
                            return intValue == condition.threshold;
                        case AnimatorConditionMode.NotEqual:
                            return intValue != condition.threshold;
                        case AnimatorConditionMode.Greater:
                            return intValue > condition.threshold;
                        case AnimatorConditionMode.Less:
                            return intValue < condition.threshold;
                    }
                    break;
                case AnimatorControllerParameterType.Float:
                    float floatValue = _floatValues[index];
                    switch (condition.mode)
                    {
                        case AnimatorConditionMode.Greater:
                            return floatValue > condition.threshold;
                        case AnimatorConditionMode.Less:
                            return floatValue < condition.threshold;
                        case AnimatorConditionMode.Equals:
                            return floatValue == condition.threshold;
                        case AnimatorConditionMode.NotEqual:
                            return floatValue != condition.threshold;
                    }
                    break;
            }
            Warn($"Transition condition {condition.mode} does not apply to {type} parameter '{condition.parameter}'.");
            return false;
        }

        private void ConsumeTriggers(AnimatorTransitionDef transition)
        {
            foreach (AnimatorCondition condition in transition.Conditions)
            {
                if (condition.mode == AnimatorConditionMode.If
                    && condition.parameter != null
                    && _controller.TryGetParameterIndex(condition.parameter, out int index)
                    && _controller.GetParameterDef(index).type == AnimatorControllerParameterType.Trigger)
                {
                    _boolValues[index] = false;
                }
            }
        }

        // The speed multiplier is read as for Unity's state info (a wrong multiplier parameter is warned about here too).
        private AnimatorStateInfo MakeStateInfo(AnimatorStateDef state, float normalizedTime)
        {
            SpeedMultiplier(state);
            return new AnimatorStateInfo(state.Name, normalizedTime);
        }

        // ---- behaviour instances ----

        private StateMachineBehaviour[] GetStateBehaviours(AnimatorStateDef state)
        {
            if (state.Behaviours.Count == 0)
            {
                return Array.Empty<StateMachineBehaviour>();
            }
            if (_behaviourInstances == null)
            {
                InstantiateBehaviours();
            }
            if (!_behaviourInstances.TryGetValue(state, out StateMachineBehaviour[] instances)
                || instances.Length != state.Behaviours.Count)
            {
                // A state (or behaviour) added to the controller after this animator made its copies.
                instances = InstantiateStateBehaviours(state);
                foreach (StateMachineBehaviour instance in instances)
                {
                    RemapBehaviourReferences(instance);
                }
            }
            return instances;
        }

        // Makes this animator's own copies of every behaviour of the controller (as Unity does when it binds the
        // controller), then points references between behaviours of the controller to this animator's copies.
        private void InstantiateBehaviours()
        {
            _behaviourInstances = new Dictionary<AnimatorStateDef, StateMachineBehaviour[]>();
            _instanceByTemplate = new Dictionary<StateMachineBehaviour, StateMachineBehaviour>(ReferenceEqualityComparer.Instance);
            var all = new List<StateMachineBehaviour>();
            foreach (AnimatorStateDef state in _controller.States)
            {
                all.AddRange(InstantiateStateBehaviours(state));
            }
            foreach (StateMachineBehaviour instance in all)
            {
                RemapBehaviourReferences(instance);
            }
        }

        private StateMachineBehaviour[] InstantiateStateBehaviours(AnimatorStateDef state)
        {
            var instances = new StateMachineBehaviour[state.Behaviours.Count];
            for (int i = 0; i < instances.Length; i++)
            {
                StateMachineBehaviour template = state.Behaviours[i];
                StateMachineBehaviour instance = template == null ? null : Instantiate(template);
                instances[i] = instance;
                if (instance != null && !_instanceByTemplate.ContainsKey(template))
                {
                    _instanceByTemplate[template] = instance;
                }
            }
            _behaviourInstances[state] = instances;
            return instances;
        }

        private void RemapBehaviourReferences(StateMachineBehaviour instance)
        {
            if (instance == null)
            {
                return;
            }
            for (Type type = instance.GetType(); type != null && type != typeof(StateMachineBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                                                           | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(instance);
                    if (value is StateMachineBehaviour reference)
                    {
                        if (_instanceByTemplate.TryGetValue(reference, out StateMachineBehaviour mine)
                            && field.FieldType.IsInstanceOfType(mine))
                        {
                            field.SetValue(instance, mine);
                        }
                    }
                    else if (value is Array array && typeof(StateMachineBehaviour).IsAssignableFrom(field.FieldType.GetElementType()))
                    {
                        var copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (copy.GetValue(i) is StateMachineBehaviour element
                                && _instanceByTemplate.TryGetValue(element, out StateMachineBehaviour elementCopy))
                            {
                                copy.SetValue(elementCopy, i);
                            }
                        }
                        field.SetValue(instance, copy);
                    }
                    else if (value is IList list && field.FieldType.IsGenericType
                             && field.FieldType.GetGenericArguments().Length == 1
                             && typeof(StateMachineBehaviour).IsAssignableFrom(field.FieldType.GetGenericArguments()[0])
                             && Activator.CreateInstance(value.GetType()) is IList copy)
                    {
                        foreach (object item in list)
                        {
                            copy.Add(item is StateMachineBehaviour element
                                     && _instanceByTemplate.TryGetValue(element, out StateMachineBehaviour elementCopy)
                                ? elementCopy
                                : item);
                        }
                        field.SetValue(instance, copy);
                    }
                }
            }
        }

        // ---- life cycle (core hooks) ----

        // Back to "no state yet" (the default state is entered on the next step) with default parameter values.
        // No OnStateExit is called (Unity does not call it when an animator is disabled or rebound).
        private void ResetToDefaults()
        {
            _generation++;
            _currentState = null;
            _normalizedTime = 0f;
            _eventsFromEntryTime = false;
            _pendingPlay = null;
            int count = _controller?.ParameterCount ?? 0;
            _floatValues = new float[count];
            _intValues = new int[count];
            _boolValues = new bool[count];
            for (int i = 0; i < count; i++)
            {
                SetDefault(i);
            }
        }

        internal override void OnBecameInactiveOrDisabled()
        {
            base.OnBecameInactiveOrDisabled();
            if (!keepAnimatorControllerStateOnDisable)
            {
                ResetToDefaults();
            }
        }

        // A copy made by Instantiate: own parameter values (copied), no state and no behaviour copies yet.
        internal override void OnCloned(Component source)
        {
            base.OnCloned(source);
            var original = (Animator)source;
            _floatValues = (float[])original._floatValues.Clone();
            _intValues = (int[])original._intValues.Clone();
            _boolValues = (bool[])original._boolValues.Clone();
            _currentState = null;
            _normalizedTime = 0f;
            _eventsFromEntryTime = false;
            _behaviourInstances = null;
            _instanceByTemplate = null;
            _pendingPlay = null;
            _callbackDepth = 0;
            _stepping = false;
            _generation = 0;
            _warnings = new HashSet<string>();
        }
    }
}
