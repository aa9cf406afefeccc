// Stand-in for UnityEngine's Animator value types (StateMachineBehaviour, AnimatorStateInfo, AnimatorControllerParameter and
// the Animator enums): plain, in-process; not Unity's code. The states they describe come from the RuntimeAnimatorController
// that the start (Host) builds in AnimatorController.cs (the part Unity's Animator Controller asset plays).
using System;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public enum AnimatorCullingMode
    {
        /// <summary>The animator always updates.</summary>
        AlwaysAnimate = 0,
        /// <summary>Updates always (transforms are not written here anyway).</summary>
        CullUpdateTransforms = 1,
        /// <summary>No update unless an enabled Renderer is on the animator's object or below it (UI objects have none).</summary>
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    /// <summary>One parameter of a controller: its name, hash, type and default value.</summary>
    public class AnimatorControllerParameter
    {
        private string _name = "";

        public string name
        {
            get => _name;
            set
            {
                _name = value ?? "";
                nameHash = Animator.StringToHash(_name);
            }
        }

        public int nameHash { get; private set; }

        public AnimatorControllerParameterType type { get; set; }

        public float defaultFloat { get; set; }

        public int defaultInt { get; set; }

        public bool defaultBool { get; set; }

        internal AnimatorControllerParameter Copy()
        {
            return new AnimatorControllerParameter
            {
                name = _name,
                type = type,
                defaultFloat = defaultFloat,
                defaultInt = defaultInt,
                defaultBool = defaultBool
            };
        }

        public override string ToString() => $"{_name} ({type})";
    }

    /// <summary>A snapshot of the state an Animator is in (only layer 0 exists here).</summary>
    public struct AnimatorStateInfo
    {
        private readonly string _stateName;
        private readonly int _shortNameHash;
        private readonly int _fullPathHash;
        private readonly int _tagHash;
        private readonly float _normalizedTime;
        private readonly float _length;
        private readonly float _speed;
        private readonly float _speedMultiplier;
        private readonly bool _loop;

        internal AnimatorStateInfo(string stateName, int shortNameHash, int fullPathHash, int tagHash, float normalizedTime,
            float length, float speed, float speedMultiplier, bool loop)
        {
            _stateName = stateName;
            _shortNameHash = shortNameHash;
            _fullPathHash = fullPathHash;
            _tagHash = tagHash;
            _normalizedTime = normalizedTime;
            _length = length;
            _speed = speed;
            _speedMultiplier = speedMultiplier;
            _loop = loop;
        }

        /// <summary>Time in the state in units of its length: the integer part counts the loops, it goes past 1 when not looping.</summary>
        public float normalizedTime => _normalizedTime;

        /// <summary>Length of the state in seconds.</summary>
        public float length => _length;

        public float speed => _speed;

        public float speedMultiplier => _speedMultiplier;

        public int shortNameHash => _shortNameHash;

        public int fullPathHash => _fullPathHash;

        public int nameHash => _fullPathHash;

        public int tagHash => _tagHash;

        public bool loop => _loop;

        /// <summary>True for the state's name or its full path "Base Layer.name".</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == _shortNameHash || hash == _fullPathHash;
        }

        public bool IsTag(string tag) => Animator.StringToHash(tag) == _tagHash;

        public override string ToString() => $"{_stateName ?? "(none)"} t={_normalizedTime:0.###}";
    }

    /// <summary>
    /// Script attached to an animator state. The start gives the template instances to the controller's states; every
    /// Animator makes its own copies (Object.Instantiate) and calls them.
    /// </summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        /// <summary>Called when the animator enters the state (the step it is entered in).</summary>
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        /// <summary>Called on each animator step between OnStateEnter and OnStateExit.</summary>
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        /// <summary>Called when the animator leaves the state by a transition or Play (not when it is disabled or destroyed).</summary>
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        /// <summary>Never called here: there are no sub-state machines (no game class overrides it).</summary>
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        /// <summary>Never called here: there are no sub-state machines (no game class overrides it).</summary>
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }
}
