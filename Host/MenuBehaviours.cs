/*
 * Gathers the host's menu setup into hooks. Boot resets static game state before each start and
 * reads the requested window size. AddUi adds screen-fitting components and a header/body layout
 * to the UI root. AddStates adds behaviours and the Pause, Revenge and AskName states to the UI
 * controller. AddToMainMenu and AddToArena add scene objects. The title and the quit prompt each
 * get a small controller whose parameters come from Inputs: one trigger per UIInput name plus a
 * Lock bool. The helpers B, PauseDisabled, PlayersLock and Say wrap Build.Behaviour with a setup
 * action. The requested size waits in s_resolution from Boot until ScreenReport applies it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.AnimatorCondition;

namespace OctaFight.Host
{
    /// <summary>Menu input, animator behaviours (pause, players' lock, revenge, title and exit) and screen layout (J16, J19).</summary>
    public static class MenuBehaviours
    {
        /// <summary>
        /// Short aliases so the behaviour lists below stay on few lines.
        /// </summary>
        private const AnimationActionTime Enter = AnimationActionTime.OnStateEnter, Exit = AnimationActionTime.OnStateExit;
        /// <summary>
        /// Every UIInput value ORed into one mask, the same way Managers builds its input mask;
        /// with values 1, 2 and 4 it is 7.
        /// </summary>
        private static readonly UIInput s_all = Enum.GetValues(typeof(UIInput)).Cast<UIInput>().Aggregate((a, b) => a | b);
        /// <summary>
        /// Null when no resolution was asked; set by Boot and cleared by ScreenReport once applied.
        /// </summary>
        private static (int w, int h)? s_resolution;

        /// <summary>At each start: the game's statics as at launch; the window size asked by `--resolution WxH`.</summary>
        public static void Boot(HostOptions options)
        {
            // These statics survive between starts in one process, so each Boot puts them back
            // before the scene runs.
            Application.QuitRequested = false;
            SetAnimatorVisible.VisibleAnimator = null;
            DeviceInfos.DevicePerformance = DevicePerformance.FPS_60;
            UIActions.Instance = null;
            (TriggerWatcher.InputTriggered, AnimationLockTime.TriggerLock) = (null, null);
            // Each of the three types gets its _uiActions field set to null by name.
            new[] { typeof(WaitInput), typeof(InputPlaySound), typeof(ItemValidationInputNext) }.ToList().ForEach(t => Prefabs.Set(t, "_uiActions", null));
            Prefabs.Set(typeof(UIAnimatorInputManager), "s_frame", -1);
            Prefabs.Set(typeof(SkipPressStart), "_canSkip", options.Command == "online"); // online: the room is joined past the title
            // "1280x720" gives [1280, 720]; a non-number part makes int.Parse throw, and a value
            // with no 'x' leaves one element, so size[1] throws.
            int[] size = options.Resolution?.Split('x').Select(int.Parse).ToArray();
            s_resolution = size == null ? null : (size[0], size[1]);
        }

        public static void AddUi(GameObject ui, HostAssets assets)
        {
            // EnableTouchInput is listed for ConditionalDeleteComponents with Mobile as the
            // platform that keeps components.
            ui.AddComponent<ResizeUI>();
            ui.AddComponent<ScreenReport>();
            var delete = ui.AddComponent<ConditionalDeleteComponents>();
            (delete.PlatformKeepingComps, delete.ComponentsToDelete) = (EnablePlatformType.Mobile, new Behaviour[] { ui.AddComponent<EnableTouchInput>() });

            // The header stretches along the top edge: anchors (0,1) to (1,1), pivot at top
            // centre, 90 high, with its width taken from the anchors.
            RectTransform header = Rect(Build.Child(ui, "Header", typeof(RectTransform)));
            (header.anchorMin, header.anchorMax, header.pivot, header.sizeDelta) = (Vector2.up, Vector2.one, new Vector2(0.5f, 1), new Vector2(0, 90));
            // CaptionBack is fitted to the Caption text, which is its sibling under the header,
            // not its child.
            var scaler = Build.Child(header.gameObject, "CaptionBack", typeof(RectTransform)).AddComponent<ScalerFromText>();
            (scaler.Transform, scaler.Text) = (Rect(scaler.gameObject), Build.Text(header.gameObject, "Caption", "OCTAFIGHT"));
            // Body's top anchor follows the header: SetAnchorYMaxTo gets the header as the upper
            // object and the UI root as the parent.
            var body = Build.Child(ui, "Body", typeof(RectTransform)).AddComponent<SetAnchorYMaxTo>();
            (body.RectTransform, body.ParentTransform, body.UpperObject) = (Rect(body.gameObject), Rect(ui), header);
            Text text = Build.Text(body.gameObject, "Lines");
            // The Lines text scales against the body's rect, which is set on the line just above,
            // so the body has to be built first.
            var lines = text.gameObject.AddComponent<TextLinesScaling>();
            (lines.RectTransform, lines.ParentTransform, lines.Lines) = (Rect(text.gameObject), body.RectTransform, text);
        }

        public static void AddStates(RuntimeAnimatorController c, HostAssets assets, AnimatorStateDef menu)
        {
            // Fight, PartyEnd, Spawn, NextRound and Lobby are looked up, not added, so the
            // controller must already hold them.
            AnimatorStateDef fight = c.GetState("Fight"), partyEnd = c.GetState("PartyEnd");
            menu.AddBehaviour(PauseDisabled(true, Enter));
            // Spawn locks the players and turns UI input off; Fight's first behaviour turns it
            // back on.
            c.GetState("Spawn").AddBehaviour(PlayersLock(true, Enter)).AddBehaviour(B<AnimationSetUIInputState>(b => b.Value = false));
            // Pause is allowed only while Fight runs: PauseDisabled is cleared on entering and set
            // again on leaving. A TriggerWatcher and a 0.3 s lock time are added as well.
            fight.AddBehaviour(B<AnimationSetUIInputState>(b => b.Value = true)).AddBehaviour(PauseDisabled(false, Enter))
                .AddBehaviour(PauseDisabled(true, Exit))
                .AddBehaviour(B<AnimationResetMultiInputTrigger>(r => r.Triggers = s_all))
                .AddBehaviour(B<TriggerWatcher>(w => (w.TriggersToWatch, w.TriggersToReset) = (s_all, B<AnimationResetMultiInputTrigger>(r => r.Triggers = s_all))))
                .AddBehaviour(B<AnimationLockTime>(l => l.LockTime = 0.3f));

            // While paused, the time scale is 0, players are locked, and cursors are hidden; these
            // are undone on exit. The PauseInput trigger is reset, input is locked for 10 frames,
            // and Pause or Back plays the back sound.
            AnimatorStateDef pause = c.AddState("Pause", 1f, true, Say("pause: time stops, players locked", "resume"),
                B<AnimationGlobalTimeScaler>(t => t.TimeScale = 0f), PlayersLock(true, Enter), PlayersLock(false, Exit),
                B<AnimationChangePlayersCursor>(b => (b.Visible, b.Time) = (false, Enter)), B<AnimationChangePlayersCursor>(b => (b.Visible, b.Time) = (true, Exit)),
                B<AnimationResetInputTrigger>(r => r.Trigger = UIInput.PauseInput),
                B<AnimationLockForFrames>(l => l.FrameCount = 10), B<AnimationSetAudioEvent>(a => a.EventId = WwiseID.PLAY_UI_VALIDATE),
                B<InputPlaySound>(s =>
                {
                    s.InputToReceive = UIInput.PauseInput | UIInput.BackInput;
                    // SoundEventNameHash is written by field name, so a renamed field in
                    // InputPlaySound must be renamed here too.
                    Prefabs.Set(s, "SoundEventNameHash", WwiseID.PLAY_UI_BACK);
                }));
            // Leaving Fight for Pause sets PauseDisabled again, which blocks this any-state
            // transition while paused; self-transition is also off.
            c.AddAnyStateTransition(pause, If("PauseInput"), IfNot("PauseDisabled")).WithCanTransitionToSelf(false);
            // Both PauseInput and BackInput resume the fight, each only once Lock is false.
            c.AddTransition(pause, fight, If("PauseInput"), IfNot("Lock"));
            c.AddTransition(pause, fight, If("BackInput"), IfNot("Lock"));

            // PartyEnd pairs a 0.2 s lock with a reset of the RevengeInput trigger, and the
            // transition to Revenge below also requires Lock to be false.
            partyEnd.AddBehaviour(B<AnimationLock>(l => (l.LockTime, l.ResetTrigger) = (0.2f, B<AnimationResetInputTrigger>(r => r.Trigger = UIInput.RevengeInput))));
            // Revenge lasts 0.1, sets the revenge flag and unlocks ColdDish, then leaves for
            // NextRound at exit time 1.
            AnimatorStateDef revenge = c.AddState("Revenge", 0.1f, false, Say("revenge: the same players again"), B<AnimationSetRevenge>(r => r.Value = true),
                B<AnimationUnlockAchievement>(a => a.AchievementName = Achievement.ColdDish));
            c.AddTransition(partyEnd, revenge, If("RevengeInput"), IfNot("Lock"));
            c.AddTransition(revenge, c.GetState("NextRound"), exitTime: 1f);

            // a name asked in the lobby (AskNameManager's AskingName): time stops, the keys typed act on no menu
            AnimatorStateDef lobby = c.AddBool("AskingName").GetState("Lobby"), askName = c.AddState("AskName", 1f, true,
                B<AnimationGlobalTimeScaler>(t => t.TimeScale = 0f), B<AnimationResetMultiInputTrigger>(r => (r.Triggers, r.ResetRule) = (s_all, ResetRule.OnExit)));
            // Movement between Lobby and AskName depends on the AskingName bool alone, with no
            // Lock check.
            c.AddTransition(lobby, askName, If("AskingName"));
            c.AddTransition(askName, lobby, IfNot("AskingName"));
        }

        public static void AddToMainMenu(HostAssets assets)
        {
            new GameObject("PerformanceReader").AddComponent<PerformanceReader_StartScene>();
            // The title panel is made with no parent and the quit prompt as its child; each gets a
            // SetAnimatorVisible through Panel.
            Animator title = Panel(null, "Title"), prompt = Panel(title.gameObject, "QuitPrompt");
            prompt.cullingMode = AnimatorCullingMode.CullCompletely;
            prompt.runtimeAnimatorController = PromptController();
            // TitleController receives the prompt Animator so its Quit state can target the
            // prompt's GameObject and Show parameter.
            title.runtimeAnimatorController = TitleController(prompt);
        }

        public static void AddToArena(HostAssets assets)
        {
            // The decor toggles only its BackgroundFX particle object, for PC below FPS_30; no
            // components are listed.
            var decor = new GameObject("Decor").AddComponent<ConditionalEnableItems>();
            (decor.Platform, decor.IfFPSUnder, decor.ComponentsToEnableOrDisable) = (EnablePlatformType.PC, DevicePerformance.FPS_30, new Behaviour[0]);
            decor.GameObjectsToEnableOrDisable = new[] { Build.Child<ParticleSystem>(decor.gameObject, "BackgroundFX").gameObject };
        }

        /// <summary>Press start, or down (to the settings), passes it (skipped once passed); back opens the quit prompt, which is then the animator that plays.</summary>
        private static RuntimeAnimatorController TitleController(Animator prompt)
        {
            var c = Inputs(new RuntimeAnimatorController("Title"));
            // PressStart waits on any button, back or down; SkipPressStart sits on the same state.
            AnimatorStateDef pressStart = c.AddState("PressStart", 1f, true, B<SendChangeAnimatorVisible>(), B<SkipPressStart>(),
                B<WaitInput>(w => w.InputToReceive = UIInput.AnyButtonInput | UIInput.BackInput | UIInput.OnDownInput));
            AnimatorStateDef subTitles = c.AddState("mainMenu_SubTitles", 1f, true);
            // Quit sets the prompt's Show parameter, passed as a hash, and then, at exit time 1,
            // goes on to the subtitles rather than back to PressStart.
            AnimatorStateDef quit = c.AddState("Quit", 1f, false, B<SendChangeAnimatorVisible>(a =>
                (a.SelfAnimator, a.TargetAnimator, a.AndSetParameterNameHash) = (false, new GuidReference(prompt.gameObject), Animator.StringToHash("Show"))));
            c.AddTransition(pressStart, quit, If("BackInput"));
            c.AddTransition(pressStart, subTitles, If("AnyButtonInput"));
            c.AddTransition(pressStart, subTitles, If("OnDownInput"));
            c.AddTransition(quit, subTitles, exitTime: 1f);
            return c;
        }

        /// <summary>Locked a moment; next exits the game; back, or 5 s without an answer, gives the title back.</summary>
        private static RuntimeAnimatorController PromptController()
        {
            var c = Inputs(new RuntimeAnimatorController("QuitPrompt")).AddBool("Show");
            // The two inputs the prompt answers to; the same mask feeds WaitInput and the trigger
            // reset after the lock.
            const UIInput answers = UIInput.InputNext | UIInput.BackInput;
            AnimatorStateDef hidden = c.AddState("Hidden");
            // Shown waits for the answers and locks for 0.3 s, then resets their triggers. After 5
            // s it fires BackInput itself, which takes the same path to Hidden as a real back
            // press. It also acts on Show and on the parent's visibility when it exits.
            AnimatorStateDef shown = c.AddState("Shown", 1f, true, Say("quit? (next: exit, back: stay)", "quit prompt closed"), B<WaitInput>(w => w.InputToReceive = answers),
                B<AnimationLock>(l => (l.LockTime, l.ResetTrigger) = (0.3f, B<AnimationResetMultiInputTrigger>(r => r.Triggers = answers))),
                B<AnimationTriggerTimeOut>(t => (t.Trigger, t.TimeOut) = ("BackInput", 5f)),
                B<AnimationSetBool>(b => (b.ParameterName, b.Time) = ("Show", AnimationEffectTime.OnStateExit)),
                B<SendChangeAnimatorVisible>(a => (a.SelfAnimator, a.ParentIndex, a.Time) = (false, 1, AnimationActionTimeDelayed.OnStateExit)));
            AnimatorStateDef exit = c.AddState("Exit", 1f, false, Say("exit: the game quits"), B<AnimationExitGame>());
            c.AddTransition(hidden, shown, If("Show"));
            // Next goes to Exit, which quits through AnimationExitGame; back returns to Hidden;
            // both wait for Lock to be false.
            c.AddTransition(shown, exit, If("InputNext"), IfNot("Lock"));
            c.AddTransition(shown, hidden, If("BackInput"), IfNot("Lock"));
            return c;
        }

        private static RuntimeAnimatorController Inputs(RuntimeAnimatorController c)
        {
            // One trigger per UIInput name, so transitions written with If("BackInput") or
            // If("InputNext") find their parameters; Lock is added last and the controller is
            // returned for chaining.
            Enum.GetNames(typeof(UIInput)).ToList().ForEach(i => c.AddTrigger(i));
            return c.AddBool("Lock");
        }

        private static Animator Panel(GameObject parent, string name)
        {
            var animator = Build.Child<Animator>(parent, name);
            // Each panel's SetAnimatorVisible is pointed at that panel's own Animator.
            animator.gameObject.AddComponent<SetAnimatorVisible>().Animator = animator;
            return animator;
        }

        /// <summary>
        /// The cast throws for an object with a plain Transform; every caller here passes an object
        /// made with a RectTransform or the UI root.
        /// </summary>
        private static RectTransform Rect(GameObject go) => (RectTransform)go.transform;

        private static T B<T>(Action<T> setup = null) where T : StateMachineBehaviour => Build.Behaviour(setup);

        /// <summary>
        /// Both small factories set a value and the moment (state entry or exit) it applies.
        /// </summary>
        private static AnimationSetPauseDisabled PauseDisabled(bool value, AnimationActionTime time) => B<AnimationSetPauseDisabled>(b => (b.Value, b.Time) = (value, time));

        private static AnimationSetPlayersInputLock PlayersLock(bool locked, AnimationActionTime time) => B<AnimationSetPlayersInputLock>(b => (b.InputLocked, b.Time) = (locked, time));

        /// <summary>
        /// With exit left null, Say logs nothing when its state is left.
        /// </summary>
        private static Say Say(string enter, string exit = null) => B<Say>(s => (s.Enter, s.Exit) = (enter, exit));

        /// <summary>Prints the UI's size changes; resizes the window to the `--resolution` size one second in.</summary>
        private sealed class ScreenReport : MonoBehaviour
        {
            /// <summary>
            /// Subscribed in Start and removed in OnDestroy, so a destroyed UI leaves no handler on
            /// the static event.
            /// </summary>
            private void Start() => UIManager.ResolutionChanged += OnResolutionChanged;

            private void OnDestroy() => UIManager.ResolutionChanged -= OnResolutionChanged;

            private static void OnResolutionChanged(int width, int height) => HostGame.Log($"screen: {width}x{height}, UI fitted");

            private void Update()
            {
                // Unscaled time keeps a paused time scale from delaying this. For "800x600", the
                // first frame at 1 s or later calls SetResolution(800, 600) with the current
                // full-screen flag. Clearing s_resolution makes it happen once per Boot.
                if (s_resolution is { } size && Time.unscaledTime >= 1f)
                {
                    s_resolution = null;
                    HostGame.Log($"window resized to {size.w}x{size.h}");
                    Screen.SetResolution(size.w, size.h, Screen.fullScreen);
                }
            }
        }
    }

    /// <summary>Prints a line when its state is entered and left (the start's report; no rule).</summary>
    public sealed class Say : StateMachineBehaviour
    {
        public string Enter;
        public string Exit;

        /// <summary>
        /// Enter and Exit lines pass through Log, which drops nulls; unscaled time is logged, so
        /// the clock keeps moving while Pause holds the time scale at 0.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Log(Enter);

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) => Log(Exit);

        private static void Log(string text)
        {
            if (text != null)
            {
                HostGame.Log($"{text} (real time {Time.unscaledTime:0.00} s)");
            }
        }
    }
}
