/*
 * Defines the menu input actions for one player on top of InControl's PlayerActionSet. Gamepad
 * bindings are always added, and keyboard keys only when the set is built in keyboard mode.
 * Besides the button actions, it combines the four Joystick actions into the two-axis Move, whose
 * filtered value MoveDirection drives edge detection in Update and the step helpers GetDeltaX and
 * GetDeltaY. Update must run once per frame before the WasPressed properties are read, because it
 * clears and recomputes the stick flags. The rebinding options cap each action at four bindings
 * and treat Escape as cancel.
 */
using InControl;
using UnityEngine;

public class UIAction : PlayerActionSet
{
    public PlayerAction PauseInput;
    public PlayerAction InputNext;
    public PlayerAction ReplayInput;
    public PlayerAction BackInput;
    public PlayerAction ValidateNewNameInput;
    public PlayerAction RevengeInput;
    public PlayerAction ShareInput;
    public PlayerAction DeleteProfile;
    public PlayerAction LeftBumpInput;
    public PlayerAction RightBumpInput;
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Up;
    public PlayerAction Down;
    public PlayerAction JoystickLeft;
    public PlayerAction JoystickRight;
    public PlayerAction JoystickUp;
    public PlayerAction JoystickDown;
    public PlayerTwoAxisAction Move;
    private bool _keyboard = false;

    public override bool RequireDevice => true;
    private static GlobalGameConfig Config => ScriptableObjectReferences.Instance.GlobalGameConfig;
    public UIAction(InputDevice device, bool keyboard) : this(keyboard)
    {
        IncludeDevices.Add(device);
    }
    /// <summary>
    /// A null device selects keyboard mode.
    /// </summary>
    public UIAction(InputDevice device) : this(device == null)
    {
        IncludeDevices.Add(device);
    }
    /// <summary>
    /// Update compares the stick axes against plus or minus UpperDeadZone, so 0.8 means a push past
    /// 80% of the stick's travel.
    /// </summary>
    public float UpperDeadZone = .8f;
    public float LowerDeadZone = .2f;
    public UIAction(bool keyboard) : base()
    {
        _keyboard = keyboard;
        if (keyboard)
        {
            IncludeDevices.Add(null);
        }

        PauseInput = CreatePlayerAction("PauseInput");
        InputNext = CreatePlayerAction("InputNext");
        ReplayInput = CreatePlayerAction("ReplayInput");
        BackInput = CreatePlayerAction("BackInput");
        ValidateNewNameInput = CreatePlayerAction("ValidateNewNameInput");
        RevengeInput = CreatePlayerAction("RevengeInput");
        DeleteProfile = CreatePlayerAction("DeleteProfile");
        ShareInput = CreatePlayerAction("ShareInput");
        LeftBumpInput = CreatePlayerAction("LeftBumpInput");
        RightBumpInput = CreatePlayerAction("RightBumpInput");

        Left = CreatePlayerAction("Left");
        Right = CreatePlayerAction("Right");
        Up = CreatePlayerAction("Up");
        Down = CreatePlayerAction("Down");

        JoystickLeft = CreatePlayerAction("JoystickLeft");
        JoystickRight = CreatePlayerAction("JoystickRight");
        JoystickUp = CreatePlayerAction("JoystickUp");
        JoystickDown = CreatePlayerAction("JoystickDown");

        // The argument order is negative X, positive X, negative Y, positive Y, so JoystickDown
        // maps to Move.Y below zero.
        Move = CreateTwoAxisPlayerAction(JoystickLeft, JoystickRight, JoystickDown, JoystickUp);

        PauseInput.AddDefaultBinding(InputControlType.Command);
        if (keyboard)
        {
            PauseInput.AddDefaultBinding(Key.Escape);
        }

        InputNext.AddDefaultBinding(InputControlType.Action1);
        if (keyboard)
        {
            InputNext.AddDefaultBinding(Key.Return);
            InputNext.AddDefaultBinding(Key.PadEnter);
            InputNext.AddDefaultBinding(Key.C);
        }

        BackInput.AddDefaultBinding(InputControlType.Action2);
        if (keyboard)
        {
            BackInput.AddDefaultBinding(Key.Backspace);
        }

        ValidateNewNameInput.AddDefaultBinding(InputControlType.Action4);
        // ValidateNewNameInput and RevengeInput share Action4, and in keyboard mode
        // ValidateNewNameInput also shares Return with InputNext, so one press can trigger several
        // actions.
        RevengeInput.AddDefaultBinding(InputControlType.Action4);

        if (keyboard)
        {
            ValidateNewNameInput.AddDefaultBinding(Key.Return);
            RevengeInput.AddDefaultBinding(Key.Plus);
            RevengeInput.AddDefaultBinding(Key.PadPlus);
        }

        DeleteProfile.AddDefaultBinding(InputControlType.Action3);
        if (keyboard)
        {
            DeleteProfile.AddDefaultBinding(Key.Delete);
        }

        ShareInput.AddDefaultBinding(InputControlType.Share);
        ShareInput.AddDefaultBinding(InputControlType.View);
        ShareInput.AddDefaultBinding(InputControlType.Select);
        ShareInput.AddDefaultBinding(InputControlType.Back);
        if (keyboard)
        {
            ShareInput.AddDefaultBinding(Key.S);
        }

        ReplayInput.AddDefaultBinding(InputControlType.LeftTrigger);
        if (keyboard)
        {
            ReplayInput.AddDefaultBinding(Key.R);
        }

        // Stick bindings on Left, Right, Up and Down come from config: the left stick when sticks
        // are allowed, plus the right stick unless the config limits this to the left stick.
        if(Config.AllowUIDirectionControlWithSticks)
        {
            Left.AddDefaultBinding(InputControlType.LeftStickLeft);
            Right.AddDefaultBinding(InputControlType.LeftStickRight);
            Up.AddDefaultBinding(InputControlType.LeftStickUp);
            Down.AddDefaultBinding(InputControlType.LeftStickDown);

            if (!Config.AllowUIDirectionControlWithLeftStickOnly)
            {
                Left.AddDefaultBinding(InputControlType.RightStickLeft);
                Right.AddDefaultBinding(InputControlType.RightStickRight);
                Up.AddDefaultBinding(InputControlType.RightStickUp);
                Down.AddDefaultBinding(InputControlType.RightStickDown);
            }
        }

        // The Joystick actions use both sticks whatever the config says, so Move reflects
        // whichever stick is pushed.
        JoystickLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
        JoystickRight.AddDefaultBinding(InputControlType.LeftStickRight);
        JoystickUp.AddDefaultBinding(InputControlType.LeftStickUp);
        JoystickDown.AddDefaultBinding(InputControlType.LeftStickDown);

        JoystickLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        JoystickRight.AddDefaultBinding(InputControlType.RightStickRight);
        JoystickUp.AddDefaultBinding(InputControlType.RightStickUp);
        JoystickDown.AddDefaultBinding(InputControlType.RightStickDown);

        // Arrow keys are bound in keyboard mode and the d-pad otherwise, never both.
        if (keyboard)
        {
            Left.AddDefaultBinding(Key.LeftArrow);
            Right.AddDefaultBinding(Key.RightArrow);
            Up.AddDefaultBinding(Key.UpArrow);
            Down.AddDefaultBinding(Key.DownArrow);
        }
        else
        {
            Left.AddDefaultBinding(InputControlType.DPadLeft);
            Right.AddDefaultBinding(InputControlType.DPadRight);
            Up.AddDefaultBinding(InputControlType.DPadUp);
            Down.AddDefaultBinding(InputControlType.DPadDown);
        }

        RightBumpInput.AddDefaultBinding(InputControlType.RightBumper);
        RightBumpInput.AddDefaultBinding(InputControlType.RightTrigger);

        LeftBumpInput.AddDefaultBinding(InputControlType.LeftBumper);
        // LeftTrigger is also bound to ReplayInput, so pulling it fires both actions.
        LeftBumpInput.AddDefaultBinding(InputControlType.LeftTrigger);

        ListenOptions.IncludeUnknownControllers = false;
        // While listening for a new binding, unknown controllers are ignored, each action keeps at
        // most four bindings, and setting a binding that another action already uses unsets the
        // duplicate.
        ListenOptions.MaxAllowedBindings = 4;
        ListenOptions.UnsetDuplicateBindingsOnSet = true;
        ListenOptions.OnBindingFound = (action, binding) =>
        {
            // Escape ends listening and returning false rejects it, so Escape cancels a rebind
            // instead of becoming a binding.
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }
            return true;
        };
    }

    /// <summary>
    /// True on a button press, or on the frame in which Update saw the stick cross the upper dead
    /// zone.
    /// </summary>
    public bool UpWasPressed { get => Up.WasPressed || UpStickOn; }
    public bool DownWasPressed { get => Down.WasPressed || DownStickOn; }
    public bool LeftWasPressed { get => Left.WasPressed || LeftStickOn; }
    public bool RightWasPressed { get => Right.WasPressed || RightStickOn; }
    private static GameplayGlobalsConfig GppConfig => ScriptableObjectReferences.Instance.GlobalGameConfig.GameplayGlobalsConfig;
    public Vector2 MoveDirection
    {
        get
        {
            // Returns the whole vector when either axis passes JoystickThresholdUI, else zero;
            // with a threshold of 0.3, (0.1, 0.5) stays (0.1, 0.5) and (0.2, 0.2) becomes zero.
            if (Mathf.Abs(Move.X) > GppConfig.JoystickThresholdUI)
            {
                return new Vector2(Move.X, Move.Y);
            }
            else if (Mathf.Abs(Move.Y) > GppConfig.JoystickThresholdUI)
            {
                return new Vector2(Move.X, Move.Y);
            }
            else
            {
                return Vector2.zero;
            }
        }
    }
    public bool UpStickOn = false;
    public bool DownStickOn = false;
    public bool LeftStickOn = false;
    public bool RightStickOn = false;
    private Vector2 _lastMovement;
    public void Update()
    {
        // The flags are cleared first so each one stays true for a single Update only.
        UpStickOn = false;
        DownStickOn = false;
        LeftStickOn = false;
        RightStickOn = false;

        var currentMovement = MoveDirection;

        // Fires only on the crossing: with UpperDeadZone 0.8, a last y of 0.5 and a current y of
        // 0.9 set UpStickOn, but a next reading of 0.95 does not, because the last y of 0.9 is not
        // below 0.8. Up wins over down in the same call, as right wins over left.
        if (currentMovement.y > UpperDeadZone && _lastMovement.y < UpperDeadZone)
        {
            UpStickOn = true;
        }
        else if (currentMovement.y < -UpperDeadZone && _lastMovement.y > -UpperDeadZone)
        {
            DownStickOn = true;
        }

        if (currentMovement.x > UpperDeadZone && _lastMovement.x < UpperDeadZone)
        {
            RightStickOn = true;
        }
        else if (currentMovement.x < -UpperDeadZone && _lastMovement.x > -UpperDeadZone)
        {
            LeftStickOn = true;
        }

        // Stored after the checks so the next Update compares against this frame's value.
        _lastMovement = currentMovement;
    }

    /// <summary>
    /// Buttons take priority over the stick, and Left over Right. The caller supplies the previous
    /// Move.X, and a stick step counts only when the axis crosses the threshold: with a threshold
    /// of 0.5, a lastX of 0 and a Move.X of -0.7 give -1, while a lastX of -0.6 gives 0.
    /// </summary>
    public int GetDeltaX(float lastX)
    {
        int deltaX = 0;
        if (Left.WasPressed)
        {
            deltaX = -1;
        }
        else if (Right.WasPressed)
        {
            deltaX = 1;
        }
        else if (lastX > -Threshold && Move.X < -Threshold)
        {
            deltaX = -1;
        }
        else if (lastX < Threshold && Move.X > Threshold)
        {
            deltaX = 1;
        }

        return deltaX;
    }

    /// <summary>
    /// Follows the same rules as GetDeltaX; Down gives -1 and Up gives +1, matching Move's
    /// positive-up Y.
    /// </summary>
    public int GetDeltaY(float lastY)
    {
        int deltaY = 0;
        if (Down.WasPressed)
        {
            deltaY = -1;
        }
        else if (Up.WasPressed)
        {
            deltaY = 1;
        }
        else if (lastY > -Threshold && Move.Y < -Threshold)
        {
            deltaY = -1;
        }
        else if (lastY < Threshold && Move.Y > Threshold)
        {
            deltaY = 1;
        }

        return deltaY;
    }

    /// <summary>
    /// Read from config on each access; it is the same value as GppConfig.JoystickThresholdUI.
    /// </summary>
    private float Threshold => ScriptableObjectReferences.Instance.GlobalGameConfig.GameplayGlobalsConfig.JoystickThresholdUI;
}
