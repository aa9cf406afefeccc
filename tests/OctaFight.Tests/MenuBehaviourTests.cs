/*
 * Exercises menu and fight UI behaviour through the in-process host: pausing, input locking,
 * revenge, quitting, resizing and bomb sounds. It then tests the animator state-machine behaviours
 * on controllers built in code. Time advances either in whole frames through Frames and Tap, or in
 * seconds through EngineRuntime.Run, and each assertion reads the state after that advance.
 * AkSoundEngine's recorded events and RTPC values are cleared before the step under test, so only
 * that step's sounds are checked. The behaviour tests build a RuntimeAnimatorController with B and
 * attach it with Animate. They then watch parameters, states and the time scale change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InControl;
using OctaFight.Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace OctaFight.Tests
{
    public class MenuBehaviourTests : HostTest
    {
        private static Animator Ui => UIManager.Instance.Animator;

        private static Animator Find(string name) => GameObject.Find(name).GetComponent<Animator>();

        /// <summary>
        /// Turns a frame count into seconds of HostGame.FrameTime each, so Frames(10) runs ten
        /// frame lengths.
        /// </summary>
        private static void Frames(int count) => EngineRuntime.Run(count * HostGame.FrameTime);

        /// <summary>
        /// Holds the key for one frame and releases it for one, so each update sees the press and
        /// the release separately.
        /// </summary>
        private static void Tap(Key key)
        {
            InputManager.SetKey(key, true);
            Frames(1);
            InputManager.SetKey(key, false);
            Frames(1);
        }

        [Fact]
        public void PauseInAFightStopsTimeLocksAndHidesThePlayersThenBackResumes()
        {
            PlayerController[] p = StartFight(new HostOptions { Bots = 2, Rounds = 3 });
            // Kept to check that leaving the pause restores the fight's own time scale, not just
            // any non-zero one.
            float timeScale = Time.timeScale;
            AkSoundEngine.PostedEvents.Clear();

            Tap(Key.Escape);
            // Pause stops time fully, locks player input and hides each player's cursor; the
            // validate sound confirms the press.
            Assert.Equal(("Pause", 0f, true, true), (HostGame.UiState, Time.timeScale, PlayerController.InputLocked, p[0].CursorAnimator.GetBool("Invisible")));
            Assert.Contains(WwiseID.PLAY_UI_VALIDATE.ToString(), AkSoundEngine.PostedEvents);

            Tap(Key.Backspace);
            // Going back takes several frames: right after the tap the state still reads Pause.
            Assert.Equal("Pause", HostGame.UiState);
            Frames(10);
            Assert.Equal(("Fight", timeScale, false, false), (HostGame.UiState, Time.timeScale, PlayerController.InputLocked, p[0].CursorAnimator.GetBool("Invisible")));
            Assert.Contains(WwiseID.PLAY_UI_BACK.ToString(), AkSoundEngine.PostedEvents);
        }

        [Fact]
        public void InputsAreTakenInTheFightOnlyUnusedOnesAreDroppedAndAPlayersPauseStopsTheFight()
        {
            var options = new HostOptions { Bots = 2, Rounds = 3 };
            HostGame.Boot(options);
            // A pause trigger is set before the party starts, to check that it does not carry into
            // the fight.
            Ui.SetTrigger(nameof(UIInput.PauseInput));
            HostGame.StartParty(options);
            HostGame.RunUntil(() => HostGame.UiState == "Spawn", 5f);
            Frames(1);
            // During Spawn the UI input manager is off and player input is locked.
            Assert.Equal((false, true), (UIManager.Instance.GetComponent<UIAnimatorInputManager>().enabled, PlayerController.InputLocked));

            HostGame.RunUntil(() => HostGame.UiState == "Fight", 10f);
            Frames(2);
            // Two frames into the fight the state is still Fight, so the early pause trigger was
            // dropped.
            Assert.Equal(("Fight", false), (HostGame.UiState, PlayerController.InputLocked));
            InputManager.SetKey(Key.Return, true);
            Frames(1);
            // Return held for one frame sets InputNext; three frames after the release it is clear
            // again.
            Assert.True(Ui.GetBool(nameof(UIInput.InputNext)));
            InputManager.SetKey(Key.Return, false);
            Frames(3);
            Assert.False(Ui.GetBool(nameof(UIInput.InputNext)));

            // TriggerLock may be null, hence the conditional call. It sets Lock, which clears by
            // itself within 0.5 s.
            AnimationLockTime.TriggerLock?.Invoke(Ui);
            Assert.True(Ui.GetBool("Lock"));
            EngineRuntime.Run(0.5f);
            Assert.False(Ui.GetBool("Lock"));
        }

        [Fact]
        public void RevengeAtThePartyEndIsLockedAMomentThenStartsANewPartyWithTheSamePlayers()
        {
            PlayerController[] p = StartFight(new HostOptions { Bots = 2, Rounds = 1 });
            p[1].Die(p[0]);
            HostGame.RunUntil(() => HostGame.UiState == "PartyEnd", 10f);
            // The first press falls inside the party end's lock and must not leave PartyEnd, even
            // after the lock has cleared.
            Tap(Key.Plus);
            Assert.Equal("PartyEnd", HostGame.UiState);
            HostGame.RunUntil(() => !Ui.GetBool("Lock"), 3f);
            Frames(1);
            Assert.Equal("PartyEnd", HostGame.UiState);

            // A press after the lock starts a fresh party: not a revenge party, score 0 and the
            // same two players.
            Tap(Key.Plus);
            Assert.True(HostGame.RunUntil(() => HostGame.UiState == "Fight", 10f));
            Assert.Equal((false, 0, 2), (PartyManager.IsRevengeParty, ScoreManagerBase.Instance.GetScore(0), PlayerManager.IngamePlayers.Count()));
        }

        /// <summary>Lobby presses left over (next, Y) open no purchase and no save reset; keys typing a name release nobody and open nothing.</summary>
        [Fact]
        public void APressMadeBeforeAMenuOpensDoesNothingInItAndKeysTypingANameOnlyTypeIt()
        {
            // 60 coins would pay for Bomb_Sticky at 50, so its staying locked shows that the C
            // press bought nothing.
            SaveManager.Coins = 60;
            // The script sits next to this test's save file, in that test's own temporary folder.
            string script = PlayerPrefs.FilePath + ".input";
            // Return at 0.3 comes before pad1 attaches. Pad1 then opens the name prompt, C, A, T
            // and R type 'catr', and further pad buttons follow, ending with Command.
            File.WriteAllLines(script, new[] { "0.3 keyboard Return 1", "0.31 keyboard Return 0", "0.5 pad1 attach", "1 pad1 DPadUp 1", "1.1 pad1 DPadUp 0",
                "1.5 pad1 Action1 1", "1.6 pad1 Action1 0", "2 keyboard C 1", "2.05 keyboard C 0", "2.1 keyboard A 1", "2.15 keyboard A 0",
                "2.2 keyboard T 1", "2.25 keyboard T 0", "2.3 keyboard R 1", "2.35 keyboard R 0", "2.5 pad1 Action4 1", "2.6 pad1 Action4 0",
                "3 pad1 Action4 1", "3.1 pad1 Action4 0", "3.5 pad1 LeftTrigger 1", "3.6 pad1 LeftTrigger 0", "4 pad1 Action2 1", "4.1 pad1 Action2 0",
                "4.5 pad1 Action1 1", "4.6 pad1 Action1 0", "5 pad1 Command 1", "5.1 pad1 Command 0" });
            var output = new StringWriter();

            HostGame.RunMenu(new HostOptions { Command = "menu", InputPath = script, Linger = 0.5f }, output);

            string text = output.ToString();
            Assert.Contains("cuve 2: pad1, blue 'catr'", text);
            Assert.Contains("profile menu: catr", text);
            Assert.Contains("shop: Bomb_Sticky, 50 coins, locked; coins 60", text);
            Assert.DoesNotContain("cuve 1: LocalKeyboard, red 'red', released", text);
            // Splitting on the marker gives one more piece than there are occurrences, so this
            // requires exactly one profile menu line.
            Assert.Equal(1, text.Split("profile menu:").Length - 1);
            // Assigning the path to itself runs the FilePath setter again before the saved values
            // are read back.
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Assert.Equal((60, true, "catr"), (SaveManager.Coins, ShopConfig.Reference.IsLocked("Bomb_Sticky"), PlayerPrefs.GetString("Profiles")));
        }

        [Fact]
        public void BackAtTheTitleAsksToQuitAndNextAfterTheLockEndsTheStart()
        {
            // A fixed name in the shared temporary folder; each run overwrites it.
            string script = Path.Combine(Path.GetTempPath(), "octafight-tests", "exit.txt");
            File.WriteAllLines(script, new[] { "0.5 keyboard Backspace 1", "0.6 keyboard Backspace 0", "0.7 keyboard Return 1",
                "0.75 keyboard Return 0", "1.5 keyboard Return 1", "1.6 keyboard Return 0" });

            PartyReport report = HostGame.RunMenu(new HostOptions { Command = "menu", InputPath = script, Linger = 30f }, null);

            Assert.Equal((true, true, "Exit"), (report.Finished, Application.QuitRequested, Find("QuitPrompt").currentStateName));
            // The last Return is at 1.5 s and Linger is 30 s. An end between 1.5 and 2 s shows
            // that this press quit, not the one at 0.7 s.
            Assert.InRange(Time.unscaledTime, 1.5f, 2f);
        }

        [Fact]
        public void TheQuitPromptTakesTheTitlesPlaceUntilItTimesOutAndTheTitleIsSkippedNextTime()
        {
            HostGame.Boot(new HostOptions { Command = "menu" });
            Animator title = Find("Title"), prompt = Find("QuitPrompt");
            Tap(Key.Backspace);
            // While the quit prompt shows, the title animator is culled completely.
            Assert.Equal(AnimatorCullingMode.CullCompletely, title.cullingMode);

            EngineRuntime.Run(5.5f);
            // By 5.5 s the prompt has timed out to Hidden and the title animates again; it reaches
            // its subtitles state 1.1 s later.
            Assert.Equal(("Hidden", AnimatorCullingMode.AlwaysAnimate), (prompt.currentStateName, title.cullingMode));
            EngineRuntime.Run(1.1f);
            Assert.Equal("mainMenu_SubTitles", title.currentStateName);

            // After reloading the menu scene, the title is already in its subtitles state three
            // frames later, so its intro is skipped.
            UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MainMenu);
            Frames(3);
            Assert.Equal("mainMenu_SubTitles", Find("Title").currentStateName);
        }

        [Fact]
        public void AResizedWindowRefitsTheUiAndASlowMenuSwitchesTheArenaDecorOff()
        {
            var options = new HostOptions { Command = "menu", Bots = 2, Resolution = "1280x800" };
            HostGame.Boot(options);
            var body = (RectTransform)GameObject.Find("Body").transform;
            // At boot the body's top anchor leaves 90 out of 1080: 1 - 90/1080 ≈ 0.9167, checked
            // to four places.
            Assert.Equal(1f - 90f / 1080f, body.anchorMax.y, 4);
            Assert.Equal(GameObject.Find("Caption").GetComponent<Text>().preferredWidth, ((RectTransform)GameObject.Find("CaptionBack").transform).rect.width);
            Assert.Null(UIManager.Instance.GetComponent<EnableTouchInput>());

            // Once the window settles at 800 high and 1422 wide (800 × 16 / 9 = 1422.2 without its
            // fraction), the anchor follows the real height: 1 - 90/800 = 0.8875.
            EngineRuntime.Run(1.25f, 0.05f);
            Assert.Equal((1422, 800), (Screen.width, Screen.height));
            Assert.Equal(1f - 90f / 800f, body.anchorMax.y, 4);

            HostGame.StartParty(options);
            HostGame.RunUntil(() => HostGame.UiState == "Spawn", 5f);
            // After the slow menu the performance level is FPS_20, the first conditional decor
            // object is off and the upscaling camera renders no layers.
            Assert.Equal(DevicePerformance.FPS_20, DeviceInfos.DevicePerformance);
            Assert.False(Object.FindObjectOfType<ConditionalEnableItems>().GameObjectsToEnableOrDisable[0].activeSelf);
            Assert.Equal(0, Object.FindObjectOfType<CameraUpscaler>().GetComponent<Camera>().cullingMask);
        }

        [Fact]
        public void ABombCountsDownOnTheWwiseRtpcAndExplodesWithItsIndexedSound()
        {
            // The first player's bomb is thrown upward. The RTPC values are cleared after the
            // throw, so the countdown entry must come from the frames that follow.
            StartFight(new HostOptions { Bots = 2, Rounds = 3 })[0].PlayerBombThrowing.ThrowBomb(Vector2.up);
            BombBehavior bomb = Object.FindObjectOfType<BombBehavior>();
            AkSoundEngine.RtpcValues.Clear();
            Frames(3);
            Assert.True(AkSoundEngine.RtpcValues.ContainsKey(WwiseRTPC.WEAPON_COUNTDOWN));
            bomb.Explode();
            Frames(2);
            // The explosion sound posted is the one at the bomb's own index in the shared
            // explosion sound list.
            Assert.Contains(BombPrefabs.ExplosionSounds[bomb.ExplosionSoundIndex], AkSoundEngine.PostedEvents);
        }

        private static T B<T>(Action<T> setup = null) where T : StateMachineBehaviour => Build.Behaviour(setup);

        /// <summary>
        /// Setup runs before the controller is assigned, so components such as Receiver exist when
        /// the first state's behaviours enter; one frame then lets that entry happen.
        /// </summary>
        private static Animator Animate(RuntimeAnimatorController controller, Action<GameObject> setup = null)
        {
            var animator = new GameObject(controller.name).AddComponent<Animator>();
            setup?.Invoke(animator.gameObject);
            animator.runtimeAnimatorController = controller;
            Frames(1);
            return animator;
        }

        [Fact]
        public void AutoTriggersFireWhenABoolTurnsTrueOrACountedDownFloatGoesBelowZero()
        {
            HostGame.Boot(new HostOptions());
            // Cooldown starts at 0.1 and must drop below zero within the 0.2 s run to fire Zero. B
            // turning true fires On within a single frame.
            var c = new RuntimeAnimatorController("Auto").AddBool("B").AddFloat("Cooldown", 0.1f).AddTrigger("On").AddTrigger("Zero");
            c.AddState("S", 1f, true, B<AnimationTimeCounter>(),
                B<AnimationAutoTrigger>(a => a.Parameters = new List<AnimationAutoTrigger.ParamPair> { new() { Bool = "B", Trigger = "On" } }),
                B<AnimationFloatAutoTrigger>(a => a.Parameters = new List<AnimationFloatAutoTrigger.ParamPair>
                    { new() { Float = "Cooldown", ChangeCondition = ChangeCondition.BecomeInferior, Trigger = "Zero" } }));
            Animator animator = Animate(c);

            animator.SetBool("B", true);
            Frames(1);
            Assert.Equal((true, false), (animator.GetBool("On"), animator.GetBool("Zero")));
            EngineRuntime.Run(0.2f);
            Assert.True(animator.GetBool("Zero"));
        }

        [Fact]
        public void ParametersAreSetStoredCopiedFromAnotherAnimatorAndRestoredWhenTheStateComesBack()
        {
            HostGame.Boot(new HostOptions());
            Animator source = Animate(new RuntimeAnimatorController("Source").AddBool("B", true));
            var c = new RuntimeAnimatorController("Params").AddInt("I").AddFloat("F").AddTrigger("T").AddBool("B").AddBool("D").AddInt("K").AddTrigger("Go").AddTrigger("Back")
                .AddFloat("Wait", 0.4f).AddBool("E");
            AnimatorStateDef one = c.AddState("One", 1f, true,
                B<AnimationSetInt>(s => (s.ParameterName, s.Value, s.StoreValue, s.StoreGlobalIndex) = ("I", 3, true, 1)),
                B<AnimationSetFloat>(s => (s.ParameterName, s.Value) = ("F", 0.5f)),
                B<AnimationSetTrigger>(s => (s.ParameterName, s.Value) = ("T", true)),
                B<AnimationSetBoolDelayed>(s => (s.ParameterName, s.Value, s.Delay) = ("D", true, 0.2f)),
                B<AnimationSetBoolDelayed>(s => (s.ParameterName, s.Value, s.DelayIsParameter, s.DelayParameterName) = ("E", true, true, "Wait")),
                B<AnimationGetBoolParameter>(g => (g.SelfAnimator, g.TargetAnimator, g.ParameterName) = (false, new GuidReference(source.gameObject), "B")),
                B<AnimationSaveParameters>(s => (s.Time, s.SaveDataName) = (AnimationEffectTime.OnStateExit, "params")));
            AnimatorStateDef two = c.AddState("Two");
            c.AddTransition(one, two, AnimatorCondition.If("Go"));
            c.AddTransition(two, one, AnimatorCondition.If("Back"));
            Animator animator = Animate(c);

            Assert.Equal((3, 0.5f, true, true, false), (animator.GetInteger("I"), animator.GetFloat("F"), animator.GetBool("T"), animator.GetBool("B"), animator.GetBool("D")));
            // The stored value is keyed by the hash of the parameter name plus the global index 1.
            Assert.Equal(3, AnimationSetParameter.GetStoredValue(Animator.StringToHash("I") + 1));
            EngineRuntime.Run(0.25f);
            // At 0.25 s D has fired, while E waits on Wait's 0.4 s, which the next 0.2 s passes.
            Assert.Equal((true, false), (animator.GetBool("D"), animator.GetBool("E")));
            EngineRuntime.Run(0.2f);
            Assert.True(animator.GetBool("E"));
            // K is 7 when One exits and is saved. It is set to 1 in Two and reads 7 again once
            // Back returns to One.
            animator.SetInteger("K", 7);
            animator.SetTrigger("Go");
            Frames(1);
            animator.SetInteger("K", 1);
            animator.SetTrigger("Back");
            Frames(1);
            Assert.Equal(("One", 7), (animator.currentStateName, animator.GetInteger("K")));
        }

        [Fact]
        public void AStateOffsetPlaysOnAtItsTimeScalesTimeByItsCurveAndSendsItsEvent()
        {
            HostGame.Boot(new HostOptions());
            var c = new RuntimeAnimatorController("Timing");
            c.AddState("Slow", 1f, false, B<AnimationOffset>(o => (o.IsRandom, o.Offset) = (false, 0.5f)),
                B<AnimationGlobalTimeScalerCurve>(t => t.TimeScale = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(1f, 1f))),
                B<AnimationPlayAnimation>(p => (p.Animation, p.ExitTime) = ("End", 0.9f)),
                B<AnimationEventSender>(e => (e.SendTime, e.EventName, e.EventParameters) = (AnimationActionTime.OnStateExit, "Done", new[] { "x" })));
            c.AddState("End");
            Receiver receiver = null;
            Animator animator = Animate(c, go => receiver = go.AddComponent<Receiver>());

            // The offset starts the state halfway, so the first frame's normalized time lies
            // between 0.5 and 0.6.
            Assert.InRange(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.5f, 0.6f);
            // The curve maps normalized time to the global time scale, from 0.5 at the start to 1
            // at the end, so halfway it lies between the two.
            Assert.InRange(Time.timeScale, 0.6f, 0.95f);
            EngineRuntime.Run(1f);
            // A second later the state has handed over to End, the time scale is back to 1 and the
            // exit event has reached the receiver.
            Assert.Equal(("End", 1f, "Done x"), (animator.currentStateName, Time.timeScale, receiver.Received));
        }

        /// <summary>
        /// Records the last animation event as its name followed by its parameters joined by
        /// commas.
        /// </summary>
        private sealed class Receiver : MonoBehaviour, IAnimationEventReceiver
        {
            public string Received;

            public void OnAnimationEventReceived(AnimatorStateInfo stateInfo, string eventName, string[] eventParameters) =>
                Received = $"{eventName} {string.Join(",", eventParameters)}";
        }
    }
}
