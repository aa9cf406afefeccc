/*
 * Tracks input triggers raised through the static InputTriggered action while the state is active,
 * and settles each one. Watched names are kept pending together with the update count at which
 * they were raised. Each OnStateUpdate checks them and resets any trigger still set after two more
 * updates. When one has been consumed, it invokes AnimationLockTime.TriggerLock and resets the
 * TriggersToReset group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TriggerWatcher : StateMachineBehaviour
{
    private string[] _watched;
    [Help("Regarde tous les triggers 'TriggersToReset' et chaque trigger qui n'est pas consommé en 1 trame est reset.", NonEditor.MessageType.Info, order = 2)]
    [EnumMask(order = 2)]
    public UIInput TriggersToWatch;
    public AnimationResetMultiInputTrigger TriggersToReset;

    public static Action<string> InputTriggered;

    private List<TriggerInfo> _set;
    /// <summary>
    /// Counts OnStateUpdate calls rather than rendered frames, and is not reset on entry.
    /// </summary>
    int _currentFrame;
    private struct TriggerInfo
    {
        public int Frame;
        public string TriggerName;
        public TriggerInfo(int frame, string triggerName)
        {
            Frame = frame;
            TriggerName = triggerName;
        }
    }

    public override void OnStateEnter(Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        InputTriggered += SetTriggerInfo;
        _watched = TriggersToWatch.GetMaskNames().ToArray();
        _set = new List<TriggerInfo>(_watched.Length);
    }

    public override void OnStateExit(Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        InputTriggered -= SetTriggerInfo;
    }

    public override void OnStateUpdate(Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex)
    {
        CheckTriggersConsumption(animator);
        _currentFrame++;
    }

    private void SetTriggerInfo(string triggerName)
    {
        // A name that is already pending is ignored, so repeats keep the first count.
        if (_watched.Contains(triggerName)
            && !_set.Any(info => info.TriggerName == triggerName))
        {
            _set.Add(new TriggerInfo(_currentFrame, triggerName));
        }
    }

    private void CheckTriggersConsumption(Animator animator)
    {
        int i = 0;
        while (i < _set.Count)
        {
            if (animator.GetBool(_set[i].TriggerName))
            {
                // A trigger raised at count 5 survives the checks at 5 and 6 and is reset at 7,
                // since 5 < 6.
                if (_set[i].Frame < _currentFrame - 1)
                {
                    animator.ResetTrigger(_set[i].TriggerName);
                    _set.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            else
            {
                // GetBool returning false means the trigger is no longer set, which is taken here
                // as consumed by a transition.
                AnimationLockTime.TriggerLock?.Invoke(animator);
                TriggersToReset.ResetTrigger(animator);
                // Removal shifts later items down, so i is not advanced.
                _set.RemoveAt(i);
            }
        }
    }
}
