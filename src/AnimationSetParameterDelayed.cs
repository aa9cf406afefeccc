/*
 * Sets an animator parameter to a fixed value once a delay has elapsed after state entry. The
 * delay comes from the Delay field or, when DelayIsParameter is set, from a float parameter read
 * at entry. Each update subtracts the frame time until the delay reaches zero; SetValue then
 * writes once, and _delayEnded stops further work until the next entry.
 */
using UnityEngine;

public class AnimationSetParameterDelayed<T> : StateMachineBehaviour
{
    public string ParameterName;
    public T Value;
    public bool DelayIsParameter;
    [ConditionalField("DelayIsParameter", false)]
    public float Delay;
    [ConditionalField("DelayIsParameter", true)]
    public string DelayParameterName;
    [ConditionalField("DelayIsParameter", true)]
    [ReadOnly]
    public int DelayParameterNameHash;

    private float _currentDelay;
    private bool _delayEnded;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (DelayIsParameter)
        {
            // Overwrites the Delay field, which then holds the last value read.
            Delay = animator.GetFloat(DelayParameterNameHash);
        }
        _currentDelay = Delay;
        _delayEnded = false;
    }

    public override void OnStateUpdate(
        Animator animator,
        AnimatorStateInfo animatorStateInfo,
        int layerIndex
    )
    {
        if (_delayEnded)
        {
            return;
        }
        // In AnimatePhysics mode the animator steps with physics, so the fixed step is subtracted
        // instead of the frame time.
        if (animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
        {
            _currentDelay -= Time.fixedDeltaTime;
        }
        else
        {
            _currentDelay -= Time.deltaTime;
        }
        // Time is subtracted before this test, so a Delay of 0.1 with 0.016-second frames ends on
        // the seventh update (0.1 - 7 × 0.016 = -0.012).
        if (_currentDelay <= 0)
        {
            _delayEnded = true;
            SetValue(animator);
        }
    }

    private void OnValidate()
    {
        if (DelayParameterName != null)
        {
            DelayParameterNameHash = Animator.StringToHash(DelayParameterName);
        }
    }

    private void SetValue(Animator animator)
    {
        if (typeof(T) == typeof(bool))
        {
            animator.SetBool(ParameterName, (bool)(object)Value);
        }
        else if (typeof(T) == typeof(int))
        {
            animator.SetInteger(ParameterName, (int)(object)Value);
        }
        else if (typeof(T) == typeof(float))
        {
            animator.SetFloat(ParameterName, (float)(object)Value);
        }
    }
}
