/*
 * Lets a pod's player pick a display name from a list. The list starts with the first free name
 * for the pod's color, then every saved profile name, then "...", which opens a custom-name
 * prompt. A static set of unavailable names and static prompt events are shared by all selectors.
 * When a player is released, that name becomes unavailable to the others, and while any prompt is
 * open every selector disables itself. UpdateName rebuilds the list and writes the chosen name
 * into the pod's customization, and into PlayerManager once a descriptor exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using Photon.Pun;
using UnityEngine;


public class PlayerNameSelector : MonoBehaviour
{
    private static HashSet<string> SelectedCustomNames = new HashSet<string>();

    public PlayerCuve Cuve;
    public PhotonView PhotonView;
    public NameConfig NameConfig;

    public Animator Animator;
    public SelectionSwitcher SelectionSwitcher;
    private bool _nameSelected;

    private static List<ProfileInfo> CustomProfiles => ProfileManager.Instance.Profiles;

    string[] _names;
    /// <summary>
    /// One saved name position per color index; Update starts each move from the position saved for
    /// the current color.
    /// </summary>
    private int[] NameIndexes;
    /// <summary>
    /// Cleared by each selector's Awake.
    /// </summary>
    private static HashSet<string> _unavailableNames = new HashSet<string>();
    private static event Action NameAsked;
    private static event Action NameAskedEnd;

    string AvailableColorName;
    private string _name;
    private int _nameIndex;

    void Awake()
    {
        NameIndexes = new int[ShopConfig.Reference.CharacterColorCount()];

        _unavailableNames.Clear();

        Cuve.CuveColorChanged += OnCuveColorChanged;
        PlayerCuve.PlayerReleased += OnPlayerReleased;

        SelectionSwitcher.VerticalSwitch += OnVerticalSwitch;

        NameAsked += OnNameAsked;
        NameAskedEnd += OnNameAskedEnd;

        // The pod's stored customization gives the starting color and name. Without one, _names
        // stays unset until the first UpdateName.
        PlayerCustomization customization = PlayerManager.PlayerCustomizations[Cuve.Index];
        if (customization != null)
        {
            var currentColorIndex = customization.Index;
            var nameCustomization = new NameCustomization(NameConfig.Configs[currentColorIndex]);
            AvailableColorName = nameCustomization.GetFirstAvailableName(_unavailableNames);
            _names = Names.ToArray();

            // A name not found in the list falls back to position 0, the color's own name.
            _nameIndex = Array.IndexOf(_names, customization.MainName);
            if (_nameIndex == -1)
                _nameIndex = 0;
        }
    }

    /// <summary>
    /// When its own pod is released the name is locked. When another pod is released, that pod's
    /// name is reserved and this selector rebuilds its list.
    /// </summary>
    void OnPlayerReleased(PlayerCuve cuve)
    {
        if (Cuve == cuve)
            _nameSelected = true;

        // Once the name is locked, later releases by other pods are ignored.
        if (_nameSelected) return;

        _unavailableNames.Add(cuve.PlayerNameSelector.Name);

        _names = Names.ToArray();

        _nameIndex = Array.IndexOf(_names, Name);

        UpdateCustomization(_nameIndex);
        UpdateName();
    }

    void OnDestroy()
    {
        Cuve.CuveColorChanged -= OnCuveColorChanged;
        SelectionSwitcher.VerticalSwitch -= OnVerticalSwitch;

        NameAsked -= OnNameAsked;
        NameAskedEnd -= OnNameAskedEnd;

        PlayerCuve.PlayerReleased -= OnPlayerReleased;
    }

    /// <summary>
    /// The list order is the free color name, then the profile names, then "..."; for example,
    /// profiles A and B give [colorName, A, B, "..."].
    /// </summary>
    IEnumerable<string> Names => CustomProfiles.Select(p => p.Name).Prepend(AvailableColorName).Append("...");
    public string Name => _name;

    void OnCuveColorChanged(int currentColorIndex)
    {
        UpdateName();
    }

    /// <summary>
    /// Recomputes the free color name for the current color, takes the entry at _nameIndex, and
    /// writes it into the pod's customization and visuals.
    /// </summary>
    private void UpdateName()
    {
        var currentColorIndex = Cuve.CurrentColorIndex;
        var nameCustomization = new NameCustomization(NameConfig.Configs[currentColorIndex]);
        AvailableColorName = nameCustomization.GetFirstAvailableName(_unavailableNames);
        _names = Names.ToArray();
        _name = _names[_nameIndex];
        nameCustomization.Name = _name;
        Cuve.PlayerCustomization.Name = nameCustomization;
        Cuve.PlayerCustomization.DisplayName = _name;
        nameCustomization.ApplyTo(Cuve);

        if (PhotonNetwork.InRoom && Cuve.NetPlayer != null)
        {
            var nickName = Cuve.NetPlayer.NickName;
            // Online, the label then shows the network nickname in lowercase, cut to at most four
            // characters; for example, "Player1" becomes "play".
            Cuve.PlayerName.text = nickName.Substring(0, Math.Min(4, nickName.Length)).ToLower();
        }

        if (Cuve.PlayerDescriptor != null)
        {
            // The stored customization is only refreshed once the pod has a descriptor.
            PlayerManager.SetCustomization(Cuve.PlayerDescriptor.PlayerIndex, Cuve.PlayerCustomization);
        }
    }

    private void OnNameAsked()
    {
        // Every selector is disabled while any prompt is open, which stops its Update input.
        enabled = false;
    }

    private void OnNameAskedEnd()
    {
        enabled = true;
    }

    float _lastY;

    void Update()
    {
        if (!Cuve.Exploded && Cuve.UiAction != null && Time.timeScale != 0)
        {
            var dirY = Cuve.UiAction.Move.Y;
            int deltaY = Cuve.UiAction.GetDeltaY(_lastY);
            _lastY = dirY;


            if (deltaY != 0)
            {
                // Starts from the position saved for the current color, not from the last name
                // shown.
                _nameIndex = NameIndexes[Cuve.CurrentColorIndex];
                _nameIndex += deltaY;

                // Wraps at both ends: one past the last entry goes to 0, and -1 goes to the last
                // entry.
                if (_nameIndex >= _names.Length)
                {
                    _nameIndex = 0;
                }
                else if (_nameIndex < 0)
                {
                    _nameIndex = _names.Length - 1;
                }

                Animator.SetTrigger(AnimatorConsts.SwitchVertical);
                NameIndexes[Cuve.CurrentColorIndex] = _nameIndex;
                // Online the name is applied here. Offline it waits for OnVerticalSwitch from
                // SelectionSwitcher.
                if (PhotonNetwork.InRoom)
                {
                    PhotonView.RPC(nameof(UpdateCustomization), RpcTarget.All, _nameIndex);
                    UpdateName();
                }
            }

            // Confirming on "..." disables every selector and opens the prompt; SetCustomName or
            // Cancelled enables them again.
            if (Cuve.UiAction.InputNext.WasPressed && _name == "...")
            {
                NameAsked?.Invoke();
                UIManager.Instance.AskName(SetCustomName, Cancelled, Cuve.UiAction);
            }
        }
    }

    /// <summary>
    /// A name that matches no profile becomes a new profile, so it appears in Names and its
    /// position can be found. UpdateName then sets _name from that position.
    /// </summary>
    private void SetCustomName(string name)
    {
        _name = name;

        if (CustomProfiles.All(p => p.Name != name))
        {
            CustomProfiles.Add(new ProfileInfo(name));
        }

        _nameIndex = Names.IndexOf(name);
     
        NameAskedEnd?.Invoke();

        AudioHelpers.PlaySound(WwiseID.PLAY_UI_CREATENAME, gameObject);

        UpdateName();
    }

    private void Cancelled()
    {
        NameAskedEnd?.Invoke();
    }

    void OnVerticalSwitch()
    {
        AudioHelpers.PlaySound(WwiseID.PLAY_SFX_CHARACTER_SWITCH, gameObject);
        UpdateCustomization(_nameIndex);
        UpdateName();
    }


    [PunRPC]
    public void UpdateCustomization(int nameIndex)
    {
    }

    public void SetIndex(int currentColorIndex, int nameIndex)
    {
        var colorIndex = Cuve.CurrentColorIndex;
        // The slot written is the pod's current color, whatever currentColorIndex is passed.
        NameIndexes[colorIndex] = nameIndex;

        UpdateName();
    }
}
