/*
 * Builds the match setup and arena loading. AddUi creates the UI objects: a validator with three
 * lock lines, a custom-bomb layer with its own Off/Custom animator, one hidden bomb selector per
 * player, and a hidden rule set with named placeholder sprites. AddStates adds the page states
 * (mode, bomb, custom bombs, rounds, map) and their loading states to the UI controller, and Boot
 * clears party statics before a run. The static s_refs are shared: page behaviours hold them, and
 * SetupLog.Awake points them at the lock lines and layer. s_pages lets SetupLog tell setup pages
 * apart from other states when it logs and refuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.AnimatorCondition;

namespace OctaFight.Host
{
    /// <summary>Match setup, arena loading (J10, J17); the custom-bomb layer is an animator of the UI, kept through the party.</summary>
    public static class SetupMenu
    {
        /// <summary>
        /// The name of a state already in the controller, which AddStates looks up with GetState.
        /// </summary>
        public const string Entry = "Setup";
        private const string Line = "SelectedLineIndex", Ready = "CustomBombsReady";
        /// <summary>
        /// Slots follow SetupLog.Awake's order: 0 the Mode lock line, 1 the Bomb lock line, 2 the
        /// Map lock line, 3 the custom-bomb layer.
        /// </summary>
        private static readonly GuidReference[] s_refs = Enumerable.Range(0, 4).Select(_ => new GuidReference()).ToArray();
        private static readonly HashSet<string> s_pages = new HashSet<string>();
        /// <summary>
        /// Every UIInput flag OR-ed together, used as a mask of all inputs.
        /// </summary>
        private static readonly UIInput s_all = Enum.GetValues(typeof(UIInput)).Cast<UIInput>().Aggregate((a, b) => a | b);
        /// <summary>
        /// Indexed by MapSceneBuildIndex - 1: build index 1 gives Arena1 and 2 gives Arena2.
        /// </summary>
        private static readonly SceneReference[] s_arenas = { new SceneReference(Scenes.Arena1), new SceneReference(Scenes.Arena2) };

        public static void Boot(HostOptions options)
        {
            // Clears every non-readonly private static field of PartyConfig; readonly ones are
            // skipped because IsInitOnly excludes them.
            typeof(PartyConfig).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => !f.IsInitOnly).ToList().ForEach(f => f.SetValue(null, null));
            BombDispenser.CustomBombs = null;
            DefaultBombConfig bombs = HostGame.Assets.DefaultBombConfig;
            (bombs.RuntimeDefaultBomb, bombs.RuntimeRandom, bombs.RuntimeFullRandom) = (null, null, null);
        }

        public static void AddUi(GameObject ui, HostAssets assets)
        {
            var log = ui.AddComponent<SetupLog>();
            var valid = Build.Child<ItemValidator>(ui, "Validator");
            (valid.PlayImg, valid.PlayTxt) = (I(valid, "Play"), T(valid, "PlayText"));
            // The order Mode, Bomb, Map fixes which s_refs slot each lock line receives.
            log.Locks = new[] { "Mode", "Bomb", "Map" }.Select(n =>
            {
                var l = Build.Child<ItemLockLine>(valid.gameObject, n);
                (l.Animator, l.Text, l.Image, l.LockImage, l.Lock) = (Anim(l, "Line", "InvalidTrigger"), T(l, "Text"), I(l, "Image"), I(l, "LockImage"), Build.Child(l.gameObject, "Lock"));
                return l;
            }).ToArray();
            log.Layer = Anim(Build.Child<RectTransform>(ui, "CustomBombs"), "CustomBombs");
            RuntimeAnimatorController c = log.Layer.runtimeAnimatorController.AddBool("Custom");
            // The Custom state's behaviour gets the hash of the parameter name held in its own
            // CustomBombs field.
            var (off, on) = (c.AddState("Off"), c.AddState("Custom", 1f, true, B<AnimationSetCustomBombs>(b => b.CustomBombsHash = Animator.StringToHash(b.CustomBombs))));
            c.AddTransition(off, on, If("Custom"));
            c.AddTransition(on, off, IfNot("Custom"));
            // Selectors start inactive; SetupLog activates them only on the CustomBombs page.
            log.Selectors = Enumerable.Range(0, PlayerManager.MaxPlayerCount).Select(i =>
            {
                var s = Build.Child<CustomBombSelector>(log.Layer.gameObject, $"P{i + 1}");
                (s.PlayerIndex, s.ShopConfig, s.Animator, s.BombImage, s.BombText, s.PlayerText) = (i, assets.ShopConfig, Anim(s, "Selector"), I(s, "Bomb"), T(s, "Name"), T(s, "Player"));
                s.Animator.runtimeAnimatorController.AddBool(nameof(AnimatorConsts.Enabled)).AddBool("Ready");
                s.gameObject.SetActive(false);
                return s;
            }).ToArray();

            var r = log.Rules = Build.Child<GameRuleSet>(ui, "RuleSet");
            // SetupLog turns the rule set off and on again each time Spawn is reached.
            r.gameObject.SetActive(false);
            (r.MatchMode, r.BombType, r.PointsNumber, r.Arena) = (I(r, "Mode"), I(r, "Bomb"), I(r, "Points"), I(r, "Arena"));
            r.UIImageConfig = Build.Asset<UIImageConfig>(u =>
            {
                Fill(u.ArenaConditionImages = new(), Enum.GetValues(typeof(GameCondition)).Cast<GameCondition>(), g => g.ToString());
                // The path minus the "Scenes/" prefix (7 characters), cut to 6:
                // "Scenes/Arena1.unity" gives "Arena1".
                Fill(u.ArenaNameImages = new(), s_arenas, s => s.ScenePath.Substring(7, 6));
                Fill(u.BombImages = new(), assets.Bombs.Values, b => b.name);
                Fill(u.PointsNumberImages = new(), Enumerable.Range(1, 20), n => $"{n} points");
                (u.RandomArena, u.FullRandomArena, u.RandomBomb, u.FullRandomBomb) = (Sprite("random arena"), Sprite("another arena each round"), Sprite("Random"), Sprite("FullRandom"));
            });
        }

        /// <summary>Setup (the gate's) -> mode -> bomb (Custom -> CustomBombs, left once every human player is ready) -> rounds -> arena -> its loading -> Spawn.</summary>
        public static void AddStates(RuntimeAnimatorController c, HostAssets assets, AnimatorStateDef menu)
        {
            c.AddInt(Line).AddTrigger(Ready);
            ShopConfig shop = assets.ShopConfig;
            GameplayGlobalsConfig config = assets.GameplayGlobalsConfig;
            int hash = Animator.StringToHash(Line);
            var modes = shop.GameModeShopItems.Select(m => Page(c, m.AnimStateName, 0, Mode(m))).ToArray();
            // A bomb page switches the custom layer off. It adds AnimationSetDefaultBomb only when
            // the shop item has a prefab; the null is dropped in Page.
            var bombs = shop.BombShopItems.Select(b => Page(c, b.BombStateName, 1, B<AnimationBombSelection>(s => (s.ItemId, s.Lock, s.SelectedLineIndexHash) = (b.ItemID, s_refs[1], hash)),
                B<AnimationSetDefaultBombRandom>(r => (r.Config, r.Random, r.FullRandom) = (config, b.ItemID == "Bomb_Random", b.ItemID == "Bomb_FullRandom")),
                Layer(false), b.BombPrefab == null ? null : B<AnimationSetDefaultBomb>(d => (d.Config, d.Value) = (config, b.BombPrefab)))).ToArray();
            AnimatorStateDef custom = Page(c, "CustomBombs", 4, Layer(true));
            // Pages Rounds1 to Rounds5; rounds[2] (three rounds) is where the bomb pages lead.
            var rounds = Enumerable.Range(1, 5).Select(n => Page(c, $"Rounds{n}", 2, B<AnimationSetRoundCount>(r => r.RoundCount = n))).ToArray();
            // A negative MapSceneBuildIndex selects full random with an empty SceneReference; any
            // other index picks an arena from s_arenas.
            var maps = shop.MapShopItems.Select(m => Page(c, m.LevelModeStateName, 3, B<AnimationMapSelection>(s => (s.ItemId, s.Lock, s.SelectedLineIndexHash) = (m.ItemID, s_refs[2], hash)),
                B<AnimationSetScene>(s => (s.SceneNameToLoad, s.FullRandom) = m.MapSceneBuildIndex < 0 ? (new SceneReference(), true) : (s_arenas[m.MapSceneBuildIndex - 1], false)))).ToArray();

            // Exit time 0 leaves the entry state at once for the first mode page.
            c.AddTransition(c.GetState(Entry), modes[0], exitTime: 0f);
            modes.ToList().ForEach(m => c.AddTransition(m, bombs[0], If("InputNext")));
            // Only the bomb page named "Custom" leads to the custom-bomb page; the others go
            // straight to three rounds.
            bombs.ToList().ForEach(b => c.AddTransition(b, b.Name == "Custom" ? custom : rounds[2], If("InputNext")));
            // Ready is fired by SetupLog once every human selector has chosen.
            c.AddTransition(custom, rounds[2], If(Ready));
            for (int i = 0; i < 5; i++)
            {
                // The index is clamped, so Left on Rounds1 and Right on Rounds5 lead back to the
                // same page.
                c.AddTransition(rounds[i], rounds[Math.Max(i - 1, 0)], If("OnLeftInput"));
                c.AddTransition(rounds[i], rounds[Math.Min(i + 1, 4)], If("OnRightInput"));
                c.AddTransition(rounds[i], maps[0], If("InputNext"));
            }
            // maps was built from MapShopItems in the same order, so each page is paired with its
            // own build index.
            foreach ((AnimatorStateDef map, int index) in maps.Zip(shop.MapShopItems.Select(m => m.MapSceneBuildIndex)))
            {
                // The load state blocks every input while it loads. Index 2, for example, loads
                // s_arenas[1], Arena2; a negative index loads a random arena.
                AnimatorStateDef load = c.AddState("Load" + map.Name, 0.1f, false, B<AnimationSetUIInputState>(b => (b.EnableOrDisableAll, b.InputToReceive) = (false, s_all)), index < 0
                    ? B<AnimationLoadRandomScene>(l => (l.RandomScenes, l.FullRandom) = (s_arenas, true))
                    : B<AnimationLoadScene>(l => (l.SceneNameToLoad, l.OnlineSceneNameToLoad) = (s_arenas[index - 1], new SceneReference())));
                c.AddTransition(map, load, If("InputNext"));
                // Spawn must already exist in the controller.
                c.AddTransition(load, c.GetState("Spawn"), exitTime: 1f);
            }
        }

        private static T B<T>(Action<T> setup) where T : StateMachineBehaviour => Build.Behaviour(setup);

        private static Image I(Component parent, string name) => Build.Image(parent.gameObject, name);

        private static Text T(Component parent, string name) => Build.Text(parent.gameObject, name);

        private static Animator Anim(Component on, string name, string parameter = null)
        {
            var animator = on.gameObject.AddComponent<Animator>();
            // With no parameter given, a trigger named "-" is added instead.
            animator.runtimeAnimatorController = new RuntimeAnimatorController(name).AddTrigger(parameter ?? "-");
            return animator;
        }

        /// <summary>
        /// Records the page name in s_pages and appends behaviours every page shares: setting Line,
        /// the validated InputNext, input limited to everything but InputNext, and a reset of the
        /// Next, Left and Right triggers.
        /// </summary>
        private static AnimatorStateDef Page(RuntimeAnimatorController c, string name, int line, params StateMachineBehaviour[] behaviours)
        {
            s_pages.Add(name);
            return c.AddState(name, 1f, true, behaviours.Where(b => b != null).Concat(new StateMachineBehaviour[]
            {
                B<AnimationSetInt>(s => (s.ParameterName, s.Value) = (Line, line)), B<ItemValidationInputNext>(null),
                B<AnimationSetUIInputState>(b => (b.EnableOrDisableAll, b.InputToReceive) = (false, s_all & ~UIInput.InputNext)),
                B<AnimationResetMultiInputTrigger>(r => r.Triggers = UIInput.InputNext | UIInput.OnLeftInput | UIInput.OnRightInput)
            }).ToArray());
        }

        /// <summary>
        /// Sets Custom on the animator behind s_refs[3], the custom-bomb layer, not on the UI's own
        /// animator.
        /// </summary>
        private static AnimationSetBool Layer(bool on) => B<AnimationSetBool>(s => (s.ParameterName, s.Value, s.SelfAnimator, s.TargetAnimator) = ("Custom", on, false, s_refs[3]));

        private static AnimationSetGameMode Mode(GameModeShopItem item)
        {
            // Unknown item IDs fall back to the classic mode; the random mode chooses among
            // classic, night and zero-gravity, each forced.
            AnimationSetGameMode mode = item.ItemID switch
            {
                "Mode_Night" => B<AnimationSetNightGameMode>(null),
                "Mode_ZeroGravity" => B<AnimationSetZeroGravity>(null),
                "Mode_CustomGravity" => B<AnimationSetCustomGravity>(g => g.Value = new Vector3(0f, -3f, 0f)),
                "Mode_Random" => B<AnimationSetRandomGameMode>(r => (r.FullRandom, r.GameModes) = (true, new AnimationSetGameMode[]
                    { B<AnimationSetClassicGameMode>(m => m.Force = true), B<AnimationSetNightGameMode>(m => m.Force = true), B<AnimationSetZeroGravity>(m => m.Force = true) })),
                _ => B<AnimationSetClassicGameMode>(null)
            };
            (mode.ItemId, mode.Lock) = (item.ItemID, s_refs[0]);
            return mode;
        }

        /// <summary>
        /// A repeated key overwrites the earlier sprite.
        /// </summary>
        private static void Fill<TK>(IDictionary<TK, Sprite> images, IEnumerable<TK> keys, Func<TK, string> name) => keys.ToList().ForEach(k => images[k] = Sprite(name(k)));

        private static Sprite Sprite(string name)
        {
            // A blank 4x4 sprite; only its name carries meaning, and the rule-set log reads it
            // back.
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero, 100f);
            sprite.name = name;
            return sprite;
        }

        /// <summary>Points the controller's references here; shows the selectors and rule set (the panels' animations); prints the choices.</summary>
        private sealed class SetupLog : MonoBehaviour
        {
            public ItemLockLine[] Locks;
            public Animator Layer;
            public CustomBombSelector[] Selectors;
            public GameRuleSet Rules;
            private string _state, _rules;

            private void Awake()
            {
                // ToList forces the Select, whose lambda assigns each object to the s_refs slot of
                // the same index.
                Locks.Select(l => l.gameObject).Append(Layer.gameObject).Select((go, i) => s_refs[i].gameObject = go).ToList();
                Selectors.ToList().ForEach(s => s.BombSelected += b => HostGame.Log($"custom bomb: {PartyReport.Name(PlayerManager.Players[b.PlayerIndex])} ready with {b.BombText.text}"));
            }

            private void LateUpdate()
            {
                string state = GetComponent<Animator>().currentStateName;
                // True only on the CustomBombs page and only while BombDispenser.CustomBombs is
                // set.
                bool custom = state == "CustomBombs" && BombDispenser.CustomBombs != null;
                // Acts only on selectors whose active state disagrees with custom. A selector is
                // shown only if its player exists; when custom is false, Reinit is called instead.
                Selectors.Where(s => custom != s.gameObject.activeSelf && (!custom || PlayerManager.Players[s.PlayerIndex] != null)).ToList().ForEach(s =>
                {
                    if (custom) s.gameObject.SetActive(true); else s.Reinit();
                });
                // All is true on an empty set, so with only bots active Ready fires on the first
                // frame of the page.
                if (custom && Selectors.Where(s => s.gameObject.activeSelf && PlayerManager.Players[s.PlayerIndex].ControlType != ControlType.LocalBot).All(s => s.Selected))
                {
                    GetComponent<Animator>().SetTrigger(Ready);
                }
                // Logged every frame in which InputNext is set on a setup page while some lock
                // line is invalid.
                if (UIActions.Instance.InputNext && s_pages.Contains(state) && !ItemValidator.Instance.AllValid)
                {
                    HostGame.Log($"refused: {state} is locked");
                }
                // Everything below runs once per state change.
                if (state == _state)
                {
                    return;
                }
                // The assignment records the new state whether or not it is a page.
                if (s_pages.Contains(_state = state))
                {
                    HostGame.Log($"setup: {state}{(Locks.Any(l => l.IsLocked) ? " (locked)" : "")}");
                }
                if (state == "Spawn")
                {
                    Rules.gameObject.SetActive(false);
                    Rules.gameObject.SetActive(true);
                    // Built from the placeholder sprite names the rule set shows, then logged only
                    // when it differs from the last line printed.
                    string rules = string.Join(", ", new[] { Rules.MatchMode, Rules.BombType, Rules.PointsNumber, Rules.Arena }.Select(i => i.sprite.name))
                        + $"; {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}, {(CameraManager.NightMode ? "night" : "day")}, {ScriptableObjectReferences.Instance.RoundConfig.RoundCount} rounds to win";
                    if (rules != _rules)
                    {
                        HostGame.Log("rule set: " + (_rules = rules));
                    }
                }
            }
        }
    }
}
