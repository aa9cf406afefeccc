/*
 * Sets up the human players, the elements test arena and a log of what happens in play. AddHumans
 * fills the PlayerManager slots from the options, binding each entry to the keyboard or to a pad
 * named in the script. AddToArena always adds a Watch, and only in the elements scene builds the
 * arena: a screen wrap zone, a bomb pickup, two linked portals, a crusher and its button, a ring
 * and a layer setter. Each is a trigger made by Zone with a Probe whose Enter and Exit lambdas
 * return a line to log, or null for silence. Watch logs each frame only the descriptions that are
 * new or changed since the frame before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OctaFight.Host
{
    /// <summary>Human players as the lobby makes them (J4); what players and bombs do, printed (J4, J6); the "elements" arena (J7).</summary>
    public static class Elements
    {
        /// <summary>
        /// Compared with the active scene's path, so AddToArena builds the arena only in this
        /// scene.
        /// </summary>
        public const string Scene = "Scenes/Elements.unity";

        /// <summary>Its index in the UI's LoadArena list (the "Arena" parameter).</summary>
        public const int ArenaIndex = 2;

        /// <summary>Ground, a pillar (a wall), the left, right and top platforms.</summary>
        public static readonly Rect[] Blocks =
        {
            new Rect(-6.45f, -4.1f, 12.9f, 0.5f), new Rect(-0.15f, -3.6f, 0.3f, 1.2f), new Rect(-4.5f, -2.2f, 3f, 0.3f),
            new Rect(1.5f, -1.4f, 3f, 0.3f), new Rect(-1.5f, 0.9f, 3f, 0.3f)
        };

        /// <summary>
        /// Built on the first arena setup and then reused.
        /// </summary>
        private static RuntimeAnimatorController s_crusher;

        /// <summary>The humans first (p1, p2...), as PlayerCuve.Explode makes them: a pad player holds its device (the script's
        /// pads due now are attached first), a keyboard player none.</summary>
        public static void AddHumans(HostOptions options)
        {
            HostGame.Script?.Apply(Time.unscaledTime);
            for (int i = 0; i < options.Humans.Length; i++)
            {
                // Any entry other than "keyboard" names a pad. If the script is missing or has no
                // such pad, pad stays null.
                bool keyboard = options.Humans[i] == "keyboard";
                InputDevice pad = null;
                if (!keyboard)
                {
                    HostGame.Script?.Pads.TryGetValue(options.Humans[i], out pad);
                }
                // Slot i, cuve i and the device are bound together. The action sets are built from
                // the same pad and keyboard flag.
                var player = PlayerManager.Players[i] = new PlayerDescriptor(keyboard ? ControlType.LocalKeyboard : ControlType.LocalController, i)
                {
                    Enabled = true, CuveIndex = i, InputDevice = pad, UseKeyboard = keyboard, PlayerActions = new PlayerActions(pad, keyboard), UiAction = new UIAction(pad, keyboard)
                };
                // In team deathmatch, players 0 and 2 copy customization 0 and players 1 and 3
                // copy customization 1. In other modes each player takes its own index.
                PlayerManager.PlayerCustomizations[i] = new PlayerCustomization(PlayerManager.Customizations[options.Mode == GameModeEnum.TeamDeathMatch ? i % 2 : i]);
                HostGame.Log($"{PartyReport.Name(player)} plays with {(keyboard ? $"the keyboard ({KeyboardInfo.GetKeyboardLanguage()} layout)" : options.Humans[i])}");
            }
        }

        public static void AddToArena(HostAssets assets)
        {
            // Created before the scene check, so player and bomb logging runs in every scene,
            // while the elements are added only here.
            Watch watch = new GameObject("Watch").AddComponent<Watch>();
            if (SceneManager.GetActiveScene().path != Scene)
            {
                return;
            }
            // A 1×1 box at the origin, with the probe added before the ScreenLoop component. The
            // camera is orthographic with half-height 3.6, so it shows 7.2 units vertically.
            var loop = Zone<ScreenLoop>("ScreenLoop", 0f, 0f, 1f, 1f, Layers.PhysicsTrigger, out Probe probe, true);
            loop.Camera = new GameObject("Main Camera").AddComponent<Camera>();
            (loop.Camera.orthographic, loop.Camera.orthographicSize) = (true, 3.6f);
            Prefabs.Set(loop, "_collider", loop.GetComponent<BoxCollider2D>());
            // Prints only when the body's position is outside the box at exit time; otherwise it
            // returns null.
            probe.Exit = c => loop.GetComponent<Collider2D>().bounds.Contains(c.attachedRigidbody.position) ? null : $"{Who(c)} leaves the screen at {At(c.attachedRigidbody.position)} and wraps around";

            // A height of 0 makes Zone build a circle of diameter 0.4, placed near the left end of
            // the ground.
            var gpe = Zone<GPE_Bomb>("GPE_Bomb", -5.5f, -3.35f, 0.4f, 0f, Layers.PlayerTrigger, out probe);
            gpe.BombToGive = assets.Bombs["Fragmentation"];
            Prefabs.Set(gpe, "_circleCollider2D", gpe.GetComponent<CircleCollider2D>());
            Prefabs.Set(gpe, "_visual", Prefabs.Sprite(gpe.gameObject, "Visual", 0.4f, 5));
            // Reports only once BombToGive is already null, so nothing is printed while the pickup
            // is still there.
            probe.Enter = c => gpe.BombToGive == null ? $"{Who(c)} picks up a {assets.Bombs["Fragmentation"].name}" : null;
            // While the pickup is absent the line is null, which is never printed, so each time it
            // returns, "is there" is logged again.
            watch.Elements.Add(() => gpe.BombToGive != null ? "the bomb pickup is there" : null);

            PortalTeleporter a = Zone<PortalTeleporter>("PortalA", 5.5f, -3.3f, 0.4f, 0.4f, Layers.PhysicsTrigger, out Probe probeA);
            PortalTeleporter b = Zone<PortalTeleporter>("PortalB", 1.1f, 1.9f, 0.4f, 0.4f, Layers.PhysicsTrigger, out Probe probeB);
            (a.Target, b.Target) = (b, a);
            // Prints only when the body stands exactly on one portal's position, that is, just
            // after a teleport put it there.
            probeA.Enter = probeB.Enter = c => c.attachedRigidbody.position is var p && (p == (Vector2)a.transform.position || p == (Vector2)b.transform.position)
                ? $"{Who(c)} goes through a portal to {At(p)}" : null;

            // the crusher's animation event calls KillInBox.Kill (the box under the right platform); the button is at the right end
            var crusher = new GameObject("Crusher");
            // x 3 is the centre of the right platform (1.5 + 3/2), and y -3.6 is the top of the
            // ground (-4.1 + 0.5).
            crusher.transform.position = new Vector3(3f, -3.6f, 0f);
            var animator = crusher.AddComponent<Animator>();
            animator.runtimeAnimatorController = s_crusher ??= CrusherController();
            var kill = crusher.AddComponent<KillInBox>();
            (kill.Offset, kill.ExtentSize) = (new Vector2(0f, 0.6f), new Vector2(3f, 1.2f));
            // The button sits at x 6.1, just inside the ground's right end at 6.45.
            var button = Zone<AnimationTrigger>("CrusherButton", 6.1f, -3.35f, 0.3f, 0.4f, Layers.PhysicsTrigger, out probe);
            (button.Animator, button.TriggerName, button.KillInBox) = (animator, "Crush", kill);
            probe.Enter = c => $"{Who(c)} sets off the crusher";

            // Spans y 1.15 to 3.6 over x -1.5 to 1.5, so its bottom lies just under the top of the
            // top platform at 1.2.
            var ring = Zone<TriggerKillOnExit>("Ring", 0f, 2.375f, 3f, 2.45f, Layers.PlayerTrigger, out probe, true);
            ring._collider = ring.GetComponent<BoxCollider2D>();
            // Only players are reported, and only when their position is outside the ring's
            // bounds.
            probe.Exit = c => c.GetComponent<PlayerController>() != null && !ring._collider.bounds.Contains(c.transform.position) ? $"{Who(c)} leaves the ring" : null;

            // Covers x -4.5 to -1.5 and y -3.4 to -1.9, the span of the left platform (top at
            // -1.9) and the space below it.
            Zone<LayerSetter>("LayerSetter", -3f, -2.65f, 3f, 1.5f, Layers.PhysicsTrigger, out probe).LayerToSet = LayerValue.PlayerGrabbing;
            // Trigger colliders are skipped, so only solid colliders print, with the layer they
            // hold at that moment.
            probe.Enter = c => c.isTrigger ? null : $"{Who(c)} enters the layer setter: layer {LayerMask.LayerToName(c.gameObject.layer)}";
            probe.Exit = c => c.isTrigger ? null : $"{Who(c)} leaves the layer setter: layer {LayerMask.LayerToName(c.gameObject.layer)}";
        }

        /// <summary>A trigger box with the element and a probe, which prints before (<paramref name="probeFirst"/>) or after the element acts.</summary>
        private static T Zone<T>(string name, float x, float y, float width, float height, int layer, out Probe probe, bool probeFirst = false) where T : MonoBehaviour
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.position = new Vector3(x, y, 0f);
            // A positive height gives a box. Zero gives a circle whose diameter is the width.
            if (height > 0f)
            {
                go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
            }
            else
            {
                go.AddComponent<CircleCollider2D>().radius = width / 2f;
            }
            go.GetComponent<Collider2D>().isTrigger = true;
            // With probeFirst the probe is added before the element, and otherwise after it,
            // through ??=, so probe is never null on return.
            probe = probeFirst ? go.AddComponent<Probe>() : null;
            T element = go.AddComponent<T>();
            probe ??= go.AddComponent<Probe>();
            return element;
        }

        private static RuntimeAnimatorController CrusherController()
        {
            var c = new RuntimeAnimatorController("Crusher");
            c.AddTrigger("Crush");
            AnimatorStateDef idle = c.AddState("Idle", 1f, true);
            // The Crush state lasts 0.5 and raises a Kill event at 0.6, which KillInBox on the
            // crusher receives.
            AnimatorStateDef crush = c.AddState("Crush", 0.5f).AddEvent(0.6f, nameof(KillInBox.Kill));
            c.AddTransition(idle, crush, AnimatorCondition.If("Crush"));
            // After the crush the state returns to Idle with no condition, so the button can set
            // off the crusher again.
            c.AddTransition(crush, idle, 1f);
            return c;
        }

        /// <summary>
        /// Players are named through PartyReport. Anything else uses its rigidbody's name without
        /// "(Clone)".
        /// </summary>
        private static string Who(Collider2D c) => c.GetComponent<PlayerController>() is PlayerController p ? Name(p) : c.attachedRigidbody.name.Replace("(Clone)", "");

        private static string Name(PlayerController player) => PartyReport.Name(player?.PlayerDescriptor);

        private static string At(Vector3 p) => $"({p.x:0.0}, {p.y:0.0})";

        /// <summary>The start's printing of what human players start doing, what special bombs and the elements do (on change).</summary>
        private sealed class Watch : MonoBehaviour
        {
            /// <summary>
            /// Each move pairs a text with a test on the player. Every move that holds in a frame
            /// is recorded separately.
            /// </summary>
            private static readonly (string text, Func<PlayerController, bool> holds)[] s_moves =
            {
                ("runs right", p => p.MoveDirection.x > 0.5f), ("runs left", p => p.MoveDirection.x < -0.5f),
                ("jumps", p => p.Animator.currentStateName == "Jump"), ("is against a wall", p => p.Animator.GetBool(AnimatorConsts.OnWall)),
                ("falls fast", p => p.Animator.GetBool(AnimatorConsts.QuickFall)), ("crouches", p => p.Animator.GetBool(AnimatorConsts.Crouch)),
                ("goes through platforms", p => p.gameObject.layer == Layers.PlayerGrabbing), ("hangs from a platform", p => p.Animator.GetBool(AnimatorConsts.Rotate)),
                ("bumps", p => p.Animator.currentStateName == "Bump"), ("taunts", p => p.Animator.currentStateName == "Taunt")
            };

            /// <summary>
            /// Reads StickyBomb's private _parent by reflection to learn what the bomb is stuck to.
            /// </summary>
            private static readonly FieldInfo s_stuckOn = typeof(StickyBomb).GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic);

            /// <summary>
            /// Filled by AddToArena. Each function returns a line or null, and its result is keyed
            /// by the function itself.
            /// </summary>
            public readonly List<Func<string>> Elements = new List<Func<string>>();
            /// <summary>
            /// Last known position of each player, used to detect a jump of more than 3 units in
            /// one frame.
            /// </summary>
            private readonly Dictionary<PlayerController, Vector2> _at = new Dictionary<PlayerController, Vector2>();
            /// <summary>
            /// Null until the first Update ends, so nothing is printed on the first frame.
            /// </summary>
            private Dictionary<object, string> _last;

            private void Update()
            {
                var now = new Dictionary<object, string>();
                // Only living players that are not bots are tracked.
                foreach (PlayerController p in PlayerManager.IngamePlayers.Where(p => p != null && p.PlayerDescriptor.ControlType != ControlType.LocalBot && !p.IsDead))
                {
                    foreach ((string text, _) in s_moves.Where(m => m.holds(p)))
                    {
                        // The key is the (player, move) pair, so two moves of one player change
                        // independently.
                        now[(p, text)] = $"{Name(p)} {text}";
                    }
                    // A move of more than 3 units in a frame (a portal or the screen wrap) is
                    // logged at once, not through the change check.
                    if (_at.TryGetValue(p, out Vector2 at) && Vector2.Distance(at, p.transform.position) > 3f)
                    {
                        HostGame.Log($"{Name(p)} moves at once from {At(at)} to {At(p.transform.position)}");
                    }
                    _at[p] = p.transform.position;
                }
                foreach (BombBehavior bomb in FindObjectsOfType<BombBehavior>())
                {
                    // A bomb with nothing to say maps to null. Null is never printed but replaces
                    // the previous entry, so the same description is logged again when it comes
                    // back.
                    now[bomb] = Describe(bomb) is string what ? $"{bomb.name.Replace("(Clone)", "")} of {Name(bomb.Owner)} {what}" : null;
                }
                Elements.ForEach(element => now[element] = element());
                // A line is logged when it is not null and its key was absent last frame or held
                // different text.
                foreach (string text in now.Where(n => _last != null && n.Value != null && (!_last.TryGetValue(n.Key, out string was) || was != n.Value)).Select(n => n.Value))
                {
                    HostGame.Log(text);
                }
                // Keys that vanish, such as dead players or destroyed bombs, drop out here, and
                // print afresh if they reappear.
                _last = now;
            }

            /// <summary>
            /// Cases are tried in order and the first match wins, so a mini bomb that is also a
            /// special bomb kind is described by the earlier case.
            /// </summary>
            private static string Describe(BombBehavior bomb)
            {
                Vector2 v = bomb.RigidBody.velocity;
                switch (bomb)
                {
                    // A kinematic sticky bomb is taken as stuck. It is described only when its
                    // parent is set.
                    case StickyBomb _ when bomb.RigidBody.isKinematic:
                        var on = (Transform)s_stuckOn.GetValue(bomb);
                        return on == null ? null : $"sticks to {(on.GetComponent<PlayerController>() is PlayerController p ? Name(p) : on.name)}";
                    case TeleGuidedBomb _ when !bomb.Owner.CanMove && v != Vector2.zero:
                        // The larger velocity axis picks the word: (1, -3) gives "down", (2, 1)
                        // gives "right".
                        return $"flies {(Mathf.Abs(v.x) > Mathf.Abs(v.y) ? v.x > 0 ? "right" : "left" : v.y > 0 ? "up" : "down")} (its owner cannot move)";
                    case AutoAimBomb a when a.Target != null:
                        return $"turns towards {Name(a.Target.GetComponent<PlayerController>())}";
                    // Matches the mini bombs made from the MiniBomb prefab, checking Exploded on
                    // each one's Animator.
                    case BombBehavior _ when bomb.Model == HostGame.Assets.Bombs["MiniBomb"]:
                        return bomb.GetComponent<Animator>().GetBool(AnimatorConsts.Exploded) ? $"explodes at {At(bomb.transform.position)}" : "flies out";
                }
                return null;
            }
        }

        /// <summary>Prints what an element did where the game raises nothing: on the element's trigger messages.</summary>
        private sealed class Probe : MonoBehaviour
        {
            /// <summary>
            /// Both default to returning null, so a probe stays silent unless AddToArena sets its
            /// lambdas.
            /// </summary>
            public Func<Collider2D, string> Enter = c => null;
            public Func<Collider2D, string> Exit = c => null;

            private void OnTriggerEnter2D(Collider2D other) => Say(Enter(other));

            private void OnTriggerExit2D(Collider2D other) => Say(Exit(other));

            private static void Say(string text)
            {
                // Null means nothing to report for this enter or exit.
                if (text != null)
                {
                    HostGame.Log(text);
                }
            }
        }
    }
}
