/*
 * Tracks which item lock lines report themselves locked and shows that on the play button. Each
 * LockChange event updates the locked list, then pushes the all-valid flag to the UI animator and
 * recolors the play text and image. PlayInvalid replays failure feedback on every locked line.
 * Instance is set while enabled and cleared on disable or destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemValidator : MonoBehaviour
{
    public static ItemValidator Instance;
    public Image PlayImg;
    public Text PlayTxt;
    public Color ValidColor;
    public Color InvalidColor;
    
    private void OnEnable()
    {
        ItemLockLine.LockChange += OnLockChanged;
        Instance = this;
    }

    public bool AllValid => _locked.Count == 0;

    private List<ItemLockLine> _locked = new List<ItemLockLine>(3);

    public void PlayInvalid()
    {
        _locked.ForEach(l => l.PlayInvalid());
        AudioHelpers.PlaySound(WwiseID.PLAY_BUY_ITEM_FAIL, gameObject);
    }
    
    private static readonly int ItemValidation = Animator.StringToHash("ItemValidation");

    private void OnLockChanged(ItemLockLine line, bool locked)
    {
        if(locked)
        {
            // Skipping duplicates means one unlock event is enough to remove a line, since Remove
            // drops only one entry.
            if(!_locked.Contains(line))
                _locked.Add(line);
        }
        else
        {
            _locked.Remove(line);
        }

        UIManager.Instance.Animator.SetBool(ItemValidation, AllValid);
        if(AllValid)
        {
            PlayTxt.color = ValidColor;
            PlayImg.color = ValidColor;
        }
        else
        {
            PlayTxt.color = InvalidColor;
            PlayImg.color = InvalidColor;
        }
    }
    
    private void OnDisable()
    {
        ItemLockLine.LockChange -= OnLockChanged;
        Instance = null;
    }

    private void OnDestroy()
    {
        ItemLockLine.LockChange -= OnLockChanged;
        Instance = null;
    }
}
