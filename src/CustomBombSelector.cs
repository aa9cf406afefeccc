/*
 * Lets one player browse the bomb list from ShopConfig with left and right input, then confirm or
 * cancel a choice. OnEnable binds the player's name, colour and input and restores the last browse
 * position. Update polls input each frame, and UpdateBomb pushes the current bomb to the icon, the
 * label and BombDispenser.CustomBombs for this player. Browse positions live in a static array
 * shared by every selector, so they survive disable and re-enable.
 */
using System;
using InControl;
using UnityEngine;
using UnityEngine.UI;

public class CustomBombSelector : MonoBehaviour
{
    private static readonly int ReadyHash = Animator.StringToHash("Ready");

    public UIAction UIAction;
    public int PlayerIndex;

    public Image BombImage;
    public Text BombText;
    public Text PlayerText;

    public ShopConfig ShopConfig;

    public Animator Animator;

    [ReadOnly]
    public bool Selected;
    public event Action<CustomBombSelector> BombSelected;
    public event Action<CustomBombSelector> BombUnselected;


    private BombShopItem _currentBomb;

    /// <summary>
    /// One slot per player, indexed by PlayerIndex; -1 means this player has not browsed yet.
    /// </summary>
    private static int[] s_indexes;

    private void OnEnable()
    {
        if (s_indexes == null)
        {
            s_indexes = new int[PlayerManager.MaxPlayerCount];
            for (int i = 0; i < PlayerManager.MaxPlayerCount; i++)
            {
                s_indexes[i] = -1;
            }
        }
        PlayerText.text = PlayerManager.PlayerCustomizations[PlayerIndex].MainName;
        UIAction = PlayerManager.Players[PlayerIndex].UiAction;

        if (_bombIndex == -1)
        {
            // On a player's first visit the browser starts at entry 2 of BombShopItems, so that
            // list needs at least three entries.
            _bombIndex = 2;
        }        
        _currentBomb = ShopConfig.GetNextBombNoCustom(ShopConfig.BombShopItems[_bombIndex].ItemID);
        UpdateBomb();
        PlayerText.color = PlayerManager.PlayerCustomizations[PlayerIndex].MainColor;
    }

    private int _bombIndex
    {
        get => s_indexes[PlayerIndex];
        set => s_indexes[PlayerIndex] = value;
    }

    public void Reinit()
    {
        Selected = false;
        Animator.SetBool(ReadyHash, false);
        // Only the static browse index survives this. Selected and the animator's Ready flag are
        // cleared before the object is deactivated.
        gameObject.SetActive(false);
        AnimatorUtils.SetEnabled(Animator, false);
    }

    // Update is called once per frame
    private void Update()
    {
        if (UIAction == null)
            return;

        UIAction.Update();
        if (UIAction.LeftWasPressed && !Selected)
        {
            // Navigation is ignored while Selected is true. The index moves first, and the bomb
            // shown is then looked up from the entry at the new index.
            _bombIndex = GameplayUtils.Add(_bombIndex, -1, ShopConfig.BombShopItems.Length);
            _currentBomb = ShopConfig.GetPreviousBombNoCustom(ShopConfig.BombShopItems[_bombIndex].ItemID);
            UpdateBomb();
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, gameObject);
        }
        if (UIAction.RightWasPressed && !Selected)
        {
            _bombIndex = GameplayUtils.Add(_bombIndex, 1, ShopConfig.BombShopItems.Length);
            _currentBomb = ShopConfig.GetNextBombNoCustom(ShopConfig.BombShopItems[_bombIndex].ItemID);
            UpdateBomb();
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_MOVESELECT, gameObject);
        }

        if (UIAction.InputNext.WasPressed && !Selected)
        {
            Selected = true;
            BombSelected?.Invoke(this);
            Animator.SetBool(ReadyHash, true);
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_VALIDATE, gameObject);
        }

        // This is checked after the confirm branch. If confirm and back both register in one
        // frame, the selector selects and then unselects at once, raising both events.
        if (UIAction.BackInput.WasPressed && Selected)
        {
            Selected = false;
            BombUnselected?.Invoke(this);
            Animator.SetBool(ReadyHash, false);
            AudioHelpers.PlaySound(WwiseID.PLAY_UI_BACK, gameObject); 
        }
    }

    private void UpdateBomb()
    {
        BombImage.sprite = _currentBomb.ItemIcon;
        BombText.text = _currentBomb.CustomScreenName;
        BombDispenser.CustomBombs[PlayerIndex] = _currentBomb.BombPrefab;
    }
}
