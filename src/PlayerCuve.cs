/*
 * Drives one character-selection pod. The player steps left or right through character colors,
 * then confirms to explode the pod, which creates or completes a PlayerDescriptor and releases the
 * character. A static list of free color indexes is shared by every pod: ResetAvailableColors
 * refills it and each Explode takes one index out. The static CustomizationSelected event then
 * moves the other pods off the taken color. UpdateCustomization pushes the chosen color to
 * PlayerManager, the character, listeners and the particle tint, and it also runs as an RPC so
 * every client applies the same index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MyBox;
using Photon.Pun;
using UnityEngine;


public class PlayerCuve : MonoBehaviour, IDeviceHolder, ICuve
{
    [System.NonSerialized] public ControlType ControlType = ControlType.LocalController;
    
    public SpriteRenderer TargetSprite = null!;
    public Animator Animator;
    public SelectionSwitcher SelectionSwitcher;
    public ParticleSystem TargetFX;

    public PlayerController Player = null!;
    public Transform PlayerPosition;

    public Photon.Realtime.Player NetPlayer = null!;

    public PhotonView PhotonView;

    [ConditionalField(nameof(Model), true)]
    public InheritableId Model;
    

    private InControl.InputDevice _tempDevice = null;
    /// <summary>
    /// Once a descriptor exists its device wins. Until then the device given to Enable(device) is
    /// used.
    /// </summary>
    public InControl.InputDevice Device => PlayerDescriptor?.InputDevice ?? _tempDevice;

    [SerializeField]
    private int _index;
    public int Index => _index;

    public int CurrentColorIndex { get; set; }

    public string CharacterSwitchEventName;
    [ReadOnly] public uint CharacterSwitchEventId;
    public string CharacterSelectEventName;
    [ReadOnly] public uint CharacterSelectEventId;

    [SerializeField]
    private TextMesh _playerName;
    public TextMesh PlayerName => _playerName;
    
    [SerializeField] private SpriteRenderer _cuveGlass;
    public SpriteRenderer CuveGlass => _cuveGlass;

    /// <summary>
    /// Starts as the pod index and becomes the PlayerIndex of an existing descriptor tied to this
    /// pod. Explode uses it as the index for a new descriptor.
    /// </summary>
    private int _defaultPlayerDescriptorIndex;

    public PlayerNameSelector PlayerNameSelector;

    [NonSerialized] public PlayerCustomization PlayerCustomization = null!;

    /// <summary>
    /// Raised at the end of Explode. PlayerNameSelector instances handle it to lock or reserve
    /// names.
    /// </summary>
    internal static event Action<PlayerCuve> PlayerReleased = null!;
    /// <summary>
    /// Static, so every pod hears every selection; a handler ignores the selection its own pod
    /// sent.
    /// </summary>
    private static event Action<PlayerCuve, int> CustomizationSelected = null!;
    /// <summary>
    /// Color indexes still free to pick, shared by all pods. It is only read when colors are
    /// exclusive, and it must be filled by ResetAvailableColors before then.
    /// </summary>
    private static List<int> s_availableCustoIndexes = null!;
    private static GlobalGameConfig Config => ScriptableObjectReferences.Instance.GlobalGameConfig;

    public static void ResetAvailableColors()
    {
        // Fills 0 to count-1; for example, 6 colors give [0,1,2,3,4,5].
        s_availableCustoIndexes = new List<int>(Enumerable.Range(0, ShopConfig.Reference.CharacterColorCount()));
    }

    void Start()
    {
        // UseKeyboard is true only when there is no device and the control type is LocalKeyboard.
        UiAction = new UIAction(Device, UseKeyboard);
        _colorLifeTimeModule = TargetFX.colorOverLifetime;
        _minMaxGradient = _colorLifeTimeModule.color;
        // The copy of the original particle gradient lets each tint multiply the untinted key
        // colors, so tints do not build up over repeated changes.
        _gradientClone = GradientExtensions.Clone(_minMaxGradient.gradient);

        // Falls back to the customization for this pod's own index when PlayerManager has none
        // stored.
        PlayerCustomization = PlayerManager.PlayerCustomizations[_index];
        if (PlayerCustomization == null)
        {
            PlayerCustomization = PlayerManager.GetCusto(_index);
        }


        _defaultPlayerDescriptorIndex = _index;
        CurrentColorIndex = _index;
        
        // Looks for a descriptor already tied to this pod. If one is found, its stored color
        // replaces the pod-index default.
        PlayerDescriptor = PlayerManager.Players.FirstOrDefault(pd => pd != null && pd.CuveIndex == _defaultPlayerDescriptorIndex);


        if (PlayerDescriptor != null)
        {
            _defaultPlayerDescriptorIndex = PlayerDescriptor.PlayerIndex;
            CurrentColorIndex = PlayerCustomization.Index;
            PlayerNameSelector.SetIndex(CurrentColorIndex, 0);
        }

        // Moves off a color another pod already holds before showing it.
        GetAvailableColor();
        UpdateCustomization(CurrentColorIndex);

        CustomizationSelected += OnCustomizationSelected;

        SelectionSwitcher.HorizontalSwitch += OnHorizontalSwitch;


        // Indexed by the pod's Index, not by the descriptor's PlayerIndex. The slot is marked as
        // not playing while the pod waits.
        PlayerDescriptor currentDescriptor = PlayerManager.Players[Index];
        if (currentDescriptor != null)
        {
            currentDescriptor.IsPlaying = false;
        }
    }

    /// <summary>
    /// Another pod has taken a color. If this pod is still choosing, GetAvailableColor steps it to
    /// a free color and the result is shown again.
    /// </summary>
    void OnCustomizationSelected(PlayerCuve cuve, int custoIndex)
    {
        if (_exploded || cuve == this)
        {
            return;
        }

        GetAvailableColor();
        UpdateCustomization(CurrentColorIndex);
    }

    /// <summary>
    /// delta sets the search direction: +1 walks up, -1 walks down, and the index wraps through
    /// Mod. For example, with 5 colors, index 4 taken and delta 1, index 0 is tried next.
    /// </summary>
    void GetAvailableColor(int delta = 1)
    {
        if (!Config.PlayerCanSelectSameColor)
        {
            while (!Config.PlayerCanSelectSameColor && !s_availableCustoIndexes.Contains(CurrentColorIndex))
            {
                CurrentColorIndex = (CurrentColorIndex + delta).Mod(ShopConfig.Reference.CharacterColorCount());

                // Keeps the index in range if Mod ever yields a negative value.
                if (CurrentColorIndex < 0)
                    CurrentColorIndex = ShopConfig.Reference.CharacterColorCount() - 1;
            }
        }
        else
        {
            // When colors may repeat, only out-of-range indexes wrap: -1 becomes the last color,
            // and a value equal to the count becomes 0.
            if (CurrentColorIndex < 0)
                CurrentColorIndex = ShopConfig.Reference.CharacterColorCount() - 1;

            if (CurrentColorIndex >= ShopConfig.Reference.CharacterColorCount())
                CurrentColorIndex = 0;
        }

        // Records the color under the descriptor's PlayerIndex, which can differ from the pod
        // index.
        if (PlayerDescriptor != null)
            PlayerManager.SetCustomizationIndex(PlayerDescriptor.PlayerIndex, CurrentColorIndex);
    }

    void OnHorizontalSwitch()
    {
        UpdateCustomization(CurrentColorIndex);
        PlaySound();
    }

    /// <summary>
    /// Runs locally and, as an RPC, on every client with the same index. It stores the index,
    /// notifies listeners, fetches that color's customization, applies it to the character and the
    /// pod, then tints the particles.
    /// </summary>
    [PunRPC]
    public void UpdateCustomization(int currentColorIndex)
    {
        PlayerManager.SetCustomizationIndex(_index, currentColorIndex);
        CurrentColorIndex = currentColorIndex;

        CuveColorChanged?.Invoke(currentColorIndex);
        ColorChanged?.Invoke(_index, currentColorIndex);

        PlayerCustomization customization = PlayerManager.GetCusto(CurrentColorIndex);

        PlayerCustomization.Copy(customization);

        if (Player != null)
        {
            Player.ApplyCustomization(PlayerCustomization);
        }


        ColorConfig.SetValuesOn(this, customization.Cuve);



        // With no gradient in the particle module there is nothing to tint, and the descriptor's
        // stored customization is not refreshed either.
        if (_minMaxGradient.gradient == null) return;

        //Couleur tu particule
        GradientColorKey[] keyss = _minMaxGradient.gradient.colorKeys;
        // Each key is the original key color times the character's main color; for example, a
        // white key times red gives red. Only the first two keys are tinted.
        keyss[0].color = _gradientClone.colorKeys[0].color * customization.MainColor;
        keyss[1].color = _gradientClone.colorKeys[1].color * customization.MainColor;

        _minMaxGradient.gradient.colorKeys = keyss;
        // Writes the tinted gradient back through the module so the particle system uses it.
        _colorLifeTimeModule.color = _minMaxGradient;
        
        if (PlayerDescriptor != null)
        {
            PlayerManager.SetCustomization(_index, PlayerCustomization);
        }
    }


    public bool Enabled { get; private set; }

    public static event Action<int, int> ColorChanged = null!;
    public event Action<int> CuveColorChanged = null!;

    /// <summary>
    /// The device is kept only until a descriptor exists, because Device prefers the descriptor's
    /// device.
    /// </summary>
    public void Enable(InControl.InputDevice device) {
        _tempDevice = device;
        Enable();
    }

    /// <summary>
    /// Reuses a stored customization and its color when PlayerManager has one, otherwise the pod's
    /// default. It then shows the pod as enabled and applies a free color.
    /// </summary>
    public void Enable()
    {
        PlayerCustomization = PlayerManager.PlayerCustomizations[_index];
        if (PlayerCustomization == null)
        {
            PlayerCustomization = PlayerManager.GetCusto(_index);
        }
        else
        {
            CurrentColorIndex = PlayerCustomization.Index;
        }

        Enabled = true;
        Animator.SetBool(AnimatorConsts.Enabled, true);
        GetAvailableColor(1);
        UpdateCustomization(CurrentColorIndex);
        ColorChanged?.Invoke(_index, CurrentColorIndex);

        // Rebuilt because Enable(device) may have supplied a new device since Start.
        UiAction = new UIAction(Device, UseKeyboard);
    }

    void OnDestroy()
    {
        CustomizationSelected -= OnCustomizationSelected;
    }

    float _lastDirX;

    void Update()
    {
        // Input is ignored after the pod explodes or while time is paused at scale 0.
        if (!_exploded && Time.timeScale != 0)
        {
            // Confirm is ignored while the name is "...", the entry that opens custom name input.
            if (UiAction.InputNext.WasPressed && PlayerNameSelector.Name != "...")
            {
                // Offline the pod explodes at once. Online the request goes to all clients only
                // when the room holds more than one player.
                if (!PhotonNetwork.InRoom)
                {
                    AskCuveExplosion();
                }
                else if (PhotonNetwork.CurrentRoom.PlayerCount > 1)
                {
                    PhotonView.RPC(nameof(AskCuveExplosion), RpcTarget.All);
                }
            }

            var dirX = UiAction.Move.X;
            int deltaX = UiAction.GetDeltaX(_lastDirX);
            _lastDirX = dirX;


            if (deltaX != 0)
            {
                SelectionSwitcher.Animator.SetTrigger(AnimatorConsts.SwitchHorizontal);
                // Steps to the next shop item in the move direction, and GetAvailableColor then
                // skips taken colors in that same direction.
                CurrentColorIndex = ShopConfig.Reference.GetNextCharacterShopItem(CurrentColorIndex, deltaX);
                GetAvailableColor(deltaX);

                // Online the index is pushed here. Offline it is applied by OnHorizontalSwitch
                // when SelectionSwitcher raises HorizontalSwitch.
                if (PhotonNetwork.InRoom)
                {
                    PhotonView.RPC(nameof(UpdateCustomization), RpcTarget.All, CurrentColorIndex);
                    PlaySound();
                }
            }
        }
    }

    void PlaySound()
    {
        // An id of 0 means none is set, so the sound is played by event name instead.
        if (CharacterSwitchEventId == 0)
        {
            AudioHelpers.PlaySound(CharacterSwitchEventName, gameObject);
        }
        else
        {
            AudioHelpers.PlaySound(CharacterSwitchEventId, gameObject);
        }
    }

    public void Disable()
    {
        // An exploded pod stays enabled and keeps its device.
        if (Animator.GetBool(AnimatorConsts.Exploded)) return;


        Enabled = false;
        Animator.SetBool(AnimatorConsts.Enabled, false);
        _tempDevice = null;
        ColorChanged?.Invoke(_index, CurrentColorIndex);
    }


    /// <summary>
    /// Only starts the explosion animation; Explode runs separately, for example from
    /// EnablePlayerGameObject.
    /// </summary>
    [PunRPC]
    private void AskCuveExplosion()
    {
        Animator.SetTrigger(AnimatorConsts.CuveExplosion);
    }

    bool UseKeyboard => Device == null && ControlType == ControlType.LocalKeyboard;
    private bool _exploded;

    /// <summary>
    /// Runs only once per pod. It builds a descriptor if there is none, binds it to the character,
    /// stores the customization and name, takes the color out of the shared free list, notifies the
    /// other pods, plays the select sound and turns on the character's input.
    /// </summary>
    public void Explode()
    {
        if (_exploded)
        {
            return;
        }

        _exploded = true;

        if (PlayerDescriptor == null)
        {
            // The new descriptor's index is _defaultPlayerDescriptorIndex, which is the pod index
            // when Start found no matching descriptor.
            PlayerDescriptor = new PlayerDescriptor(ControlType, _defaultPlayerDescriptorIndex)
            {
                InputDevice = Device,
                PlayerActions = new PlayerActions(Device, UseKeyboard),
                UiAction = new UIAction(Device, UseKeyboard),
                CuveIndex = _defaultPlayerDescriptorIndex,
                UseKeyboard = UseKeyboard
            };
            PlayerManager.SetPlayer(PlayerDescriptor, PlayerDescriptor.PlayerIndex);
        }

        // A descriptor kept from an earlier selection may have no actions yet.
        PlayerDescriptor.PlayerActions ??= new PlayerActions(Device, UseKeyboard);
        PlayerDescriptor.NetPlayer = NetPlayer;
        PlayerDescriptor.Enabled = true;
        Player.PlayerDescriptor = PlayerDescriptor;

        PlayerManager.SetCustomization(PlayerDescriptor.PlayerIndex, PlayerCustomization);

        Player.ApplyCustomization(PlayerDescriptor.PlayerCustomization);
        PlayerDescriptor.PlayerCustomization.NetPlayer = NetPlayer;
        PlayerDescriptor.PlayerCustomization.DisplayName = PlayerNameSelector.Name;


        // The profile is looked up by display name, and a name without a profile gives null.
        var profile = ProfileManager.GetProfile(PlayerDescriptor.PlayerCustomization.DisplayName);
        if (profile != null)
        {
            profile.StartPlayingUnscaleTime = Time.unscaledTime;
            profile.IncrementFavoriteHero(CurrentColorIndex);
        }

        // Removing the color before raising the event means the other pods' GetAvailableColor
        // already sees it as taken.
        s_availableCustoIndexes.Remove(CurrentColorIndex);
        CustomizationSelected?.Invoke(this, CurrentColorIndex);

        if (CharacterSelectEventId == 0)
        {
            AudioHelpers.PlaySound(CharacterSelectEventName, gameObject);
        }
        else
        {
            AudioHelpers.PlaySound(CharacterSelectEventId, gameObject);
        }

        PlayerDescriptor.CachedCharacter = Player.gameObject;
        Player.SetInputActive(true);


        // The released pod's own name selector locks its name, and the other selectors mark that
        // name unavailable.
        PlayerReleased?.Invoke(this);

        // The same slot Start marked as not playing is now marked as playing.
        PlayerDescriptor currentDescriptor = PlayerManager.Players[Index];
        if (currentDescriptor != null)
        {
            currentDescriptor.IsPlaying = true;
        }
    }

    public bool Exploded => _exploded;

    [UsedImplicitly]
    public void EnablePlayerGameObject()
    {
        // The character is activated before Explode binds and configures it.
        Player.gameObject.SetActive(true);
        Explode();
    }

    [CanBeNull]
    public PlayerDescriptor PlayerDescriptor = null!;
    internal UIAction UiAction = null!;
    private Gradient _gradientClone;
    private ParticleSystem.MinMaxGradient _minMaxGradient;
    private ParticleSystem.ColorOverLifetimeModule _colorLifeTimeModule;
}
