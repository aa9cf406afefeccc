using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace OctaFight.Host
{
    /// <summary>
    /// What the scenes, prefabs and UI controller hold for settings and translation (J12). From Menu, OnDownInput (a pad's
    /// d-pad: no AnyButtonInput with it) opens the settings: rows language (SetLanguage per language), music and effects
    /// volume (0-10) and vibrations (locked while VibrationsLockedOff), changed with Left/Right, moved through with Up/Down; Back returns to Menu. A row is
    /// entered through a state that picks the current value from the parameters UILoadSettings, LoadSettings and AnimationSetInt keep.
    /// </summary>
    public static class SettingsMenu
    {
        private static readonly string[] s_titles = { "SETTINGS", "LANGUAGE", "MUSIC_VOLUME", "SFX_VOLUME", "VIBRATIONS" };

        /// <summary>Objects of the UI prefab (made inside the prefab scope).</summary>
        public static void AddUi(GameObject ui, HostAssets assets)
        {
            var panel = Build.Child(ui, "Settings", typeof(RectTransform));
            // a visible renderer of the UI: UILoadSettings leaves the animator on CullCompletely
            Build.Child<SpriteRenderer>(panel, "Background");
            panel.AddComponent<UILoadSettings>().Animator = ui.GetComponent<Animator>();
            List<TakeLanguageFont> texts = s_titles.Select(id => Build.Text(panel, id))
                .Select(t => Prefabs.Set(Prefabs.Set<TakeLanguageFont>(t.gameObject.AddComponent<TextTranslate>(), "_text", t), "_translationId", t.name)).ToList();
            texts.Add(Prefabs.Set(ui.AddComponent<TakeLanguageFont>(), "_text", ui.AddComponent<Text>())); // the caption that AnimationSetText writes
            ui.AddComponent<TextsUpdater>().TextTranslates = new[] { new TextList { Name = "Settings", Items = texts.ToArray() } };
        }

        /// <summary>States and transitions of the UI's controller; <paramref name="menu"/> is the main menu state.</summary>
        public static void AddStates(RuntimeAnimatorController controller, HostAssets assets, AnimatorStateDef menu)
        {
            var c = controller;
            c.AddInt("Language").AddInt("MusicsVolume").AddInt("SoundEffectsVolume").AddBool("VibrationsEnabled")
                .AddBool("VibrationsLockedOff").AddBool("NoVibrationWhenLessThan4PlayersOnly").AddBool("LanguageEnabled", true);
            menu.AddBehaviour(Build.Behaviour<LoadSettings>()); // the saved volumes reach the sound engine at start

            List<string> languages = assets.TranslationManager.AvailableLanguages();
            string Language(int i) => "Language_" + languages[(i + languages.Count) % languages.Count];
            var rows = new List<(AnimatorStateDef entry, AnimatorStateDef[] values)>
            {
                Row(c, "Settings", languages.Select((language, i) => State(c, Language(i), language.ToUpperInvariant(), language.ToUpperInvariant(),
                    Build.Behaviour<SetLanguage>(b =>
                    {
                        b.TranslationManager = assets.TranslationManager;
                        b.Language = language;
                        b.PreviousAnimation = Language(i - 1);
                        b.NextAnimation = Language(i + 1);
                        b.LanguageEnabledIndexHash = Animator.StringToHash(b.LanguageEnabled);
                    }),
                    Build.Behaviour<AnimationSetInt>(b => { b.ParameterName = "Language"; b.Value = i; })).AddEvent(0f, nameof(TextsUpdater.UpdateTexts), 0)),
                    i => AnimatorCondition.Equals("Language", i)),
                Volume(c, "Music", "MusicsVolume", "MUSIC_VOLUME", v => Build.Behaviour<SetMusicsVolume>(b => b.Value = v)),
                Volume(c, "Effects", "SoundEffectsVolume", "SFX_VOLUME", v => Build.Behaviour<SetSoundEffectsVolume>(b => b.Value = v)),
                Row(c, "Vibrations", new[] { false, true }.Select(on => Value(c, on ? "VibrationsOn" : "VibrationsOff", on ? "VIBRATIONS_ON" : "VIBRATIONS_OFF",
                    Build.Behaviour<EnableVibrations>(b => b.Value = on))).Prepend(State(c, "VibrationsLocked", "VIBRATIONS_LOCKED", "VIBRATIONS_LOCKED")),
                    i => i == 0 ? AnimatorCondition.If("VibrationsLockedOff") : i == 2 ? AnimatorCondition.If("VibrationsEnabled") : AnimatorCondition.IfNot("VibrationsEnabled"))
            };
            c.AddTransition(menu, rows[0].entry, AnimatorCondition.If(nameof(UIInput.OnDownInput)));
            menu.AddBehaviour(Build.Behaviour<ShowPanel>());
            rows[0].entry.AddBehaviour(Build.Behaviour<ShowPanel>(b => b.Shown = true));
            Step(c, rows[3].values[1], rows[3].values[2]);
            Step(c, rows[3].values[2], rows[3].values[1]);
            for (int r = 0; r < rows.Count; r++)
            {
                foreach (AnimatorStateDef state in rows[r].values)
                {
                    if (r > 0)
                    {
                        c.AddTransition(state, rows[r - 1].entry, AnimatorCondition.If(nameof(UIInput.OnUpInput)));
                    }
                    if (r < rows.Count - 1)
                    {
                        c.AddTransition(state, rows[r + 1].entry, AnimatorCondition.If(nameof(UIInput.OnDownInput)));
                    }
                    c.AddTransition(state, menu, AnimatorCondition.If(nameof(UIInput.BackInput)));
                }
            }
        }

        /// <summary>The entry state of a row: goes on to the state of the current value (the input triggers left over are dropped).</summary>
        private static (AnimatorStateDef, AnimatorStateDef[]) Row(RuntimeAnimatorController c, string name, IEnumerable<AnimatorStateDef> values, Func<int, AnimatorCondition> current)
        {
            AnimatorStateDef entry = c.AddState(name, ResetInputs(), Build.Behaviour<CoverLobby>());
            AnimatorStateDef[] states = values.ToArray();
            for (int i = 0; i < states.Length; i++)
            {
                c.AddTransition(entry, states[i], current(i));
            }
            return (entry, states);
        }

        private static (AnimatorStateDef, AnimatorStateDef[]) Volume(RuntimeAnimatorController c, string name, string parameter, string id, Func<int, StateMachineBehaviour> set)
        {
            var row = Row(c, name, Enumerable.Range(0, SettingsManager.MaxVolume + 1).Select(v => Value(c, name + v, $"{id} {v}", set(v))), v => AnimatorCondition.Equals(parameter, v));
            for (int v = 0; v < SettingsManager.MaxVolume; v++)
            {
                Step(c, row.Item2[v], row.Item2[v + 1]);
            }
            return row;
        }

        /// <summary>Right goes from <paramref name="lower"/> to <paramref name="higher"/>, Left back.</summary>
        private static void Step(RuntimeAnimatorController c, AnimatorStateDef lower, AnimatorStateDef higher)
        {
            c.AddTransition(lower, higher, AnimatorCondition.If(nameof(UIInput.OnRightInput)));
            c.AddTransition(higher, lower, AnimatorCondition.If(nameof(UIInput.OnLeftInput)));
        }

        /// <summary>A value state: sets the setting, loads the settings (parameters, volumes to the sound engine), and a vibration tick.</summary>
        private static AnimatorStateDef Value(RuntimeAnimatorController c, string name, string caption, StateMachineBehaviour set) =>
            State(c, name, caption, caption.Split(' ')[0], set, Build.Behaviour<LoadSettings>(),
                Build.Behaviour<AnimationVibration>(b => { b.Intensity = 0.5f; b.Duration = 0.1f; }));

        private static AnimatorStateDef State(RuntimeAnimatorController c, string name, string caption, string id, params StateMachineBehaviour[] behaviours) =>
            c.AddState(name, 1f, false, behaviours.Append(ResetInputs()).Append(Build.Behaviour<CoverLobby>()).Append(Build.Behaviour<AnimationSetText>(b =>
            {
                b.Value = caption;
                b.SelfGameObject = true;
                Prefabs.Set(b, "_translationId", id);
            })).ToArray());

        internal static AnimationResetMultiInputTrigger ResetInputs() => Build.Behaviour<AnimationResetMultiInputTrigger>(b =>
            b.Triggers = Enum.GetValues(typeof(UIInput)).Cast<UIInput>().Aggregate((x, y) => x | y));

        /// <summary>The settings panel is over the lobby: the cuves under it take no input while it shows (time is not stopped: the vibration tick runs on it).</summary>
        private sealed class CoverLobby : StateMachineBehaviour
        {
            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Enable(false);

            public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Enable(true);

            private static void Enable(bool on) => MainMenuManager.Instance?.Cuves.ToList().ForEach(c => c.enabled = c.PlayerNameSelector.enabled = on);
        }

        /// <summary>What the clips of Menu and of the settings' first row animate: the panel's UILoadSettings is off in the menu and
        /// on in the settings, so each opening loads the settings again (the controllers may have lifted the vibrations lock since).</summary>
        private sealed class ShowPanel : StateMachineBehaviour
        {
            public bool Shown;

            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
                animator.GetComponentsInChildren<UILoadSettings>()[0].enabled = Shown;
        }

        /// <summary>Objects of the MainMenu scene (the menu and online commands).</summary>
        public static void AddToMainMenu(HostAssets assets)
        {
            new GameObject("SettingsLog").AddComponent<SettingsLog>();
        }


        /// <summary>The start's part: prints the settings, the sound engine's volumes and the UI texts when they change.</summary>
        private sealed class SettingsLog : MonoBehaviour
        {
            private readonly Dictionary<string, string> _printed = new Dictionary<string, string>();

            private void LateUpdate()
            {
                if (UIManager.Instance == null)
                {
                    return;
                }
                TakeLanguageFont[] texts = UIManager.Instance.GetComponent<TextsUpdater>().TextTranslates[0].Items;
                Print("settings", $"settings: language {SettingsManager.Language}, music {SettingsManager.MusicsVolume} (RTPC {Rtpc(WwiseRTPC.MUSIC_VOLUME)}), "
                                  + $"effects {SettingsManager.SoundEffectsVolume} (RTPC {Rtpc(WwiseRTPC.SFX_VOLUME)}), vibrations {(SettingsManager.VibrationsEnabled ? "on" : "off")}");
                Print("texts", "texts: " + string.Join(" | ", texts.SkipLast(1).Select(t => t.GetComponent<Text>().text)));
                string caption = texts[^1].GetComponent<Text>().text;
                if (caption.Length > 0)
                {
                    Print("caption", "caption: " + caption);
                }
            }

            private static string Rtpc(string name) => AkSoundEngine.RtpcValues.TryGetValue(name, out float value) ? value.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) : "-";

            private void Print(string key, string line)
            {
                if (!_printed.TryGetValue(key, out string last) || last != line)
                {
                    _printed[key] = line;
                    HostGame.Log(line);
                }
            }
        }
    }
}
