/*
 * Switches a UI line between a locked and an unlocked look by swapping the text and image colours,
 * the lock icon and the lock object. It records the state in IsLocked and raises the static
 * LockChange event with the new state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemLockLine : MonoBehaviour
{
    private static readonly int InvalidHash = Animator.StringToHash("InvalidTrigger");
    /// <summary>
    /// Because it is static, one handler receives changes from every line; the bool is true when
    /// the line becomes locked.
    /// </summary>
    public static event Action<ItemLockLine, bool> LockChange;

    public Animator Animator;
    public Text Text;
    public Image Image;
    public Image LockImage;
    public Color ValidColor;
    public Color InvalidColor;
    public GameObject Lock;

    public bool IsLocked { get; private set; }

    public void ShowLock()
    {
        Text.color = InvalidColor;
        LockImage.enabled = true;
        Image.color = InvalidColor;
        this.IsLocked = true;

        Lock.SetActive(true);
        LockChange?.Invoke(this, true);
    }

    public void HideLock()
    {
        Text.color = ValidColor;
        LockImage.enabled = false;
        Image.color = ValidColor;
        this.IsLocked = false;

        Lock.SetActive(false);
        LockChange?.Invoke(this, false);
    }

    public void PlayInvalid()
    {
        Animator.SetTrigger(InvalidHash);
    }


}
