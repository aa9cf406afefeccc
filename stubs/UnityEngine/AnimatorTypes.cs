// Stand-in for UnityEngine's Animator value types (StateMachineBehaviour, AnimatorStateInfo, AnimatorControllerParameter and
// the Animator enums): plain, in-process; not Unity's code. The states they describe come from the RuntimeAnimatorController
// that the start (Host) builds in AnimatorController.cs (the part Unity's Animator Controller asset plays).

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
        AlwaysAnimate = 0,
        // No update unless an enabled Renderer is on the animator's object or below it (UI objects have none).
        CullCompletely = 2
    }

    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    // One parameter of a controller: its name, hash, type and default value.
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

        internal AnimatorControllerParameter Copy() => (AnimatorControllerParameter)MemberwiseClone();

        public override string ToString() => $"{_name} ({type})";
    }

    // A snapshot of the state an Animator is in (only layer 0 exists here).
    public struct AnimatorStateInfo
    {
        private readonly string _stateName;

        internal AnimatorStateInfo(string stateName, float normalizedTime)
        {
            _stateName = stateName;
            this.normalizedTime = normalizedTime;
        }

        // Time in the state in units of its length: the integer part counts the loops, it goes past 1 when not looping.
        public float normalizedTime { get; }

        public override string ToString() => $"{_stateName ?? "(none)"} t={normalizedTime:0.###}";
    }

    // Script attached to an animator state. The start gives the template instances to the controller's states; every
    // Animator makes its own copies (Object.Instantiate) and calls them.
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        // Called when the animator enters the state (the step it is entered in).
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        // Called on each animator step between OnStateEnter and OnStateExit.
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        // Called when the animator leaves the state by a transition or Play (not when it is disabled or destroyed).
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
