/*
 * Takes a snapshot of every animator parameter under a name and writes it back later. Entering the
 * state restores whatever was last saved under SaveDataName, and Time chooses whether saving
 * happens on each update or on exit. Snapshots live in a static dictionary, so all instances and
 * animators share them and they outlive the state.
 */
using UnityEngine;

public class AnimationSaveParameters : StateMachineBehaviour {
    /// <summary>
    /// One parameter's name, type and boxed value. GetValue reads the live value from an animator,
    /// and SetValue writes the stored Value back by name.
    /// </summary>
    public struct ParameterInfo {
        public string Name;
        public AnimatorControllerParameterType Type;
        public object Value;

        public object GetValue(Animator animator) {
            switch (Type) {
                case AnimatorControllerParameterType.Float:
                    return animator.GetFloat(Name);
                case AnimatorControllerParameterType.Int:
                    return animator.GetInteger(Name);
                case AnimatorControllerParameterType.Bool:
                // Triggers are read and written through the bool accessors.
                case AnimatorControllerParameterType.Trigger:
                    return animator.GetBool(Name);
            }

            // Any other parameter type yields null.
            return null;
        }

        public void SetValue(Animator animator) {
            switch (Type) {
                case AnimatorControllerParameterType.Float:
                    animator.SetFloat(Name, (float) Value);
                    break;
                case AnimatorControllerParameterType.Int:
                    animator.SetInteger(Name, (int) Value);
                    break;
                case AnimatorControllerParameterType.Bool:
                case AnimatorControllerParameterType.Trigger:
                    animator.SetBool(Name, (bool) Value);
                    break;
            }
        }
    }

    public AnimationEffectTime Time;
    public string SaveDataName;

    private void SaveParameters(Animator animator) {
        var parameters = new ParameterInfo[animator.parameterCount];
        for (int i = 0; i < animator.parameterCount; i++) {
            var parameter = animator.parameters[i];
            // The struct is an array element, so Value is assigned through the index to change the
            // stored element itself.
            parameters[i] = new ParameterInfo {Type = parameter.type, Name = parameter.name};
            parameters[i].Value = parameters[i].GetValue(animator);
        }

        // Overwrites any earlier snapshot saved under the same name.
        _saveData[SaveDataName] = parameters;
    }

    /// <summary>
    /// Keyed by SaveDataName and static, so a snapshot saved by one instance can be restored by
    /// another that uses the same name.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, ParameterInfo[]> _saveData =
        new System.Collections.Generic.Dictionary<string, ParameterInfo[]>();

    private void RestoreParameters(Animator animator) {
        // A name that was never saved leaves parameters null, and the restore then does nothing.
        _saveData.TryGetValue(SaveDataName, out ParameterInfo[] parameters);
        if(parameters == null) return;
        // Values are written back in saved order, each by its parameter name.
        for (int i = 0; i < parameters.Length; i++) {
            parameters[i].SetValue(animator);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        RestoreParameters(animator);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationEffectTime.OnStateUpdate)
            SaveParameters(animator);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationEffectTime.OnStateExit) 
            SaveParameters(animator);
    }
}
