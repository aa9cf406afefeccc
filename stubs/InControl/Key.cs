// Stand-in for InControl's keyboard keys (Key) over UnityEngine's keyboard: plain C#; not InControl's code.
// There is one keyboard: InControl reads the keys of UnityEngine.Input (the host presses them with Input.SetKey or
// with InputManager.SetKey, which forwards to it). Shift/Control/Alt/Command match either the left or the right key.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public enum Key
    {
        None = 0,
        Shift, Alt, Command, Control,
        LeftShift, LeftAlt, LeftCommand, LeftControl,
        RightShift, RightAlt, RightCommand, RightControl,
        Escape, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Backquote, Minus, Equals, Backspace, Tab, LeftBracket, RightBracket, Backslash, Semicolon, Quote,
        Return, Comma, Period, Slash, Space, Plus,
        Insert, Delete, Home, End, PageUp, PageDown,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        Pad0, Pad1, Pad2, Pad3, Pad4, Pad5, Pad6, Pad7, Pad8, Pad9,
        Numlock, PadDivide, PadMultiply, PadMinus, PadPlus, PadEnter, PadPeriod, PadEquals,
        Clear, CapsLock, ScrollLock, AltGr, Menu
    }

    /// <summary>The keyboard as InControl sees it: the keys of UnityEngine.Input, gathered once per InputManager update.</summary>
    internal static class Keyboard
    {
        private static readonly Dictionary<Key, KeyCode[]> s_codes = BuildCodes();
        private static readonly HashSet<Key> s_pressed = new HashSet<Key>();

        private static Dictionary<Key, KeyCode[]> BuildCodes()
        {
            var special = new Dictionary<Key, KeyCode[]>
            {
                [Key.Shift] = new[] { KeyCode.LeftShift, KeyCode.RightShift },
                [Key.Control] = new[] { KeyCode.LeftControl, KeyCode.RightControl },
                [Key.Alt] = new[] { KeyCode.LeftAlt, KeyCode.RightAlt },
                [Key.Command] = new[] { KeyCode.LeftWindows, KeyCode.RightWindows },
                [Key.LeftCommand] = new[] { KeyCode.LeftWindows },
                [Key.RightCommand] = new[] { KeyCode.RightWindows },
                [Key.Backquote] = new[] { KeyCode.BackQuote },
                [Key.PadDivide] = new[] { KeyCode.KeypadDivide },
                [Key.PadMultiply] = new[] { KeyCode.KeypadMultiply },
                [Key.PadMinus] = new[] { KeyCode.KeypadMinus },
                [Key.PadPlus] = new[] { KeyCode.KeypadPlus },
                [Key.PadEnter] = new[] { KeyCode.KeypadEnter },
                [Key.PadPeriod] = new[] { KeyCode.KeypadPeriod },
                [Key.PadEquals] = new[] { KeyCode.KeypadEquals }
            };
            var codes = new Dictionary<Key, KeyCode[]>();
            foreach (Key key in Enum.GetValues(typeof(Key)).Cast<Key>().Where(k => k != Key.None))
            {
                string name = key.ToString();
                if (special.TryGetValue(key, out KeyCode[] mapped))
                {
                    codes[key] = mapped;
                }
                else if (name.StartsWith("Key") && name.Length == 4)
                {
                    codes[key] = new[] { KeyCode.Alpha0 + (name[3] - '0') };
                }
                else if (name.StartsWith("Pad") && name.Length == 4)
                {
                    codes[key] = new[] { KeyCode.Keypad0 + (name[3] - '0') };
                }
                else if (Enum.TryParse(name, out KeyCode code))
                {
                    codes[key] = new[] { code };
                }
            }
            return codes;
        }

        /// <summary>The UnityEngine key a press of <paramref name="key"/> stands for (the left one for modifiers).</summary>
        internal static KeyCode ToKeyCode(Key key) => s_codes.TryGetValue(key, out KeyCode[] codes) ? codes[0] : KeyCode.None;

        internal static bool IsPressed(Key key) => s_pressed.Contains(key);

        internal static bool AnyPressed => s_pressed.Count > 0;

        internal static void Update()
        {
            s_pressed.Clear();
            foreach (KeyValuePair<Key, KeyCode[]> pair in s_codes)
            {
                if (pair.Value.Any(Input.GetKey))
                {
                    s_pressed.Add(pair.Key);
                }
            }
        }

        internal static void Clear() => s_pressed.Clear();
    }
}
