// Stand-in for UnityEngine's Time, Random and PlayerPrefs: plain values stepped by the start's frame loop,
// a seedable random generator, and preferences kept in a text file. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_time;
        private static float s_deltaTime;
        private static bool s_inFixedStep;

        public static float time => s_inFixedStep ? fixedTime : s_time;

        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        /// <summary>
        /// Unity's realtimeSinceStartup reads the real clock and moves on within a frame; here it
        /// is the unscaled time summed at frame starts, so it stays fixed during a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        public static float timeScale { get; set; } = 1f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static int frameCount { get; private set; }

        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            unscaledDeltaTime = unscaledDelta;
            unscaledTime += unscaledDelta;
            s_deltaTime = Math.Min(unscaledDelta, maximumDeltaTime) * timeScale;
            s_time += s_deltaTime;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            s_inFixedStep = true;
        }

        internal static void EndFixedStep() => s_inFixedStep = false;

        internal static void Reset()
        {
            s_time = s_deltaTime = fixedTime = unscaledTime = unscaledDeltaTime = 0;
            s_inFixedStep = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed) => s_random = new System.Random(seed);

        /// <summary>
        /// NextDouble never returns 1, so this gives [0, 1), while Unity's Random.value can also
        /// return 1.
        /// </summary>
        public static float value => (float)s_random.NextDouble();

        /// <summary>
        /// Because value stays below 1, the result stays below maxInclusive save for float
        /// rounding, whereas Unity's range includes it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : s_random.Next(minInclusive, maxExclusive);
    }

    /// <summary>Preferences kept in memory and written to <see cref="FilePath"/> by Save (and when the application quits).</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;
        private static string s_filePath;

        /// <summary>
        /// Unity keeps preferences in the platform's own store, such as the registry on Windows;
        /// here they live in this one file.
        /// </summary>
        public static string FilePath
        {
            get => s_filePath ??= Path.Combine(Environment.GetEnvironmentVariable("OCTAFIGHT_DATA") ?? Path.Combine(Path.GetTempPath(), "OctaFight"), "playerprefs.txt");
            set
            {
                s_filePath = value;
                s_values = null;
            }
        }

        private static Dictionary<string, object> Values => s_values ??= Load();

        private static Dictionary<string, object> Load()
        {
            var values = new Dictionary<string, object>();
            if (!File.Exists(FilePath))
            {
                return values;
            }
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3)
                {
                    continue;
                }
                string key = Unescape(parts[1]);
                string text = Unescape(parts[2]);
                values[key] = parts[0] switch
                {
                    "i" => int.Parse(text, CultureInfo.InvariantCulture),
                    _ => text
                };
            }
            return values;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, Values.Select(pair =>
            {
                string type = pair.Value is int ? "i" : "s";
                string text = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                return $"{type}\t{Escape(pair.Key)}\t{Escape(text)}";
            }));
        }

        private static string Escape(string text) => text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string text)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    c = next == 'n' ? '\n' : next == 't' ? '\t' : next;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
    }
}
