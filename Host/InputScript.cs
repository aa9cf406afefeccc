using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using InControl;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// The host's part of the devices: a script of input steps, one a line: `time device control value`.
    /// time: seconds since the start (unscaled); device: pad1, pad2, ..., xpad1, xpad2, ... (XInput pads) or keyboard;
    /// control: an InControl InputControlType (pads; LeftStickX/LeftStickY set both halves) or a key (keyboard: InControl Key
    /// or UnityEngine KeyCode name); value: a number (keys: 1 pressed, 0 released). A pad is attached through InControl at its first step;
    /// the control `detach` detaches it. Blank lines and lines starting with # are skipped.
    /// </summary>
    public sealed class InputScript
    {
        private readonly List<(float time, string device, string control, float value)> _steps;
        private readonly Dictionary<string, InputDevice> _pads = new Dictionary<string, InputDevice>();
        private int _next;

        public InputScript(IEnumerable<string> lines)
        {
            _steps = lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(Parse).OrderBy(s => s.time).ToList();
        }

        public static InputScript Load(string path) => new InputScript(path == "-" ? ReadAll(Console.In) : File.ReadAllLines(path));

        private static IEnumerable<string> ReadAll(TextReader reader)
        {
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                yield return line;
            }
        }

        private static (float time, string device, string control, float value) Parse(string line)
        {
            string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            float time = 0f, value = 1f;
            if (parts.Length < 3 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time)
                || parts.Length > 3 && !float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException($"input step '{line}': expected 'time device control [value]' (time and value numbers)");
            }
            string device = parts[1].ToLowerInvariant(), control = parts[2];
            if (device != "keyboard" && !Regex.IsMatch(device, "^x?pad[1-9][0-9]*$"))
            {
                throw new FormatException($"input step '{line}': unknown device {parts[1]} (keyboard, pad1, pad2, ..., xpad1, ...)");
            }
            if (device == "keyboard" ? !Enum.TryParse(control, true, out Key _) && !Enum.TryParse(control, true, out KeyCode _)
                : !Enum.TryParse(control, true, out InputControlType _) && !Regex.IsMatch(control, "^(attach|detach)$", RegexOptions.IgnoreCase))
            {
                throw new FormatException($"input step '{line}': unknown {(device == "keyboard" ? "key" : "control")} {control}");
            }
            return (time, device, control, value);
        }

        public bool Done => _next >= _steps.Count;

        public float LastTime => _steps.Count == 0 ? 0 : _steps[^1].time;

        public IReadOnlyDictionary<string, InputDevice> Pads => _pads;

        /// <summary>Applies the steps that are due at <paramref name="now"/> (called before each frame).</summary>
        public void Apply(float now)
        {
            for (; _next < _steps.Count && _steps[_next].time <= now; _next++)
            {
                (_, string device, string control, float value) = _steps[_next];
                if (device == "keyboard")
                {
                    if (Enum.TryParse(control, true, out Key key))
                    {
                        InputManager.SetKey(key, value > 0.5f);
                    }
                    else
                    {
                        Input.SetKey(Enum.Parse<KeyCode>(control, true), value > 0.5f);
                    }
                    continue;
                }
                if (!_pads.TryGetValue(device, out InputDevice pad))
                {
                    _pads[device] = pad = new InputDevice(device.StartsWith('x') ? $"{device} (XInput)" : device);
                    InputManager.AttachDevice(pad);
                }
                if (control.Equals("detach", StringComparison.OrdinalIgnoreCase))
                {
                    InputManager.DetachDevice(pad);
                    _pads.Remove(device);
                }
                else if (!control.Equals("attach", StringComparison.OrdinalIgnoreCase))
                {
                    pad.SetControl(Enum.Parse<InputControlType>(control, true), value);
                }
            }
        }
    }
}
