// Stand-in for InControl's InputManager, InControlManager and device managers: a small working replacement, plain C#;
// not InControl's code. There is no hardware: the host attaches devices and sets their controls.
//
// Host/test API (not in InControl):
//   InputManager.AttachDevice(InputDevice device)     raises OnDeviceAttached
//   InputManager.DetachDevice(InputDevice device)     releases its controls, raises OnDeviceDetached
//   InputManager.SetKey(Key key, bool pressed)        presses/releases a key (forwarded to UnityEngine.Input.SetKey:
//                                                     one keyboard for both; keys show from the next frame)
//   InputManager.IsKeyPressed(Key key)                the keyboard as InControl saw it at its last update
//   InputManager.UpdateInternal()                     one InControl update: keyboard, devices, then every live
//                                                     PlayerActionSet; InControlManager.Update calls it once per frame
//   InputManager.Reset()                              no devices, no sets, no handlers, keyboard released
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> s_devices = new List<InputDevice>();
        private static readonly ReadOnlyCollection<InputDevice> s_readOnlyDevices = s_devices.AsReadOnly();
        private static readonly List<PlayerActionSet> s_actionSets = new List<PlayerActionSet>();
        private static InputDevice s_activeDevice = InputDevice.Null;

        public static event Action<InputDevice> OnDeviceAttached;

        public static event Action<InputDevice> OnDeviceDetached;

        public static event Action<InputDevice> OnActiveDeviceChanged;

        /// <summary>Number of updates so far.</summary>
        public static ulong CurrentTick { get; private set; }

        public static ReadOnlyCollection<InputDevice> Devices => s_readOnlyDevices;

        /// <summary>The device that gave input last (InputDevice.Null before any).</summary>
        public static InputDevice ActiveDevice => s_activeDevice ?? InputDevice.Null;

        public static bool AnyKeyIsPressed => Keyboard.AnyPressed;

        public static void AttachDevice(InputDevice device)
        {
            if (device == null || s_devices.Contains(device))
            {
                return;
            }
            s_devices.Add(device);
            device.IsAttached = true;
            OnDeviceAttached?.Invoke(device);
        }

        public static void DetachDevice(InputDevice device)
        {
            if (device == null || !s_devices.Remove(device))
            {
                return;
            }
            device.IsAttached = false;
            device.ReleaseAll();
            device.Commit(CurrentTick);
            if (s_activeDevice == device)
            {
                s_activeDevice = InputDevice.Null;
                OnActiveDeviceChanged?.Invoke(s_activeDevice);
            }
            OnDeviceDetached?.Invoke(device);
        }

        public static void SetKey(Key key, bool pressed) => Input.SetKey(Keyboard.ToKeyCode(key), pressed);

        public static bool IsKeyPressed(Key key) => Keyboard.IsPressed(key);

        public static void UpdateInternal()
        {
            CurrentTick++;
            Keyboard.Update();
            foreach (InputDevice device in s_devices.ToArray())
            {
                device.Commit(CurrentTick);
                if (device.LastInputTick == CurrentTick && device != s_activeDevice && s_activeDevice.LastInputTick != CurrentTick)
                {
                    s_activeDevice = device;
                    OnActiveDeviceChanged?.Invoke(device);
                }
            }
            foreach (PlayerActionSet actionSet in s_actionSets.ToArray())
            {
                actionSet.Update(CurrentTick);
            }
        }

        public static void Reset()
        {
            foreach (InputDevice device in s_devices)
            {
                device.IsAttached = false;
            }
            s_devices.Clear();
            s_actionSets.Clear();
            s_activeDevice = InputDevice.Null;
            OnDeviceAttached = null;
            OnDeviceDetached = null;
            OnActiveDeviceChanged = null;
            Keyboard.Clear();
        }

        internal static void AttachPlayerActionSet(PlayerActionSet actionSet)
        {
            if (!s_actionSets.Contains(actionSet))
            {
                s_actionSets.Add(actionSet);
            }
        }

        internal static void DetachPlayerActionSet(PlayerActionSet actionSet) => s_actionSets.Remove(actionSet);
    }

    /// <summary>Runs InputManager's update first in every frame; one instance at a time (a second one destroys itself).</summary>
    [DefaultExecutionOrder(-1000)]
    public class InControlManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;

        public static InControlManager Instance { get; private set; }

        public static GameObject InstanceGameObject => Instance != null ? Instance.gameObject : null;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Update()
        {
            if (Instance == this)
            {
                InputManager.UpdateInternal();
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }

    public class InputDeviceManager
    {
        public ulong LastUpdateTick { get; private set; }

        /// <summary>Polls for devices; here the host attaches them, so it only notes the tick.</summary>
        public virtual void Update(ulong updateTick, float deltaTime)
        {
            LastUpdateTick = updateTick;
        }
    }

    /// <summary>The native (XInput) device manager, with the project's added static members.</summary>
    public class NativeInputDeviceManager : InputDeviceManager
    {
        private static NativeInputDeviceManager s_instance;

        /// <summary>Made when first asked for; setting null forgets it (the next read makes a new one).</summary>
        public static NativeInputDeviceManager Instance
        {
            get => s_instance ??= new NativeInputDeviceManager();
            set => s_instance = value;
        }

        public static bool UsingXInput { get; set; }

        /// <summary>The attached devices whose Name contains "XInput".</summary>
        public int XInputDeviceCount => InputManager.Devices.Count(d => d.Name != null && d.Name.Contains("XInput"));
    }
}
