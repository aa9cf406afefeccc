/*
 * Builds one player's InControl action set: named button actions plus four direction actions
 * combined into a two-axis Move vector. The bool constructor does all the setup, giving every
 * action its controller bindings and adding keyboard keys only when asked. Grab and TriggerBomb
 * get bindings only when the matching gameplay config flags are set. The other two constructors
 * chain to it and then limit the set to specific devices. The constructor also configures how
 * listening for a new binding behaves during rebinding.
 */
using System.Linq;
using UnityEngine;
using InControl;

public class PlayerActions : PlayerActionSet
{
    public PlayerAction Fire;
    public PlayerAction Jump;
    public PlayerAction Bump;
    public PlayerAction Grab;
    public PlayerAction Taunt;
    public PlayerAction TriggerBomb;
    public PlayerAction Pause;

    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerTwoAxisAction Move;

    /// <summary>
    /// Keyboard mode is inferred from whether any binding on the other set's Jump is a key binding.
    /// By default that is Space, which is only added in keyboard mode. The other set's included
    /// devices are then copied across.
    /// </summary>
    public PlayerActions(PlayerActions other) : this(other.Jump.Bindings.Any(b => b is KeyBindingSource))
    {
        IncludeDevices.AddRange(other.IncludeDevices);
    }

    public PlayerActions(InputDevice device, bool keyboard) : this(keyboard)
    {
        IncludeDevices.Add(device);
    }

    public override bool RequireDevice => true;

    public PlayerActions(bool keyboard)
    {
        Fire      = CreatePlayerAction("Fire");
        Jump      = CreatePlayerAction("Jump");
        Bump      = CreatePlayerAction("Bump");
        Pause     = CreatePlayerAction("Pause");
        Grab      = CreatePlayerAction("Grab");
        Taunt     = CreatePlayerAction("Taunt");
        TriggerBomb     = CreatePlayerAction("TriggerBomb");

        Left = CreatePlayerAction("Move Left");
        Right = CreatePlayerAction("Move Right");
        Up = CreatePlayerAction("Move Up");
        Down = CreatePlayerAction("Move Down");
        // The argument order is negative X, positive X, negative Y, positive Y, so Down is the
        // negative vertical axis and Up the positive one.
        Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);

        Pause.AddDefaultBinding(InputControlType.Command);
        if (keyboard)
            Pause.AddDefaultBinding(Key.Escape);

        Jump.AddDefaultBinding(InputControlType.Action1);
        if (keyboard)
            Jump.AddDefaultBinding(Key.Space);
        // Back is a second controller button for Jump and is bound even without a keyboard.
        Jump.AddDefaultBinding(InputControlType.Back);

        Bump.AddDefaultBinding(InputControlType.Action2);
        Bump.AddDefaultBinding(InputControlType.LeftTrigger);
        Bump.AddDefaultBinding(InputControlType.LeftBumper);
        if (keyboard)
            Bump.AddDefaultBinding(Key.Shift);

        // Action3, RightTrigger, RightBumper and Control are also given to TriggerBomb when the
        // config flag below is on, so one press then fires both actions.
        Fire.AddDefaultBinding(InputControlType.Action3);
        Fire.AddDefaultBinding(InputControlType.RightTrigger);
        Fire.AddDefaultBinding(InputControlType.RightBumper);
        if (keyboard)
            Fire.AddDefaultBinding(Key.Control);

        Taunt.AddDefaultBinding(InputControlType.Action4);
        if (keyboard)
        {
            Taunt.AddDefaultBinding(Key.PadEnter);
            Taunt.AddDefaultBinding(Key.Return);
        }

        if (GameplayConfigManager.Config.RightBumpersAndTriggersAreTriggerBomb)
        {
            TriggerBomb.AddDefaultBinding(InputControlType.Action3);
            TriggerBomb.AddDefaultBinding(InputControlType.RightBumper);
            TriggerBomb.AddDefaultBinding(InputControlType.RightTrigger);
            if (keyboard)
                TriggerBomb.AddDefaultBinding(Key.Control); 
        }

        // Grab has no keyboard key, and with this flag off it gets no default bindings at all. Its
        // buttons overlap those of Bump, Fire and possibly TriggerBomb.
        if (GameplayConfigManager.Config.BumpersAndTriggersAreGrab)
        {
            Grab.AddDefaultBinding(InputControlType.LeftBumper);
            Grab.AddDefaultBinding(InputControlType.RightBumper);
            Grab.AddDefaultBinding(InputControlType.LeftTrigger);
            Grab.AddDefaultBinding(InputControlType.RightTrigger);
        }

        if (keyboard)
        {
            Left.AddDefaultBinding(Key.LeftArrow);
            Right.AddDefaultBinding(Key.RightArrow);
            Up.AddDefaultBinding(Key.UpArrow);
            Down.AddDefaultBinding(Key.DownArrow);

            // A French keyboard layout uses Z, Q, S, D in place of W, A, S, D. S and D are shared
            // by both branches.
            if (KeyboardInfo.GetKeyboardLanguage() == "french")
            {
                Left.AddDefaultBinding(Key.Q);
                Right.AddDefaultBinding(Key.D);
                Up.AddDefaultBinding(Key.Z);
                Down.AddDefaultBinding(Key.S);
            }
            else
            {
                Left.AddDefaultBinding(Key.A);
                Right.AddDefaultBinding(Key.D);
                Up.AddDefaultBinding(Key.W);
                Down.AddDefaultBinding(Key.S);
            }
        }

        // The left stick and d-pad are bound in both modes, so a keyboard set also answers to its
        // device's stick and pad.
        Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        Right.AddDefaultBinding(InputControlType.LeftStickRight);
        Up.AddDefaultBinding(InputControlType.LeftStickUp);
        Down.AddDefaultBinding(InputControlType.LeftStickDown);

        Left.AddDefaultBinding(InputControlType.DPadLeft);
        Right.AddDefaultBinding(InputControlType.DPadRight);
        Up.AddDefaultBinding(InputControlType.DPadUp);
        Down.AddDefaultBinding(InputControlType.DPadDown);

        ListenOptions.IncludeUnknownControllers = false;
        // While rebinding, an action holds at most four bindings. When a binding is set, any
        // duplicate of it held by another action is unset.
        ListenOptions.MaxAllowedBindings = 4;
        ListenOptions.UnsetDuplicateBindingsOnSet = true;
        ListenOptions.OnBindingFound = (action, binding) =>
        {
            // Pressing Escape while listening cancels the rebind. Returning false keeps Escape
            // from being added, and every other found binding is accepted.
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };
        ListenOptions.OnBindingAdded += (action, binding) =>
        {
            LogHelpers.Log("Binding added... " + binding.DeviceName + ": " + binding.Name);
        };
        ListenOptions.OnBindingRejected += (action, binding, reason) =>
        {
            LogHelpers.Log("Binding rejected... " + reason);
        };
    }
}
