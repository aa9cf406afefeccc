/*
 * Turns calls to DoVerticalSwitch and DoHorizontalSwitch into events for subscribers such as the
 * pod and the name selector. It also exposes the Animator they trigger.
 */
using System;
using UnityEngine;

public class SelectionSwitcher : MonoBehaviour
{
    public Animator Animator;

    public event Action VerticalSwitch;
    public event Action HorizontalSwitch;


    public void DoVerticalSwitch()
    {
        VerticalSwitch?.Invoke();
    }

    public void DoHorizontalSwitch()
    {
        HorizontalSwitch?.Invoke();
    }
}
