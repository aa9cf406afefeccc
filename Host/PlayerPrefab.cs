using System.Linq;
using Photon.Pun;
using UnityEngine;
using static UnityEngine.AnimatorCondition;
using Param = AnimatorConsts;

namespace OctaFight.Host
{
    /// <summary>
    /// The player prefab "Player1" (SpawnManager.SetupNewPlayer puts the player's number in place of the 1), pivot at the feet.
    /// Physics for a world of 13 x 7.2 units, with GameplayGlobalsConfig.GlobalPhysicsFactor = 1 and 0.02 s fixed steps:
    /// a 1 kg body, gravity x2 (19.6 u/s2); run 4 u/s reached in ~0.15 s; jump 7 u/s (1.25 units high); double and wall jumps.
    /// </summary>
    public static class PlayerPrefab
    {
        public const float Width = 0.3f;
        public const float Height = 0.3f;

        private static RuntimeAnimatorController s_controller;
        private static RuntimeAnimatorController s_cursorController;

        public static GameObject Create() => EngineRuntime.CreatePrefab(() =>
        {
            var go = new GameObject("Player1") { layer = Layers.Player };
            var body = go.AddComponent<Rigidbody2D>();
            body.mass = 1f;
            body.gravityScale = 2f;
            body.interpolation = RigidbodyInterpolation2D.Interpolate;
            var box = go.AddComponent<BoxCollider2D>();
            box.size = new Vector2(Width, Height);
            box.offset = new Vector2(0f, Height / 2f);
            var animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = s_controller ??= Controller();
            var player = go.AddComponent<PlayerController>();
            go.AddComponent<PhotonView>();
            go.AddComponent<PlayerController_Network>().PlayerController = player;

            // visuals: CopyPosition keeps its Transform (detached to SpawnManager.SpawnTarget at Start) on the player
            GameObject lights = Prefabs.Child(go, "Lights", 0f, Height / 2f);
            player.CopyPosition = go.AddComponent<CopyPosition>();
            player.CopyPosition.Transform = lights.transform;
            player._playerSprite = Prefabs.Sprite(go, "Sprite", Height, 10, 0f, Height / 2f);
            Prefabs.Set(player, "_lightSprite", Prefabs.Sprite(lights, "Light", 1f, 1));
            Prefabs.Set(player, "_shadowSprite", Prefabs.Sprite(lights, "Shadow", 0.4f, 2, 0f, -Height / 2f));
            Prefabs.Set(player, "_spawnFXHaloSprite", Prefabs.Sprite(go, "SpawnFXHalo", 0.8f, 11, 0f, Height / 2f));
            player.BumpRadius = 0.5f;
            Prefabs.Set(player, "_bumpFeedbackAreaSprite", Prefabs.Sprite(go, "BumpFeedbackArea", 2f * player.BumpRadius, 5, 0f, Height / 2f));
            Prefabs.Set(player, "_tauntSprite", Prefabs.Sprite(go, "Taunt", 0.3f, 12, 0f, Height + 0.2f));
            Prefabs.Set(player, "_bombEmptySprite", Prefabs.Sprite(go, "BombEmpty", 0.2f, 12, 0f, Height + 0.15f));
            GameObject mask = Prefabs.Child(go, "DirectionMask", 0f, Height / 2f);
            Prefabs.Set(player, "_directionMask", mask.AddComponent<SpriteMask>());
            mask.GetComponent<SpriteMask>().sprite = Prefabs.Blank;
            Prefabs.Set(player, "_directionFeedbackSprite", Prefabs.Sprite(mask, "DirectionFeedback", 0.6f, 6));
            GameObject line = Prefabs.Child(go, "ShootDirection", 0f, Height / 2f);
            Prefabs.Set(player, "_shootDirectionSprite", Prefabs.Sprite(line, "Line", 0.05f, 6, 0f, 0.4f));
            player.PlayerDirectionFeedback = new PlayerDirectionFeedback { Line = line.transform };
            Prefabs.Set(player, "_trail", Prefabs.Particles(go, "Trail", true, y: Height / 2f));
            Prefabs.Set(player, "_explosion", Prefabs.Particles(go, "Explosion", false, 40, Height / 2f));
            SpriteRenderer cursor = Prefabs.Sprite(go, "Cursor", 0.12f, 13, 0f, Height + 0.35f);
            player.CursorAnimator = cursor.gameObject.AddComponent<Animator>();
            player.CursorAnimator.runtimeAnimatorController = s_cursorController ??= CursorController();
            // the party leader's crown (PartyHelpers.IsPartyLeader), made over the player at spawn and kept on it while alive
            var leader = go.AddComponent<LeaderFeedback>();
            (leader.PlayerController, leader.Delay, leader.CrownPrefab) = (player, 0f, new GameObject("Crown"));
            Prefabs.Sprite(leader.CrownPrefab, "Sprite", 0.2f, 14, 0f, Height + 0.5f);
            leader.CrownPrefab.AddComponent<CrownLog>();

            Prefabs.Set(player, "_animator", animator);
            Prefabs.Set(player, "_collider", box);
            Prefabs.Set(player, "_rigidbody", body);
            var throwing = new PlayerBombThrowing
            {
                ChargeBombDuration = 1f,
                DirectionDeadZone = 0.05f,
                LayerMask = Layers.SolidMask,
                // CalculateBomPos: feet + (0, y) + dir * (x * scale / 2, y) lands on the edge of the player's box
                ExtentSize = new Vector2(Width, Height / 2f),
                PhysicsMargin = 0.01f,
                BombRefillTime = 4f
            };
            Prefabs.Set(throwing, "_player", player);
            Prefabs.Set(throwing, "_animator", animator);
            Prefabs.Set(throwing, "_collider", box);
            Prefabs.Set(player, "_playerBombThrowing", throwing);
            Prefabs.Set(player, "_jump", new PlayerJump { JumpForce = 350f, MinJumpFactor = 0.5f, MinJumpDuration = 0.15f, MomentumGravityScale = 0.9f });

            // platform grab: the catch box over the head finds platforms; the hinge holds the hands (its anchor) on the grabbed point
            var hinge = go.AddComponent<HingeJoint2D>();
            hinge.enabled = false;
            hinge.autoConfigureConnectedAnchor = false;
            hinge.anchor = new Vector2(0f, Height + 0.05f);
            GameObject catchGo = Prefabs.Child(go, "CatchBox", 0f, Height + 0.05f);
            catchGo.layer = Layers.CatchBox;
            var catchCollider = catchGo.AddComponent<BoxCollider2D>();
            catchCollider.size = new Vector2(Width, 0.1f);
            catchCollider.isTrigger = true;
            player.CatchBox = catchGo.AddComponent<CatchBox>();
            Prefabs.Set(player.CatchBox, "_transform", catchGo.transform);
            Prefabs.Set(player.CatchBox, "_collider", catchCollider);
            // release: ReleaseJumpForceByMotorSpeed * ReleaseForceFactor for one step, ~5 u/s
            player.CatchBox.Character = new PlayerPlatform { CatchBox = player.CatchBox, ReleaseJumpForceByMotorSpeed = AnimationCurve.Linear(0f, 2.5f, 10f, 4f) };

            player.Model = new InheritableId { Id = "Player" };
            player.Color = Color.white;
            // forces are applied for one 0.02 s step: PlayerSpeed * 0.02 N each step = +0.6 u/s per step on 1 kg
            player.PlayerSpeed = 1500f;
            player.MaxHorizontalSpeed = 5f;
            player.MaxSpeed = new Vector2(4f, 12f);
            player.GetUpSpeed = 10f;
            player.AirControl = 0.8f;
            player.StopSpeed = 0.2f;
            player.MoveDeadzone = 0.15f;
            player.OnWallGravity = 0.2f;
            player.QuickFallGravity = 1.5f;
            player.DoubleJump = true;
            player.AirJumpResetThreshold = 1f;
            player.SlowdownMovingThrowingFactor = 0.5f;
            player.JumpThrowingFactor = 0.8f;
            player.ThrowingSlowDownSpeed = 20f;
            player.ContactMargin = 0.01f;
            // bump: 0.25 s of invincibility (a bomb then gives a perfect shield) pushing what is within 0.5 unit
            player.BumpDuration = 0.25f;
            player.BumpCooldown = 1.5f;
            player.BumpForce = 250f;
            player.BumpOffsetY = Height / 2f;
            player.ShowSpawn = true;
            return go;
        });

        /// <summary>
        /// The player's Animator Controller: every parameter the game sets or reads on it, and the states the game relies on:
        /// Spawn, Taunt (taunt sound event), Bump (invincible for BumpDuration), PerfectShield (PerfectShielding while in it),
        /// Die (die sound event, the body bursts and is gone) then Dead.
        /// </summary>
        private static RuntimeAnimatorController Controller()
        {
            var c = new RuntimeAnimatorController("Player");
            foreach (string trigger in new[] { nameof(Param.Spawn), nameof(Param.Jump), nameof(Param.Bump), nameof(Param.Taunt), nameof(Param.Die),
                         nameof(Param.PerfectShield), nameof(Param.BombEmpty) })
            {
                c.AddTrigger(trigger);
            }
            foreach (string flag in new[] { nameof(Param.OnGround), nameof(Param.OnWall), nameof(Param.Crouch), nameof(Param.QuickFall), nameof(Param.NightMode),
                         nameof(Param.ChargeBomb), nameof(Param.Dead), nameof(Param.PerfectShielding), nameof(Param.Rotate) })
            {
                c.AddBool(flag);
            }
            // BumpSpeed and ChargeBombSpeed are the speed multipliers AnimationSpeedScaler sets (1 / duration)
            c.AddFloat(nameof(Param.HorizontalSpeed)).AddFloat(nameof(Param.PlayerDirectionX), 1f).AddFloat(nameof(Param.RotationSpeed))
                .AddFloat(nameof(Param.BumpDurationConst), 0.25f).AddFloat("BumpSpeed", 1f).AddFloat(nameof(Param.ChargeBombDuration))
                .AddFloat(nameof(Param.ChargeBombDurationConst), 1f).AddFloat("ChargeBombSpeed", 1f).AddInt(nameof(Param.BombCount));

            // Locomotion plays the part of the run/jump/fall/wall/crouch blend tree (HorizontalSpeed, OnGround, OnWall, Crouch, QuickFall...)
            AnimatorStateDef locomotion = c.AddState("Locomotion", 1f, true);
            AnimatorStateDef spawn = c.AddState("Spawn", 0.6f);
            AnimatorStateDef jump = c.AddState("Jump", 0.25f);
            AnimatorStateDef charge = c.AddState("ChargeBomb", 1f, false,
                    Build.Behaviour<AnimationSpeedScaler>(s => Scale(s, nameof(Param.ChargeBombDurationConst), "ChargeBombSpeed")))
                .WithSpeed(1f, "ChargeBombSpeed");
            AnimatorStateDef bombEmpty = c.AddState("BombEmpty", 0.4f);
            AnimatorStateDef taunt = c.AddState("Taunt", 1f).AddEvent(0.1f, nameof(PlayerController.PlayTauntAudioEvent));
            AnimatorStateDef bump = c.AddState("Bump", 1f, false,
                    Build.Behaviour<AnimationSpeedScaler>(s => Scale(s, nameof(Param.BumpDurationConst), "BumpSpeed")),
                    Invincible(true, AnimationActionTime.OnStateEnter), Invincible(false, AnimationActionTime.OnStateExit))
                .WithSpeed(1f, "BumpSpeed");
            AnimatorStateDef shield = c.AddState("PerfectShield", 0.5f, false,
                Invincible(true, AnimationActionTime.OnStateEnter), Invincible(false, AnimationActionTime.OnStateExit),
                Shielding(true, AnimationEffectTime.OnStateEnter), Shielding(false, AnimationEffectTime.OnStateExit));
            AnimatorStateDef die = c.AddState("Die", 0.6f, false, Build.Behaviour<PlayerDeathClip>(),
                    Build.Behaviour<AnimationVibration>(v =>
                    {
                        v.Time = AnimationEffectTime.OnStateEnter;
                        v.Intensity = 1f;
                        v.Duration = 0.4f;
                    }))
                .AddEvent(0.1f, nameof(PlayerController.PlayDieAudioEvent));
            AnimatorStateDef dead = c.AddState("Dead", 1f, true);

            c.AddAnyStateTransition(die, If(nameof(Param.Die))).WithCanTransitionToSelf(false);
            c.AddAnyStateTransition(shield, If(nameof(Param.PerfectShield)), IfNot(nameof(Param.Dead))).WithCanTransitionToSelf(false);
            c.AddAnyStateTransition(bump, If(nameof(Param.Bump)), IfNot(nameof(Param.Dead))).WithCanTransitionToSelf(false);
            c.AddTransition(locomotion, spawn, If(nameof(Param.Spawn)));
            c.AddTransition(locomotion, taunt, If(nameof(Param.Taunt)));
            c.AddTransition(locomotion, charge, If(nameof(Param.ChargeBomb)));
            c.AddTransition(locomotion, bombEmpty, If(nameof(Param.BombEmpty)));
            c.AddTransition(locomotion, jump, If(nameof(Param.Jump)));
            c.AddTransition(charge, locomotion, IfNot(nameof(Param.ChargeBomb)));
            foreach (AnimatorStateDef state in new[] { spawn, jump, bombEmpty, taunt, bump, shield })
            {
                c.AddTransition(state, locomotion, 1f);
            }
            c.AddTransition(die, dead, 1f);
            return c;
        }

        /// <summary>The player's cursor (PlayerController.CursorAnimator): hidden while Invisible (AnimationChangePlayersCursor).</summary>
        private static RuntimeAnimatorController CursorController()
        {
            var c = new RuntimeAnimatorController("PlayerCursor");
            c.AddBool(nameof(Param.Invisible));
            AnimatorStateDef visible = c.AddState("Visible", 1f, true);
            AnimatorStateDef hidden = c.AddState("Hidden", 1f, true);
            c.AddTransition(visible, hidden, If(nameof(Param.Invisible)));
            c.AddTransition(hidden, visible, IfNot(nameof(Param.Invisible)));
            return c;
        }

        /// <summary>The state lasts the value of <paramref name="durationParameter"/> seconds (speed = 1 / duration).</summary>
        private static void Scale(AnimationSpeedScaler scaler, string durationParameter, string speedParameter)
        {
            scaler.BaseParameter = durationParameter;
            scaler.SpeedParameter = speedParameter;
            scaler.ApplyType = ApplyType.Divide;
        }

        private static AnimationSetPlayerInvincibility Invincible(bool invincible, AnimationActionTime time) =>
            Build.Behaviour<AnimationSetPlayerInvincibility>(b =>
            {
                b.Invincible = invincible;
                b.Time = time;
            });

        private static AnimationSetBool Shielding(bool value, AnimationEffectTime time) =>
            Build.Behaviour<AnimationSetBool>(b =>
            {
                b.ParameterName = nameof(Param.PerfectShielding);
                b.Value = value;
                b.Time = time;
                b.SelfAnimator = true;
            });

        /// <summary>Prints the crown when it shows, with the player it is made over (the start's report; no rule).</summary>
        private sealed class CrownLog : MonoBehaviour
        {
            private void Start() => HostGame.Log($"crown shows over {PartyReport.Name(PlayerManager.IngamePlayers.OrderBy(p => (p.transform.position - transform.position).magnitude).First().PlayerDescriptor)}");
        }

        /// <summary>What the Die clip animates: the body bursts (explosion particles) and is gone (sprites off, out of the physics).</summary>
        private sealed class PlayerDeathClip : StateMachineBehaviour
        {
            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                var player = animator.GetComponent<PlayerController>();
                foreach (SpriteRenderer sprite in player.GetComponentsInChildren<SpriteRenderer>(true).Concat(player.CopyPosition.Transform.GetComponentsInChildren<SpriteRenderer>(true)))
                {
                    sprite.enabled = false;
                }
                player.Trail.Stop();
                player.Explosion.Play();
                player.Rigidbody.simulated = false;
            }
        }
    }
}
