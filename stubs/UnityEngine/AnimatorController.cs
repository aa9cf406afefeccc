// Stand-in for UnityEngine's Animator Controller asset (RuntimeAnimatorController): plain, in-process; not Unity's code.
// Unity's controller assets are not here: the start (Host) builds each controller with the builder below, which plays the
// part of the asset (parameters, states with their StateMachineBehaviours and animation events, transitions).
//
// Builder (one controller is an asset: it can be shared by any number of Animators, each keeps its own values and state):
//   var c = new RuntimeAnimatorController("UI");
//   c.AddTrigger("Pause").AddBool("Draw").AddInt("Language", 0).AddFloat("Cooldown", 1f);
//   c.AddParameter("Pause", AnimatorControllerParameterType.Trigger);  // or with a default: (name, type, float|int|bool)
//   AnimatorStateDef idle = c.AddState("Idle");  // first state added = default state
//   AnimatorStateDef fight = c.AddState("Fight", 2f, false, someBehaviour);  // (name, length s, loop, behaviour templates...)
//   fight.AddEvent(1f, "StartFight");  // SendMessage at normalized time 1 (optional arg)
//   fight.WithSpeed(1f, "FightSpeed");  // speed, optional multiplier float parameter
//   c.AddTransition(idle, fight, AnimatorCondition.If("Start"));  // conditions: all must hold
//   c.AddTransition(fight, idle, exitTime: 1f);  // has exit time: needs normalizedTime >= 1
//   c.AddAnyStateTransition(idle, AnimatorCondition.If("Pause"));  // CanTransitionToSelf = true as in Unity
//   conditions: If(p) (bool true / trigger set), IfNot(p), Equals(p, int), or new AnimatorCondition(mode, p, threshold).
// A transition with neither conditions nor exit time never fires (Unity ignores it too). Transitions are instant.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7
    }

    // A condition of a transition on one parameter (as in Unity's editor: mode, parameter, threshold).
    public struct AnimatorCondition
    {
        public AnimatorCondition(AnimatorConditionMode mode, string parameter, float threshold = 0f)
        {
            this.mode = mode;
            this.parameter = parameter;
            this.threshold = threshold;
        }

        public AnimatorConditionMode mode { get; }

        public string parameter { get; }

        public float threshold { get; }

        // A bool parameter is true, or a trigger is set (the transition then consumes the trigger).
        public static AnimatorCondition If(string parameter) => new AnimatorCondition(AnimatorConditionMode.If, parameter);

        // A bool parameter is false (or a trigger is not set).
        public static AnimatorCondition IfNot(string parameter) => new AnimatorCondition(AnimatorConditionMode.IfNot, parameter);

        public static AnimatorCondition Equals(string parameter, int value) => new AnimatorCondition(AnimatorConditionMode.Equals, parameter, value);

        public override string ToString() => $"{mode} {parameter} {threshold}";
    }

    // An animation event of a state: at a normalized time, SendMessage(FunctionName, Argument) on the animator's object.
    public sealed class AnimatorEventDef
    {
        internal AnimatorEventDef(float normalizedTime, string functionName, object argument)
        {
            NormalizedTime = normalizedTime;
            FunctionName = functionName;
            Argument = argument;
        }

        public float NormalizedTime { get; }

        public string FunctionName { get; }

        public object Argument { get; }
    }

    // A state of a controller (layer 0 only): length, looping, speed, behaviour templates, events, outgoing transitions.
    public sealed class AnimatorStateDef
    {
        private readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
        private readonly List<AnimatorEventDef> _events = new List<AnimatorEventDef>();
        private readonly List<AnimatorTransitionDef> _transitions = new List<AnimatorTransitionDef>();

        internal AnimatorStateDef(RuntimeAnimatorController controller, string name, float length, bool loop)
        {
            Controller = controller;
            Name = name;
            NameHash = Animator.StringToHash(name);
            FullPathHash = Animator.StringToHash(RuntimeAnimatorController.BaseLayerName + "." + name);
            EffectiveLength = length > 0f ? length : 1f;
            Loop = loop;
        }

        internal RuntimeAnimatorController Controller { get; }

        public string Name { get; }

        public int NameHash { get; }

        // Hash of "Base Layer.name".
        public int FullPathHash { get; }

        // Length in seconds at speed 1 (the clip's length). 0 or less counts as 1 s, as an empty state.
        internal float EffectiveLength { get; }

        public bool Loop { get; set; }

        public float Speed { get; set; } = 1f;

        // Name of a float parameter that multiplies Speed (Unity's "Multiplier"), or null.
        public string SpeedParameter { get; set; }

        public IReadOnlyList<StateMachineBehaviour> Behaviours => _behaviours;

        public IReadOnlyList<AnimatorEventDef> Events => _events;

        public IReadOnlyList<AnimatorTransitionDef> Transitions => _transitions;

        // Adds a behaviour template (each Animator calls its own copy of it). Add them before animators use the state.
        public AnimatorStateDef AddBehaviour(StateMachineBehaviour behaviour)
        {
            if (behaviour == null)
            {
                throw new ArgumentNullException(nameof(behaviour));
            }
            _behaviours.Add(behaviour);
            return this;
        }

        // An animation event: when the state's normalized time reaches it (each loop when looping), the animator's
        // object gets SendMessage(functionName, argument, DontRequireReceiver).
        public AnimatorStateDef AddEvent(float normalizedTime, string functionName, object argument = null)
        {
            if (string.IsNullOrEmpty(functionName))
            {
                throw new ArgumentException("An animation event needs a function name.", nameof(functionName));
            }
            _events.Add(new AnimatorEventDef(normalizedTime, functionName, argument));
            _events.Sort((a, b) => a.NormalizedTime.CompareTo(b.NormalizedTime));
            return this;
        }

        public AnimatorStateDef WithSpeed(float speed, string multiplierParameter = null)
        {
            Speed = speed;
            SpeedParameter = multiplierParameter;
            return this;
        }

        internal void AddOutgoing(AnimatorTransitionDef transition) => _transitions.Add(transition);

        public override string ToString() => Name;
    }

    // An instant transition to Destination from Source (null = Any State).
    public sealed class AnimatorTransitionDef
    {
        private readonly List<AnimatorCondition> _conditions = new List<AnimatorCondition>();

        internal AnimatorTransitionDef(AnimatorStateDef source, AnimatorStateDef destination, float? exitTime,
            AnimatorCondition[] conditions)
        {
            Source = source;
            Destination = destination;
            ExitTime = exitTime;
            if (conditions != null)
            {
                _conditions.AddRange(conditions);
            }
        }

        public AnimatorStateDef Source { get; }

        public AnimatorStateDef Destination { get; }

        // When set, the transition needs the current state's normalizedTime >= ExitTime.
        public float? ExitTime { get; set; }

        public bool HasExitTime => ExitTime.HasValue;

        // Any State transitions only: may it fire when the destination is already the current state (Unity's default: true).
        public bool CanTransitionToSelf { get; set; } = true;

        public IReadOnlyList<AnimatorCondition> Conditions => _conditions;

        public AnimatorTransitionDef AddCondition(AnimatorCondition condition)
        {
            _conditions.Add(condition);
            return this;
        }

        public AnimatorTransitionDef WithCanTransitionToSelf(bool value)
        {
            CanTransitionToSelf = value;
            return this;
        }

        public override string ToString() => $"{Source?.Name ?? "Any State"} -> {Destination.Name}";
    }

    // The controller asset built by the start: parameters (with defaults), states and transitions of the base layer.
    // Shared by the Animators that use it; per-animator values and state live in each Animator.
    public class RuntimeAnimatorController : Object
    {
        internal const string BaseLayerName = "Base Layer";

        private readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
        private readonly Dictionary<string, int> _parameterIndexByName = new Dictionary<string, int>();
        private readonly Dictionary<int, int> _parameterIndexByHash = new Dictionary<int, int>();
        private readonly List<AnimatorStateDef> _states = new List<AnimatorStateDef>();
        private readonly Dictionary<int, AnimatorStateDef> _stateByHash = new Dictionary<int, AnimatorStateDef>();
        private readonly List<AnimatorTransitionDef> _anyStateTransitions = new List<AnimatorTransitionDef>();

        public RuntimeAnimatorController(string name = "AnimatorController")
        {
            this.name = name;
        }

        public AnimatorStateDef DefaultState => _states.Count > 0 ? _states[0] : null;

        public IReadOnlyList<AnimatorStateDef> States => _states;

        public IReadOnlyList<AnimatorTransitionDef> AnyStateTransitions => _anyStateTransitions;

        public int ParameterCount => _parameters.Count;

        // ---- parameters ----

        public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type) =>
            AddParameterDef(name, type, 0f, 0, false);

        public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type, float defaultValue) =>
            AddParameterDef(name, type, defaultValue, (int)defaultValue, defaultValue != 0f);

        public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type, int defaultValue) =>
            AddParameterDef(name, type, defaultValue, defaultValue, defaultValue != 0);

        public RuntimeAnimatorController AddParameter(string name, AnimatorControllerParameterType type, bool defaultValue) =>
            AddParameterDef(name, type, defaultValue ? 1f : 0f, defaultValue ? 1 : 0, defaultValue);

        public RuntimeAnimatorController AddFloat(string name, float defaultValue = 0f) =>
            AddParameter(name, AnimatorControllerParameterType.Float, defaultValue);

        public RuntimeAnimatorController AddInt(string name, int defaultValue = 0) =>
            AddParameter(name, AnimatorControllerParameterType.Int, defaultValue);

        public RuntimeAnimatorController AddBool(string name, bool defaultValue = false) =>
            AddParameter(name, AnimatorControllerParameterType.Bool, defaultValue);

        public RuntimeAnimatorController AddTrigger(string name) =>
            AddParameter(name, AnimatorControllerParameterType.Trigger);

        private RuntimeAnimatorController AddParameterDef(string name, AnimatorControllerParameterType type, float defaultFloat,
            int defaultInt, bool defaultBool)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A parameter needs a name.", nameof(name));
            }
            if (_parameterIndexByName.ContainsKey(name))
            {
                throw new ArgumentException($"Controller '{this.name}' already has a parameter '{name}'.", nameof(name));
            }
            var parameter = new AnimatorControllerParameter
            {
                name = name,
                type = type,
                defaultFloat = type == AnimatorControllerParameterType.Float ? defaultFloat : 0f,
                defaultInt = type == AnimatorControllerParameterType.Int ? defaultInt : 0,
                defaultBool = type == AnimatorControllerParameterType.Bool && defaultBool
            };
            if (_parameterIndexByHash.ContainsKey(parameter.nameHash))
            {
                throw new ArgumentException($"Parameter '{name}' has the same hash as another parameter.", nameof(name));
            }
            _parameterIndexByName[name] = _parameters.Count;
            _parameterIndexByHash[parameter.nameHash] = _parameters.Count;
            _parameters.Add(parameter);
            return this;
        }

        internal AnimatorControllerParameter GetParameterDef(int index) => _parameters[index];

        internal bool TryGetParameterIndex(string name, out int index) => _parameterIndexByName.TryGetValue(name, out index);

        internal bool TryGetParameterIndex(int hash, out int index) => _parameterIndexByHash.TryGetValue(hash, out index);

        internal AnimatorControllerParameter[] CopyParameters()
        {
            var copy = new AnimatorControllerParameter[_parameters.Count];
            for (int i = 0; i < copy.Length; i++)
            {
                copy[i] = _parameters[i].Copy();
            }
            return copy;
        }

        // ---- states ----

        // Adds a state of `length` seconds; `behaviours` are templates (each Animator calls its own copies).
        public AnimatorStateDef AddState(string name, float length = 1f, bool loop = false, params StateMachineBehaviour[] behaviours)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A state needs a name.", nameof(name));
            }
            var state = new AnimatorStateDef(this, name, length, loop);
            if (_stateByHash.ContainsKey(state.NameHash) || _stateByHash.ContainsKey(state.FullPathHash))
            {
                throw new ArgumentException($"Controller '{this.name}' already has a state '{name}'.", nameof(name));
            }
            _stateByHash[state.NameHash] = state;
            _stateByHash[state.FullPathHash] = state;
            _states.Add(state);
            if (behaviours != null)
            {
                foreach (StateMachineBehaviour behaviour in behaviours)
                {
                    state.AddBehaviour(behaviour);
                }
            }
            return state;
        }

        public AnimatorStateDef AddState(string name, params StateMachineBehaviour[] behaviours) =>
            AddState(name, 1f, false, behaviours);

        public AnimatorStateDef GetState(string name) => name == null ? null : FindState(Animator.StringToHash(name));

        internal AnimatorStateDef FindState(int hash) => _stateByHash.TryGetValue(hash, out AnimatorStateDef state) ? state : null;

        // ---- transitions ----

        // A transition taken when all conditions hold (at least one condition, or use an exit time).
        public AnimatorTransitionDef AddTransition(AnimatorStateDef from, AnimatorStateDef to, params AnimatorCondition[] conditions) =>
            AddTransition(from, to, null, conditions);

        public AnimatorTransitionDef AddTransition(AnimatorStateDef from, AnimatorStateDef to, float? exitTime,
            params AnimatorCondition[] conditions)
        {
            CheckOwnState(from, nameof(from));
            CheckOwnState(to, nameof(to));
            var transition = new AnimatorTransitionDef(from, to, exitTime, conditions);
            from.AddOutgoing(transition);
            return transition;
        }

        public AnimatorTransitionDef AddAnyStateTransition(AnimatorStateDef to, params AnimatorCondition[] conditions)
        {
            CheckOwnState(to, nameof(to));
            var transition = new AnimatorTransitionDef(null, to, null, conditions);
            _anyStateTransitions.Add(transition);
            return transition;
        }

        private void CheckOwnState(AnimatorStateDef state, string argument)
        {
            if (state == null)
            {
                throw new ArgumentNullException(argument);
            }
            if (state.Controller != this)
            {
                throw new ArgumentException($"State '{state.Name}' belongs to another controller.", argument);
            }
        }
    }
}
