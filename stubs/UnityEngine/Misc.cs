// Stand-in for UnityEngine's small value types and services (AnimationCurve, Keyframe, LayerMask, Resolution, Screen,
// SystemInfo, Debug, Application), its inspector attributes, and UnityEngine.Serialization/Assertions/Events/Analytics:
// plain C#, in-process; not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // One key of an AnimationCurve. Keys made with (time, value) carry no tangents: the curve is linear next to them.
    // Keys made with tangents (4-argument constructor, or inTangent/outTangent set) give a Hermite segment when
    // both ends of the segment have tangents, as Unity evaluates its curves.
    [Serializable]
    public struct Keyframe
    {
        private float _inTangent;
        private float _outTangent;
        private bool _hasTangents;

        /// <summary>
        /// A key made this way has zero tangents in Unity, so the curve eases flat into it there;
        /// in this stub it has no tangents and the curve runs linearly next to it.
        /// </summary>
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            _inTangent = inTangent;
            _outTangent = outTangent;
            _hasTangents = true;
        }

        public float time { get; set; }
        public float value { get; set; }

        public float inTangent
        {
            get => _inTangent;
            set
            {
                _inTangent = value;
                _hasTangents = true;
            }
        }

        public float outTangent
        {
            get => _outTangent;
            set
            {
                _outTangent = value;
                _hasTangents = true;
            }
        }

        internal bool HasTangents => _hasTangents;
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // A copy, as in Unity; assigning sorts the keys by time.
        public Keyframe[] keys
        {
            get => _keys.ToArray();
            set
            {
                _keys.Clear();
                if (value != null)
                {
                    _keys.AddRange(value);
                }
                _keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            int count = _keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1)
            {
                return _keys[0].value;
            }
            float start = _keys[0].time;
            float end = _keys[count - 1].time;
            float span = end - start;
            if (time < start || time > end)
            {
                // Unity's default wrap mode (Clamp), the only one used.
                time = span <= 0f ? start : Mathf.Clamp(time, start, start + span);
            }
            if (time <= start)
            {
                return _keys[0].value;
            }
            if (time >= end)
            {
                return _keys[count - 1].value;
            }
            int i = 1;
            while (_keys[i].time < time)
            {
                i++;
            }
            return EvaluateSegment(_keys[i - 1], _keys[i], time);
        }

        private static float EvaluateSegment(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            float t = (time - k0.time) / dt;
            if (!k0.HasTangents || !k1.HasTangents)
            {
                return k0.value + (k1.value - k0.value) * t;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }

    // A 32-bit layer mask. Layer names come from a table the host can fill with SetLayerName.
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_layerNames = CreateDefaultNames();

        private static string[] CreateDefaultNames()
        {
            var names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }

        public int value { get; set; }

        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        // Host API: names a layer (0..31), as the project's Tags and Layers settings do. Null or empty clears it.
        public static void SetLayerName(int layer, string name)
        {
            if (layer < 0 || layer > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(layer), "Layer must be 0..31");
            }
            s_layerNames[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        public static string LayerToName(int layer) => layer < 0 || layer > 31 ? string.Empty : s_layerNames[layer] ?? string.Empty;

        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_layerNames, layerName);

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
            {
                throw new ArgumentNullException(nameof(layerNames));
            }
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    [Serializable]
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} x {1} @ {2}Hz", width, height, refreshRate);
    }

    // The game window. SetResolution keeps the values; the host sets the monitor with currentResolution.
    public static class Screen
    {
        private static readonly Resolution s_defaultResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static int width { get; private set; } = s_defaultResolution.width;
        public static int height { get; private set; } = s_defaultResolution.height;
        public static bool fullScreen { get; set; } = true;

        // The monitor's resolution (setter: host API).
        public static Resolution currentResolution { get; set; } = s_defaultResolution;

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);

        /// <summary>
        /// preferredRefreshRate is ignored in this stub, unlike Unity, which uses it when it
        /// switches to full screen.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The new size takes effect at once here, while Unity applies a resolution switch only
            // when the current frame ends.
            RectTransform.KeepAnchoredPositions(() => (Screen.width, Screen.height) = (width, height));
            fullScreen = fullscreen;
        }

        // Host API: back to the 1920x1080 60Hz full-screen defaults.
        public static void Reset()
        {
            width = s_defaultResolution.width;
            height = s_defaultResolution.height;
            fullScreen = true;
            currentResolution = s_defaultResolution;
        }
    }

    public static class SystemInfo
    {
        public static string deviceName => Environment.MachineName;
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    // Logs go to standard output, warnings and errors to standard error.
    public static class Debug
    {
        private static void Write(LogType type, string message)
        {
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(message);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + message);
            }
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to highlight that object in
        /// the Editor when the message is selected.
        /// </summary>
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message));

        public static void LogFormat(string format, params object[] args) =>
            Write(LogType.Log, args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args));

        public static void LogException(Exception exception) => Write(LogType.Exception, exception == null ? "Null" : exception.ToString());

        /// <summary>
        /// Draws nothing in this stub; Unity shows the line in the Scene view, and in the Game view
        /// when gizmos are on, for duration seconds.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true)
        {
        }
    }

    public static class Application
    {
        // True once Quit was called; the host reads it to stop the frame loop (and may reset it).
        public static bool QuitRequested { get; set; }

        /// <summary>
        /// Only sets the flag in this stub; Unity's Quit ends the running player itself.
        /// </summary>
        public static void Quit() => QuitRequested = true;
    }

    // Inspector attributes: markers only.
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    public sealed class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is dropped in this stub; Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// min and max are dropped in this stub; Unity keeps them in the attribute's min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        private readonly string _userMessage;

        public AssertionException(string message, string userMessage)
            : base(message)
        {
            _userMessage = userMessage;
        }

        public override string Message => _userMessage != null ? _userMessage + "\n" + base.Message : base.Message;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Runtime listeners only (the inspector's persistent calls belong to assets not rebuilt here).
    [Serializable]
    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        TooManyItems = 3,
        InvalidData = 6
    }

    // Nothing is sent anywhere.
    public static class AnalyticsEvent
    {
        public const int MaxParameters = 10;

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            return eventData != null && eventData.Count > MaxParameters ? AnalyticsResult.TooManyItems : AnalyticsResult.Ok;
        }
    }
}
