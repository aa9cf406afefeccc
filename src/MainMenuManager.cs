/*
 * Runs the lobby: it binds player cuves to attached input devices, a keyboard player, local bots
 * or network players, and opens the gate once enough players are released. Start sets Instance,
 * hooks the gate, release and device events, clears bot slots and resets game config, then
 * optionally enables a cuve per device. Released players are counted: the first release starts a
 * check that shows a waiting prompt, and every release from the second on opens the gate. When as
 * many players have entered the gate's vacuum as were released, the gate shows itself full.
 * OnDestroy clears Instance and removes the static input and release handlers.
 */
using System;
using System.Collections;
using System.Linq;
using InControl;
using JetBrains.Annotations;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Animator parameter names are hashed once so later SetTrigger and SetBool calls skip string
    /// lookups.
    /// </summary>
    private          int WaitingAnotherPlayerHash = Animator.StringToHash("WaitingAnotherPlayer");
    private          int WaitingAnotherPlayerTriggerHash = Animator.StringToHash("WaitingAnotherPlayerTrigger");
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before Start runs and after the menu is
    /// destroyed.
    /// </summary>
    public static    MainMenuManager Instance;
    /// <summary>
    /// Indexed by cuve index; AddPlayer with a network player uses the player index directly as the
    /// position in this array.
    /// </summary>
    public           PlayerCuve[]    Cuves;
    public           VacuumPortal    Gate;

    /// <summary>
    /// When true, Start enables cuves for existing devices and OnDeviceAttached gives each newly
    /// attached device a cuve.
    /// </summary>
    public bool AutoAddPlayers;
    [PlatformVisibility(EnablePlatformType.Editor)]
    public bool AutoAddBots;
    /// <summary>
    /// Static and only ever set to true here, so it outlives this instance and pressing Return adds
    /// at most one keyboard player.
    /// </summary>
    private static  bool            s_keyboardPlayer;
    /// <summary>
    /// Counts gate entries; compared against the release count to decide when the gate is full.
    /// </summary>
    private         int             _validatedPlayerCount;
    private         int             _releasedPlayerCount;
    /// <summary>
    /// Raised just before every cuve.Enable call in this class, so listeners can prepare the cuve
    /// first.
    /// </summary>
    public event Action<PlayerCuve> BeforeEnableCuve;

    private void Start()
    {
        Instance = this;

        Gate.PlayerEnteredInVacuum += OnPlayerEnteredInVacuum;
        PlayerCuve.ResetAvailableColors();
        ResetGameConfig();
        PlayerController.DeathDisabled = true;
        // Bot slots are removed from PlayerManager.Players before the cuves are rebuilt from that
        // array.
        RemoveAllBots();
        PartyManager.Instance.PartyStarted = false;

        if (AutoAddPlayers)
            EnableCuvesForEachDevice();
        PlayerCuve.PlayerReleased += OnPlayerReleased;
        InputManager.OnDeviceAttached += OnDeviceAttached;
        InputManager.OnDeviceDetached += OnDeviceDettached;
    }

    /// <summary>
    /// Waits via Yielders.Get(10), then, if fewer than two cuves are enabled, triggers the waiting
    /// animation and keeps its bool set, polling every frame until a second cuve is enabled.
    /// </summary>
    private IEnumerator CheckPlayerCount()
    {
        yield return Yielders.Get(10);
        if (Cuves.Count(c => c.Enabled) < 2)
        {
            UIManager.Instance.Animator.SetTrigger(WaitingAnotherPlayerTriggerHash);
            UIManager.Instance.Animator.SetBool(WaitingAnotherPlayerHash, true);
            while (Cuves.Count(c => c.Enabled) < 2)
                yield return null;
            UIManager.Instance.Animator.SetBool(WaitingAnotherPlayerHash, false);
        }
    }

    /// <summary>
    /// Static so MainMenu can call it without an instance; restores the classic condition, day
    /// mode, the default bomb and gravity of -9.81 on Y.
    /// </summary>
    public static void ResetGameConfig()
    {
        PartyConfig.Condition = GameCondition.Classic;
        CameraManager.NightMode = false;
        PartyConfig.Bomb = GlobalGameConfig.Instance.GameplayGlobalsConfig.DefaultBombConfig.DefaultBomb;
        PhysicsHelpers.SetGravity(new Vector3(0, -9.81f, 0));
    }

    private void OnDestroy()
    {
        Instance = null;
        InputManager.OnDeviceDetached -= OnDeviceDettached;
        InputManager.OnDeviceAttached -= OnDeviceAttached;
        PlayerCuve.PlayerReleased -= OnPlayerReleased;
    }

    /// <summary>
    /// Two passes: first restore cuves for existing descriptors, then give every still-unowned,
    /// non-touch device the first cuve that has no device.
    /// </summary>
    private void EnableCuvesForEachDevice()
    {
        foreach (var playerDescriptor in PlayerManager.Players.WhereNotNull())
        {
            if (playerDescriptor.InputDevice != null)
            {
                // A descriptor whose device is gone loses it, so OnDeviceAttached can later hand
                // it a new device, since it matches descriptors whose InputDevice is null.
                if (!InputManager.Devices.Contains(playerDescriptor.InputDevice))
                {
                    playerDescriptor.InputDevice = null;
                    continue;
                }
                var cuve = Cuves[playerDescriptor.CuveIndex];
                BeforeEnableCuve?.Invoke(cuve);
                cuve.Enable(playerDescriptor.InputDevice);
            }
            else
            {
                if (playerDescriptor.UseKeyboard)
                {
                    var cuve = Cuves[playerDescriptor.CuveIndex];
                    cuve.ControlType = ControlType.LocalKeyboard;
                    BeforeEnableCuve?.Invoke(cuve);
                    cuve.Enable();
                    continue;
                }
            }
        }
        // Devices already owned by a descriptor are excluded, so the first pass and this one never
        // bind the same device twice.
        foreach (var device in InputManager.Devices.Except(PlayerManager.Players.Select(p => p?.InputDevice)))
        {
            if (device is TouchInputDevice)
                continue;
            // If every cuve already has a device, the extra device is left unbound.
            var first = Cuves.FirstOrDefault(c => c.Device == null);
            if (first != null)
            {
                BeforeEnableCuve?.Invoke(first);
                first.Enable(device);
            }
        }
    }

    /// <summary>
    /// Only LocalBot slots are nulled in place; other players keep their slot index.
    /// </summary>
    private static void RemoveAllBots()
    {
        for (int i = 0; i < PlayerManager.Players.Length; i++)
        {
            if (PlayerManager.Players[i] != null && PlayerManager.Players[i].ControlType == ControlType.LocalBot)
                PlayerManager.Players[i] = null;
        }
    }

    private void Update()
    {
        AddBotOnButtonPress();

        // Return adds the keyboard player to the first cuve past the leading run of enabled ones,
        // but only while that index is below MaxPlayerCount.
        if (!s_keyboardPlayer && Input.GetKeyDown(KeyCode.Return))
        {
            var availableCuveIndex = GetAvailableCuveIndex();
            if (availableCuveIndex < PlayerManager.MaxPlayerCount)
            {
                var cuve = Cuves[availableCuveIndex];
                var player = cuve.Player;
                cuve.ControlType = ControlType.LocalKeyboard;
                BeforeEnableCuve?.Invoke(cuve);
                cuve.Enable();
                s_keyboardPlayer = true;
            }
        }
    }

    private void AddBotOnButtonPress()
    {
        var leftStickButton = InputManager.ActiveDevice.GetControl(InputControlType.LeftStickButton);
        var rightStickButton = InputManager.ActiveDevice.GetControl(InputControlType.RightStickButton);
        // `&&` binds tighter than `||`: a bot is added when one stick button is newly pressed
        // while the other is held, in either order, or when F1 is pressed.
        if (leftStickButton.WasPressed && rightStickButton.IsPressed || leftStickButton.IsPressed && rightStickButton.WasPressed || Input.GetKeyDown(KeyCode.F1))
            AddBot();
    }

    private void OnPlayerEnteredInVacuum([NotNull] PlayerController a)
    {
        _validatedPlayerCount++;
        // Uses equality, so with three released players the third entry marks the gate full.
        if (_validatedPlayerCount == _releasedPlayerCount)
        {
            Gate.ShowIsFull();
        }
    }

    private void OnDeviceAttached(InputDevice device)
    {
        if (AutoAddPlayers)
        {
            // A LocalController descriptor that has no device, or already holds this one, gets the
            // device back; in that case no new cuve is enabled.
            PlayerDescriptor localPlayerDescriptor = PlayerManager.Players.FirstOrDefault(p => p != null && p.ControlType == ControlType.LocalController && (p.InputDevice == null || p.InputDevice == device));
            if (localPlayerDescriptor != null)
            {
                localPlayerDescriptor.InputDevice = device;
                return;
            }

            var cuve = Cuves.FirstOrDefault(c => !c.Enabled);
            if (cuve != null)
            {
                BeforeEnableCuve?.Invoke(cuve);
                cuve.Enable(device);
            }
        }
    }

    private void OnDeviceDettached(InputDevice device)
    {
        // Does nothing if no cuve holds the detached device.
        Cuves.FirstOrDefault(c => c.Device == device)?.Disable();
    }

    private void OnPlayerReleased(PlayerCuve a)
    {
        _releasedPlayerCount++;
        // Only the first release starts the waiting check; Gate.Open runs again on every release
        // after the second as well.
        if (_releasedPlayerCount == 1)
        {
            StartCoroutine(CheckPlayerCount());
        }
        if (_releasedPlayerCount >= 2)
        {
            Gate.Open();
        }
    }

    /// <summary>
    /// Counts the leading enabled cuves, which gives the first disabled index: [on, on, off, on]
    /// gives 2, and all enabled gives Cuves.Length.
    /// </summary>
    private int GetAvailableCuveIndex() => Cuves.TakeWhile(c => c.Enabled).Count();

    public void AddBot()
    {
        // Bots are only added outside a Photon room.
        if (PhotonNetwork.InRoom) return;
        var index = GetAvailableCuveIndex();
        if (index >= PlayerManager.Players.Length)
        {
            LogHelpers.LogError("Cannot add more player/bot.");
            return;
        }
        var cuve = Cuves[index];
        var player = cuve.Player;
        cuve.ControlType = ControlType.LocalBot;
        // The bot component is set to walk toward the gate before the cuve is enabled; the IsBot
        // animator flag is set afterwards.
        player.AddAndSetupBotComponent().SetState(Bot.State.GoingToPortal, Gate.transform);
        BeforeEnableCuve?.Invoke(cuve);
        cuve.Enable();
        cuve.Animator.SetBool(AnimatorConsts.IsBot, true);
    }

    /// <summary>
    /// The network player takes the cuve at playerIndex and is registered in PlayerManager at the
    /// same index; its Photon nickname becomes the customization name. Returns null when the index
    /// is out of range.
    /// </summary>
    public PlayerController AddPlayer(Player netPlayer, int playerIndex)
    {
        if (playerIndex >= PlayerManager.Players.Length)
        {
            LogHelpers.LogError("Cannot add more player.");
            return null;
        }
        var cuve = Cuves[playerIndex];
        var player = cuve.Player;
        cuve.NetPlayer = netPlayer;
        var playerDescriptor = new PlayerDescriptor(ControlType.NetworkPlayer, playerIndex) {CuveIndex = playerIndex};
        PlayerManager.SetPlayer(playerDescriptor, playerDescriptor.PlayerIndex);
        cuve.ControlType = ControlType.NetworkPlayer;
        cuve.PlayerDescriptor = playerDescriptor;
        BeforeEnableCuve?.Invoke(cuve);
        cuve.Enable();
        PlayerManager.PlayerCustomizations[playerIndex].Name.Name = netPlayer.NickName;
        return player;
    }

    public PlayerController AddPlayer(int playerIndex)
    {
        // Uses the first attached device and the first disabled cuve; playerIndex goes only into
        // the descriptor, not the cuve choice. Returns null if either is missing, but logs only
        // when there is no device.
        var device = InputManager.Devices.FirstOrDefault();
        if (device != null)
        {
            {
                var cuve = Cuves.FirstOrDefault(c => !c.Enabled);
                if (cuve != null)
                {
                    cuve.PlayerDescriptor = new PlayerDescriptor(ControlType.LocalController, playerIndex);
                    PlayerManager.SetPlayer(cuve.PlayerDescriptor, cuve.PlayerDescriptor.PlayerIndex);
                    cuve.NetPlayer = PhotonNetwork.LocalPlayer;
                    BeforeEnableCuve?.Invoke(cuve);
                    cuve.Enable(device);
                    return cuve.Player;
                }
            }
        }
        else LogHelpers.LogError("No device for local player!");
        return null;
    }

    /// <summary>
    /// Disables the cuve bound to the first attached device; the PlayerManager slot is left as is.
    /// </summary>
    public void RemovePlayer()
    {
        var device = InputManager.Devices.FirstOrDefault();
        if (device != null)
            Cuves.FirstOrDefault(c => Equals(c.Device, device))?.Disable();
    }

    public void RemovePlayer(Player netPlayer)
    {
        var cuve = Cuves.FirstOrDefault(c => Equals(c.NetPlayer, netPlayer));
        if (cuve != null)
        {
            cuve.Disable();
            cuve.NetPlayer = null;
            // Unlike the device-based overload, this also clears the PlayerManager slot at the
            // cuve's index.
            PlayerManager.SetPlayer(null, cuve.Index);
        }
    }

    /// <summary>
    /// Every cuve is disabled and unlinked from its network player; PlayerManager slots are not
    /// touched.
    /// </summary>
    public void RemoveAllPlayers()
    {
        foreach (var cuve in Cuves)
        {
            cuve.Disable();
            cuve.NetPlayer = null;
        }
    }
}
