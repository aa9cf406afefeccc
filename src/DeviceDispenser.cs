/*
 * Hands InControl input devices to local players. A device-to-descriptor map records each
 * assignment, and players with no free device sit in a waiting list. InputManager attach and
 * detach events move players between that list and the map. Start subscribes to those events, sets
 * the static Instance and keeps the object across scene loads; Dispose removes the subscriptions.
 * The static helpers check devices against PlayerManager's descriptors, not against the local map.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using InControl;
using UnityEngine;
using UnityEngine.Assertions;

public class DeviceDispenser : MonoBehaviour
{
    /// <summary>
    /// Its keys are what AvailableDevices excludes, so any device in here counts as taken.
    /// </summary>
    private Dictionary<InputDevice, PlayerDescriptor> _distributedDevices = new Dictionary<InputDevice, PlayerDescriptor>();
    /// <summary>
    /// Filled by AddPlayer when no device is free and by detach events; drained by attach events.
    /// </summary>
    private List<PlayerDescriptor> _playerWaiting = new List<PlayerDescriptor>();

    public GameManagers GameManagers;

    public static DeviceDispenser Instance { get; private set; }

    void Start()
    {
        InputManager.OnDeviceAttached += InputManagerOnDeviceAttached;
        InputManager.OnDeviceDetached += InputManagerOnDeviceDetached;
        Instance = this;
        DontDestroyOnLoad(this);
    }

    private void InputManagerOnDeviceAttached(InputDevice inputDevice)
    {
        // Takes the first waiting descriptor, in list order, whose controller exists and has no
        // device yet.
        var playerDescriptor = _playerWaiting.FirstOrDefault(p => p.PlayerController != null && p.PlayerController.Device == null);
        
        if (playerDescriptor != null && AvailableDevices.FirstOrDefault() != null)
        {
            // The newly attached device itself is given out, and recording it in the map removes
            // it from AvailableDevices.
            playerDescriptor.PlayerController.SetDevice(inputDevice);
            _distributedDevices[inputDevice] = playerDescriptor;
            _playerWaiting.Remove(playerDescriptor);
        }
    }
    
    private void InputManagerOnDeviceDetached(InputDevice inputDevice)
    {
        // Devices never handed out, or mapped to null through LinkDeviceToPlayer, are ignored.
        if (_distributedDevices.TryGetValue(inputDevice, out PlayerDescriptor playerDescriptor) && playerDescriptor != null)
        {
            playerDescriptor.PlayerController.RemoveDevice();
            _distributedDevices.Remove(inputDevice);
            // The player returns to the waiting list, so the next attached device can go to them.
            _playerWaiting.Add(playerDescriptor);
        }
    }

    public void LinkDeviceToPlayer(InputDevice device, PlayerDescriptor player)
    {
        // Only records ownership without calling SetDevice, so the device simply stops counting as
        // available.
        _distributedDevices[device] = player;
    }

    /// <summary>
    /// Recomputed on each enumeration: every InputManager device not yet a key in the map.
    /// </summary>
    IEnumerable<InputDevice> AvailableDevices => InputManager.Devices.Except(_distributedDevices.Keys);

    /// <summary>
    /// The class does not implement IDisposable, so a caller has to invoke this to undo Start's
    /// subscriptions.
    /// </summary>
    public void Dispose()
    {
        InputManager.OnDeviceAttached -= InputManagerOnDeviceAttached;
        InputManager.OnDeviceDetached -= InputManagerOnDeviceDetached;
    }

    /// <summary>
    /// Null descriptor slots give null through ?., so a null device is reported as taken when any
    /// slot is null or has no device.
    /// </summary>
    public static bool IsDeviceAvailable(InputDevice device)
    {
        if (PlayerManager.Players.All(p => p?.InputDevice != device))
        {
            return true;
        }
        return false;
    }

    [CanBeNull]
    public static PlayerDescriptor GetPlayerFromDevice(InputDevice device)
    {
        // The same null rule applies here: a null device matches the first null slot or
        // device-less descriptor.
        return PlayerManager.Players.FirstOrDefault(p => p?.InputDevice == device);
    }

    public void AddPlayer(PlayerController player)
    {
        // A player who already has a device is left untouched.
        if (player.Device != null)
        {
            return;
        }
        // PlayerIndex indexes PlayerManager.Players directly; an empty slot throws below.
        var playerDescriptor = PlayerManager.Players[player.PlayerIndex];
        if (playerDescriptor == null)
        {
            throw new AssertionException("Player Descriptor assert", $"{player.PlayerIndex} has no player descriptor!");
        }
        
        // A local controller with no stored device takes the first free one, or waits when none is
        // free.
        if (playerDescriptor.ControlType == ControlType.LocalController && playerDescriptor.InputDevice == null)
        {
            var inputDevice = AvailableDevices.FirstOrDefault();
            if (inputDevice != null)
            {
                player.SetDevice(inputDevice);
                _distributedDevices[inputDevice] = playerDescriptor;
            }
            else
            {
                _playerWaiting.Add(playerDescriptor);
            }
        }
        else if (playerDescriptor.InputDevice != null)
        {
            // A stored device is reused whatever the control type; other types with no device get
            // nothing.
            player.SetDevice(playerDescriptor.InputDevice);
            _distributedDevices[playerDescriptor.InputDevice] = playerDescriptor;
        }
    }
}
