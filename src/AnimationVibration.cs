/*
 * Rumbles the controller tied to an animator, either for a set duration when its state is entered
 * or exited, or on every frame it spends in the state. The device comes from an IDeviceHolder on
 * the animator's object, falling back to the first connected InControl device. Timed rumbles run
 * as a coroutine started on a MonoBehaviour of that object. Nothing happens while vibrations are
 * turned off in settings.
 */
using System.Collections;
using System.Linq;
using InControl;
using UnityEngine;

public class AnimationVibration : StateMachineBehaviour {
    public AnimationEffectTime Time;
    public bool Asymmetrical;
    [ConditionalField(nameof(Asymmetrical), true)]
    public Vector2 Vibration;
    [ConditionalField(nameof(Asymmetrical), false)]
    public float Intensity;
    [VisibleIf(nameof(DurationVisible), false)]
    public float Duration;

    private IDeviceHolder _holder;
    private MonoBehaviour _behaviour;
    private InputDevice _device;

    /// <summary>
    /// Returns false for OnStateUpdate, where Duration is not used.
    /// </summary>
    public bool DurationVisible() {
        return Time != AnimationEffectTime.OnStateUpdate;
    }
    
    /// <summary>
    /// Re-evaluated on every access, so the holder's current device is used and the fallback
    /// follows device changes.
    /// </summary>
    private InputDevice Device => _holder != null && _holder.Device != null ? _holder.Device : InputManager.Devices.WhereNotNull().FirstOrDefault();
    private GlobalGameConfig Config => ScriptableObjectReferences.Instance.GlobalGameConfig;

    private void Vibrate(Animator animator) {
        if(!SettingsManager.VibrationsEnabled) return;
        if (_holder == null) {
            _holder = animator.GetComponent<IDeviceHolder>();
            // The holder is cast to MonoBehaviour so it can host the coroutine. With no holder,
            // any MonoBehaviour on the object is used instead.
            _behaviour = (MonoBehaviour) _holder;
            if(_behaviour == null)
                _behaviour = animator.GetComponent<MonoBehaviour>();
        }

        if (Time != AnimationEffectTime.OnStateUpdate) {
            _behaviour.StartCoroutine(VibrateFor(Duration));
        }
        else {
            _behaviour.StartCoroutine(VibrateFor(0));
        }
    }

    /// <summary>
    /// Sends the rumble again on every update without a coroutine; OnStateExit stops it when the
    /// state ends.
    /// </summary>
    private void VibrateSingleFrame(Animator animator) {
        if(!SettingsManager.VibrationsEnabled) return;
        if (_holder == null) {
            _holder = animator.GetComponent<IDeviceHolder>();
            _behaviour = (MonoBehaviour) _holder;
        }

        VibrateImpl();
    }

    /// <summary>
    /// Stops any rumble on the current device when this behaviour is destroyed.
    /// </summary>
    private void OnDestroy() {
        Device?.StopVibration();
    }

    /// <summary>
    /// Asymmetrical sends separate strengths taken from Vibration's x and y. Otherwise the single
    /// Intensity value is sent.
    /// </summary>
    private void VibrateImpl() {
        if(Asymmetrical)
            Device?.Vibrate(Vibration.x, Vibration.y);
        else
            Device?.Vibrate(Intensity);
    }
    
    /// <summary>
    /// The do-while runs its body before checking, so it rumbles once per frame until more than
    /// duration seconds have passed, then stops. With duration 0.5 and frames at 0, 0.3 and 0.6
    /// seconds, it vibrates at 0 and 0.3, sees 0.6 and stops.
    /// </summary>
    IEnumerator VibrateFor(float duration) {
        var time = UnityEngine.Time.time;
        do {
            VibrateImpl();
            yield return null;
        } while (UnityEngine.Time.time - time <= duration);
        StopVibrations();
    }

    private void StopVibrations() {
        Device?.StopVibration();
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationEffectTime.OnStateEnter) {
            Vibrate(animator);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time != AnimationEffectTime.OnStateUpdate) return;
        VibrateSingleFrame(animator);
    }

    /// <summary>
    /// In per-update mode, leaving the state stops the rumble that was sent every frame.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (Time == AnimationEffectTime.OnStateExit) {
            Vibrate(animator);
        } else if (Time == AnimationEffectTime.OnStateUpdate) {
            StopVibrations();
        }
    }
}
