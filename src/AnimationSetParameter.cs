/*
 * Writes a fixed value into an animator parameter at state entry, on each update or at exit, and
 * can remember what it wrote. The non-generic base owns a static store shared by every subclass
 * and instance. The generic class picks its target animator once on entry. SetValue then
 * dispatches on T to the matching Animator setter by hashed name and records the value under the
 * hash plus StoreGlobalIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSetParameter : StateMachineBehaviour
{
    protected static Dictionary<int, object> _storedValues = new Dictionary<int, object>();

    /// <summary>
    /// Returns null for a key that was never stored, so callers must check before unboxing.
    /// </summary>
    public static object GetStoredValue(int key)
    {
        if (_storedValues.ContainsKey(key))
        {
            return _storedValues[key];
        }
        return null;
    }
}

public abstract class AnimationSetParameter<T> : AnimationSetParameter
{
    public AnimationEffectTime Time;

    [ValidValues("ParameterNames")]
    public string ParameterName;
    /// <summary>
    /// Filled from ParameterName by OnValidate; SetValue uses only this hash, so it must be
    /// refreshed whenever the name changes.
    /// </summary>
    [ReadOnly]
    public int ParameterNameHash;
    public T Value;

    //Store Value
    public bool StoreValue;
    public int StoreGlobalIndex;

    //Animator
    [ConditionalField("SelfAnimator", false, order = 0)]
    [GuidReference(order = 1)]
    public GuidReference TargetAnimator;
    [VisibleIf("ShowSelfAnimator", false)]
    public bool SelfAnimator = true;
    private Animator _targetAnimator;

    public bool ShowSelfAnimator()
    {
        return TargetAnimator == null || TargetAnimator.IsEmpty;
    }

    private void SetValue()
    {
        // T is fixed for each closed type; any T other than bool, int or float sets no parameter
        // but can still be stored.
        if (typeof(T) == typeof(bool))
        {
            _targetAnimator.SetBool(ParameterNameHash, (bool)(object)Value);
        }
        else if (typeof(T) == typeof(int))
        {
            _targetAnimator.SetInteger(ParameterNameHash, (int)(object)Value);
        }
        else if (typeof(T) == typeof(float))
        {
            _targetAnimator.SetFloat(ParameterNameHash, (float)(object)Value);
        }
        if (StoreValue)
        {
            // For example, hash 1000 with StoreGlobalIndex 2 is stored under key 1002.
            _storedValues[ParameterNameHash + StoreGlobalIndex] = Value;
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Resolved only once per instance; later entries reuse the cached animator.
        if (_targetAnimator == null)
        {
            if (SelfAnimator)
            {
                _targetAnimator = animator;
            }
            else if (TargetAnimator?.gameObject?.GetComponent<Animator>() != null)
            {
                _targetAnimator = TargetAnimator.gameObject.GetComponent<Animator>();
            }
        }
        if (Time == AnimationEffectTime.OnStateEnter)
        {
            SetValue();
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateUpdate)
        {
            SetValue();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (Time == AnimationEffectTime.OnStateExit)
        {
            SetValue();
        }
    }

    protected IList<string> ParameterNames()
    {
        return null;
    }

    private void OnValidate()
    {
        if (ParameterName != null)
        {
            ParameterNameHash = Animator.StringToHash(ParameterName);
        }
    }
}
