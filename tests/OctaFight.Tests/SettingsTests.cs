/*
 * These tests check settings driven through the menu: language, music and effect volumes, and
 * vibrations. They use an XInput pad script, translation lookups with fallback, and the vibration
 * switch on attached devices. The first test also runs a second menu to confirm that the saved
 * settings are applied at start-up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InControl;
using OctaFight.Host;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    public class SettingsTests : HostTest
    {
        /// <summary>
        /// Control i is pressed at 0.5 + 0.3i s and released 0.1 s later, with times in one
        /// decimal. For example, i = 2 gives "1.1 xpad1 … 1" and "1.2 xpad1 … 0".
        /// </summary>
        private static IEnumerable<string> Presses(params string[] controls) =>
            controls.SelectMany((c, i) => new[] { $"{0.5f + 0.3f * i:0.0} xpad1 {c} 1", $"{0.6f + 0.3f * i:0.0} xpad1 {c} 0" });

        [Fact]
        public void AScriptWithAnXInputPadSetsFrenchVolumesAndVibrationsAndTheNextRunStartsWithThem()
        {
            string script = Path.Combine(Path.GetDirectoryName(PlayerPrefs.FilePath), Guid.NewGuid() + ".input");
            // The presses walk the options menu so that it ends with French, music 3, effects 7
            // and vibrations off, as asserted below.
            File.WriteAllLines(script, Presses(new[] { "DPadDown", "DPadRight", "DPadDown" }.Concat(Enumerable.Repeat("DPadLeft", 7))
                .Append("DPadDown").Concat(Enumerable.Repeat("DPadLeft", 3)).Concat(new[] { "DPadDown", "DPadLeft", "Action2" }).ToArray()));
            var output = new StringWriter();

            Assert.True(HostGame.RunMenu(new HostOptions { Command = "menu", InputPath = script, Linger = 0.5f }, output).Finished);
            Assert.Contains("texts: Options | Langue | Volume de la musique | Volume des effets | Vibrations", output.ToString());
            Assert.Matches("caption: Vibrations activées\\n.*vibrations off\\n.*caption: Vibrations désactivées", output.ToString());
            // Each RTPC is the volume step divided by 10, so music 3 gives 0.3 and effects 7 give
            // 0.7.
            Assert.Equal(0.3f, AkSoundEngine.RtpcValues[WwiseRTPC.MUSIC_VOLUME], 3);
            Assert.Equal(0.7f, AkSoundEngine.RtpcValues[WwiseRTPC.SFX_VOLUME], 3);

            // The RTPC values are cleared so that the second run must set them again from the
            // save.
            AkSoundEngine.RtpcValues.Clear();
            output = new StringWriter();
            // This run has no input script, so any settings shown can only come from the save.
            HostGame.RunMenu(new HostOptions { Command = "menu", Linger = 0.1f }, output);
            Assert.Contains("[   0.02] settings: language french, music 3 (RTPC 0.3), effects 7 (RTPC 0.7), vibrations off", output.ToString());
            Animator ui = UIManager.Instance.Animator;
            // Language 1 is French, the second of the languages listed below.
            Assert.Equal((1, 3, 7, false), (ui.GetInteger("Language"), ui.GetInteger("MusicsVolume"), ui.GetInteger("SoundEffectsVolume"), ui.GetBool("VibrationsEnabled")));
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void AnUnknownTranslationIdOrLanguageFallsBack()
        {
            HostGame.Boot(new HostOptions { Command = "menu" });
            TranslationManager translations = TranslationManager.Instance;
            Assert.Equal(new[] { "english", "french" }, translations.AvailableLanguages());

            translations.SetLanguage("french");
            Assert.Equal("Volume de la musique", translations.Translate("MUSIC_VOLUME"));
            // An unknown id is returned as it stands.
            Assert.Equal("NO_SUCH_TEXT", translations.Translate("NO_SUCH_TEXT"));
            translations.SetLanguage("klingon");
            // An unknown language falls back to the English text.
            Assert.Equal("Music volume", translations.Translate("MUSIC_VOLUME"));

            // a table without the default language's column: each language still reads its own
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "id\tfrench\tgerman", "MUSIC_VOLUME\tVolume de la musique\tMusiklautstärke" });
            // A fresh instance is used instead of the shared singleton, so the temporary table
            // does not replace its data.
            translations = ScriptableObject.CreateInstance<TranslationManager>();
            translations.TranslationFilePath = path;
            translations.SetLanguage("german");
            Assert.Equal("Musiklautstärke", translations.Translate("MUSIC_VOLUME"));
        }

        [Fact]
        public void VibrationsOffMeansNoDeviceVibrates()
        {
            HostGame.Boot(new HostOptions { Command = "menu" });
            var pad = new InputDevice("pad1");
            InputManager.AttachDevice(pad);
            Animator ui = UIManager.Instance.Animator;

            // The test plays each state for one frame and asserts that neither motor moves, even
            // after volume changes.
            foreach (string state in new[] { "VibrationsOff", "Music4", "Effects2", "Music5" })
            {
                ui.Play(state);
                EngineRuntime.Frame(HostGame.FrameTime);
                Assert.Equal((0f, 0f), (pad.LeftVibration, pad.RightVibration));
            }
            Assert.False(SettingsManager.VibrationsEnabled);

            ui.Play("VibrationsOn");
            // Turning vibrations on makes the pad vibrate at once, and the vibration stops again
            // within 0.2 s.
            Assert.True(pad.LeftVibration > 0);
            EngineRuntime.Run(0.2f);
            Assert.Equal(0f, pad.LeftVibration);
        }
    }
}
