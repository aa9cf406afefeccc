/*
 * Builds the MainMenu lobby: the UI states that lead from the menu through the lobby to match
 * setup and back after a party, and, outside the online command, the scene objects. Those objects
 * are managers, a floor, a gate, and one cuve per player slot, each with a generated animator
 * controller cached in a static field. The Lobby state carries a shared reader behaviour whose
 * target Gate() points at the newest gate, so AddStates must run before Gate(). LobbyLog runs each
 * frame on the team display, compares the cuves, the gate and the team mode with what it last
 * printed, and logs only the changes.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using static UnityEngine.AnimatorCondition;
using Param = AnimatorConsts;

namespace OctaFight.Host
{
    /// <summary>
    /// The lobby (J9, J8 gate bot): the MainMenu scene's 8 cuves above the floor, four on each side, far enough from the gate
    /// (a jump above the floor's middle) that a released bot lands before it walks there; the team display; the UI's "Lobby"
    /// state reads the gate's AllPlayersInPortal and goes on to the arena.
    /// </summary>
    public static class Lobby
    {
        /// <summary>
        /// The gate box, 0.5 high, spans y -3.0 to -2.5, above the floor's top at -3.6.
        /// </summary>
        public static readonly Vector2 GatePosition = new Vector2(0f, -2.75f);

        /// <summary>
        /// Created by AddStates and changed by every Gate() call; it is null until AddStates runs.
        /// </summary>
        private static AnimationGetBoolParameter s_gateReader;
        /// <summary>
        /// Each controller is built once on first use and then shared by every later scene and
        /// Boot.
        /// </summary>
        private static RuntimeAnimatorController s_cuveController;
        private static RuntimeAnimatorController s_gateController;
        private static RuntimeAnimatorController s_displayController;

        /// <summary>
        /// Slots 0 to 3 sit at x -6, -5.1, -4.2 and -3.3, and slots 4 to 7 at 3.3, 4.2, 5.1 and
        /// 6.0, leaving a gap around the gate at x 0.
        /// </summary>
        public static float CuveX(int index) => (index < 4 ? -6f : 3.3f) + 0.9f * (index % 4);

        /// <summary>Menu -(any button)-> Lobby (copies the gate's AllPlayersInPortal) -(AllPlayersInPortal)-> the match setup;
        /// PartyOver -(next or back)-> BackToMenu -> Lobby.</summary>
        public static void AddStates(RuntimeAnimatorController controller, HostAssets assets, AnimatorStateDef menu)
        {
            // The UI controller gets its own copy of the bool so the Lobby state's transition can
            // test it.
            controller.AddBool(nameof(Param.AllPlayersInPortal));
            // Copies the gate animator's AllPlayersInPortal into the UI animator on each state
            // update; the empty GuidReference is filled in by Gate().
            s_gateReader = Build.Behaviour<AnimationGetBoolParameter>(b =>
            {
                b.Time = AnimationEffectTime.OnStateUpdate;
                b.SelfAnimator = false;
                b.ParameterName = nameof(Param.AllPlayersInPortal);
                b.TargetAnimator = new GuidReference();
            });
            AnimatorStateDef lobby = controller.AddState("Lobby", 1f, true, s_gateReader);
            controller.AddTransition(menu, lobby, If(nameof(UIInput.AnyButtonInput)));
            controller.AddTransition(lobby, controller.AddState(SetupMenu.Entry), If(nameof(Param.AllPlayersInPortal)));

            // after a party, next or back loads the MainMenu again, on its lobby (the title skips its press start)
            AnimatorStateDef over = controller.GetState("PartyOver").AddBehaviour(Build.Behaviour<AnimationResetMultiInputTrigger>(r => r.Triggers = UIInput.InputNext | UIInput.BackInput));
            AnimatorStateDef back = controller.AddState("BackToMenu", 0.1f, false, Build.Behaviour<AnimationLoadScene>(l =>
                (l.SceneNameToLoad, l.OnlineSceneNameToLoad) = (new SceneReference(Scenes.MainMenu), new SceneReference())));
            controller.AddTransition(over, back, If(nameof(UIInput.InputNext)));
            controller.AddTransition(over, back, If(nameof(UIInput.BackInput)));
            // After the MainMenu scene loads, BackToMenu leads straight to Lobby at exit time 1.
            controller.AddTransition(back, lobby, exitTime: 1f);
        }

        public static void AddToMainMenu(HostAssets assets)
        {
            // The online command builds none of these offline objects.
            if (HostGame.Options?.Command == "online")
            {
                return;
            }
            new GameObject("GameplayConfigManager").AddComponent<GameplayConfigManager>().GameplayGlobalsConfig = assets.GameplayGlobalsConfig;
            var spawn = new GameObject("SpawnManager").AddComponent<SpawnManager>();
            spawn.SpawnTarget = new GameObject("Players").transform;
            spawn.PhotonView = spawn.gameObject.AddComponent<PhotonView>();
            var bombs = new GameObject("BombDispenser").AddComponent<BombDispenser>();
            bombs.FullRandomConfig = assets.FullRandomConfig;
            bombs.DefaultBombConfig = assets.DefaultBombConfig;
            // The floor spans x -6.45 to 6.45 with its top at y -3.6, so every cuve x lies over
            // it.
            var floor = new GameObject("Ground") { layer = Layers.Ground, tag = "Ground" };
            floor.transform.position = new Vector3(0f, -3.85f, 0f);
            floor.AddComponent<BoxCollider2D>().size = new Vector2(12.9f, 0.5f);
            new GameObject("MainMenu").AddComponent<MainMenu>();

            var manager = new GameObject("MainMenuManager").AddComponent<MainMenuManager>();
            manager.AutoAddPlayers = true;
            manager.Gate = Gate();
            // One cuve per player slot, with the gate built first.
            manager.Cuves = Enumerable.Range(0, PlayerManager.MaxPlayerCount).Select(i => Cuve(assets, i)).ToArray();

            var display = new GameObject("OctaDisplay").AddComponent<OctaDisplayManager>();
            // The display shares the manager's cuve array, not a copy of its contents.
            display.Cuves = manager.Cuves;
            display.Animator = Animator(display.gameObject, s_displayController ??= DisplayController());
            // LobbyLog sits on the display object because it reads teamMode from that object's
            // Animator.
            display.gameObject.AddComponent<LobbyLog>().Manager = manager;
        }

        private static Animator Animator(GameObject go, RuntimeAnimatorController controller)
        {
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        /// <summary>The gate, whose AllPlayersInPortal the UI's Lobby state reads.</summary>
        internal static VacuumPortal Gate()
        {
            var go = new GameObject("Gate");
            // Repoints the shared UI reader at this gate object.
            s_gateReader.TargetAnimator.gameObject = go;
            go.transform.position = GatePosition;
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.8f, 0.5f);
            box.isTrigger = true;
            var gate = go.AddComponent<VacuumPortal>();
            gate.Animator = Animator(go, s_gateController ??= GateController());
            // The portal component starts disabled.
            gate.enabled = false;
            return gate;
        }

        /// <summary>A cuve: glass, particles, name, and the (inactive) player inside at PlayerPosition (online: the room instantiates it).</summary>
        internal static PlayerCuve Cuve(HostAssets assets, int index)
        {
            var go = new GameObject($"Cuve{index + 1}");
            // Cuves hang at y 1.5, with the name 0.6 above and the player 0.3 below the cuve's
            // centre.
            go.transform.position = new Vector3(CuveX(index), 1.5f, 0f);
            var cuve = go.AddComponent<PlayerCuve>();
            cuve.Animator = Animator(go, s_cuveController ??= CuveController());
            cuve.SelectionSwitcher = go.AddComponent<SelectionSwitcher>();
            cuve.SelectionSwitcher.Animator = cuve.Animator;
            // Private fields are set by name through Prefabs.Set.
            Prefabs.Set(cuve, "_index", index);
            Prefabs.Set(cuve, "_cuveGlass", Prefabs.Sprite(go, "Glass", 0.8f, 1));
            cuve.TargetFX = Prefabs.Particles(go, "FX", true);
            var name = Prefabs.Child(go, "Name", 0f, 0.6f).AddComponent<TextMesh>();
            Prefabs.Set(cuve, "_playerName", name);
            cuve.PlayerPosition = Prefabs.Child(go, "PlayerPosition", 0f, -0.3f).transform;
            // Offline, the player is instantiated inactive at PlayerPosition, and
            // EnablePlayerGameObject fires at the end of Explosion.
            if (HostGame.Options?.Command != "online")
            {
                GameObject player = Object.Instantiate(assets.PlayerPrefab, cuve.PlayerPosition.position, Quaternion.identity);
                player.SetActive(false);
                cuve.Player = player.GetComponent<PlayerController>();
            }

            // The name selector shares the cuve's animator and switcher, so its switches run
            // through the same controller.
            var names = Build.Child<PlayerNameSelector>(go, "NameSelector");
            names.Cuve = cuve;
            names.NameConfig = assets.NameConfig;
            names.Animator = cuve.Animator;
            names.SelectionSwitcher = cuve.SelectionSwitcher;
            cuve.PlayerNameSelector = names;
            return cuve;
        }

        /// <summary>Off -(Enabled)-> On; colour and name switches call the SelectionSwitcher; CuveExplosion (or a bot)
        /// breaks the glass: Exploded, the player is let out (EnablePlayerGameObject).</summary>
        private static RuntimeAnimatorController CuveController()
        {
            var c = new RuntimeAnimatorController("Cuve");
            c.AddBool(nameof(Param.Enabled)).AddBool(nameof(Param.IsBot)).AddBool(nameof(Param.Exploded))
                .AddTrigger(nameof(Param.CuveExplosion)).AddTrigger(nameof(Param.SwitchHorizontal)).AddTrigger(nameof(Param.SwitchVertical));
            AnimatorStateDef off = c.AddState("Off");
            AnimatorStateDef on = c.AddState("On", 1f, true);
            // Each switch state calls its SelectionSwitcher method at time 0, then returns to On
            // at exit time 1.
            AnimatorStateDef colour = c.AddState("SwitchColor", 0.1f).AddEvent(0f, nameof(SelectionSwitcher.DoHorizontalSwitch));
            AnimatorStateDef name = c.AddState("SwitchName", 0.1f).AddEvent(0f, nameof(SelectionSwitcher.DoVerticalSwitch));
            // Explosion sets Exploded to true, and at normalized time 1 it calls
            // EnablePlayerGameObject to let the player out.
            AnimatorStateDef explosion = c.AddState("Explosion", 0.5f, false, Build.Behaviour<AnimationSetBool>(b =>
            {
                b.ParameterName = nameof(Param.Exploded);
                b.Value = true;
            })).AddEvent(1f, nameof(PlayerCuve.EnablePlayerGameObject));
            AnimatorStateDef exploded = c.AddState("Exploded", 1f, true);
            c.AddTransition(off, on, If(nameof(Param.Enabled)));
            c.AddTransition(on, off, IfNot(nameof(Param.Enabled)));
            c.AddTransition(on, colour, If(nameof(Param.SwitchHorizontal)));
            c.AddTransition(on, name, If(nameof(Param.SwitchVertical)));
            c.AddTransition(on, explosion, If(nameof(Param.CuveExplosion)));
            // IsBot is a bool, not a trigger, so a bot's cuve explodes as soon as it turns On.
            // Exploded has no way out, so the explosion does not repeat.
            c.AddTransition(on, explosion, If(nameof(Param.IsBot)));
            c.AddTransition(colour, on, 1f);
            c.AddTransition(name, on, 1f);
            c.AddTransition(explosion, exploded, 1f);
            return c;
        }

        private static RuntimeAnimatorController GateController()
        {
            // Closed opens on PortalOpen and fills on AllPlayersInPortal; neither transition goes
            // back.
            var c = new RuntimeAnimatorController("Gate");
            c.AddBool(nameof(Param.PortalOpen)).AddBool(nameof(Param.AllPlayersInPortal));
            AnimatorStateDef closed = c.AddState("Closed");
            AnimatorStateDef open = c.AddState("Open", 1f, true);
            AnimatorStateDef full = c.AddState("Full", 1f, true);
            c.AddTransition(closed, open, If(nameof(Param.PortalOpen)));
            c.AddTransition(open, full, If(nameof(Param.AllPlayersInPortal)));
            return c;
        }

        private static RuntimeAnimatorController DisplayController()
        {
            var c = new RuntimeAnimatorController("OctaDisplay");
            c.AddBool("teamMode").AddBool("selectHero", true);
            AnimatorStateDef heroes = c.AddState("SelectHero", 1f, true);
            AnimatorStateDef teams = c.AddState("TeamMode", 1f, true);
            // The display switches both ways with teamMode, which LobbyLog reads.
            c.AddTransition(heroes, teams, If("teamMode"));
            c.AddTransition(teams, heroes, IfNot("teamMode"));
            return c;
        }

        /// <summary>Prints what the lobby shows: the cuves, the gate, the team display.</summary>
        private sealed class LobbyLog : MonoBehaviour
        {
            /// <summary>
            /// Set by AddToMainMenu before Start runs.
            /// </summary>
            public MainMenuManager Manager;
            /// <summary>
            /// The last text printed per slot. A null entry counts as "off", so cuves that start
            /// off are not logged.
            /// </summary>
            private string[] _shown = new string[PlayerManager.MaxPlayerCount];
            /// <summary>
            /// Starts as "closed", so the first log appears only on an actual change.
            /// </summary>
            private string _gate = "closed";
            private bool _teams;

            /// <summary>
            /// Subscribed in Start and removed in OnDestroy, so the gate handler lasts exactly as
            /// long as this log.
            /// </summary>
            private void Start() => Manager.Gate.PlayerEnteredInVacuum += OnEntered;

            private void OnDestroy() => Manager.Gate.PlayerEnteredInVacuum -= OnEntered;

            private static void OnEntered(PlayerController player) => HostGame.Log($"{PartyReport.Name(player.PlayerDescriptor)} enters the gate");

            private void LateUpdate()
            {
                foreach (PlayerCuve cuve in Manager.Cuves)
                {
                    // Local controllers show their device name, which is empty when there is no
                    // device; every other control type shows its enum name.
                    string device = cuve.ControlType == ControlType.LocalController ? cuve.Device?.Name : cuve.ControlType.ToString();
                    // Gives "device, colour 'name'" with ", released" once the cuve has exploded,
                    // or "off" when the cuve is disabled.
                    string shown = cuve.Enabled ? $"{device}, {Configs.ColorNames[cuve.CurrentColorIndex]} '{cuve.PlayerName.text}'{(cuve.Exploded ? ", released" : "")}" : "off";
                    if (shown != (_shown[cuve.Index] ?? "off"))
                    {
                        HostGame.Log($"cuve {cuve.Index + 1}: {shown}");
                    }
                    _shown[cuve.Index] = shown;
                }
                // Full is checked before open, so a full gate is never reported as merely open.
                string gate = Manager.Gate.Animator.GetBool(Param.AllPlayersInPortal) ? "full" : Manager.Gate.IsOpened ? "open" : "closed";
                if (gate != _gate)
                {
                    // The assignment inside the string updates _gate and prints the new state.
                    HostGame.Log($"the gate is {_gate = gate}");
                }
                bool teams = GetComponent<Animator>().GetBool("teamMode");
                if (teams != _teams)
                {
                    HostGame.Log((_teams = teams) ? "team mode: colours are shared" : "no team mode");
                }
            }
        }
    }
}
