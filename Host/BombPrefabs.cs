/*
 * Builds every bomb prefab and stores it in the assets' Bombs dictionary under its key. A single
 * generic builder makes each inactive GameObject with a body, collider, Animator, PhotonView and
 * child sprites and particles, and fills shared defaults. It then runs a per-kind setup lambda
 * whose values override those defaults. Every bomb shares one Animator controller, built on first
 * use and cached in a static field. The mini bomb is built first because the fragmentation bomb's
 * setup takes its component as the piece it spawns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using static UnityEngine.AnimatorCondition;
using Param = AnimatorConsts;

namespace OctaFight.Host
{
    /// <summary>
    /// The bomb prefabs: Default, Sticky, Fragmentation (with the MiniBomb model), TeleGuided, AutoAim.
    /// Each is saved inactive (the pool keeps inactive copies; PlayerBombThrowing activates one when throwing it),
    /// a 1 kg dynamic body with a CircleCollider2D on the Bomb layer. ExplosionRadius is the side of the explosion's square
    /// (PartySpeedManager replaces it at each throw from BombScaleByPlayerCount by BombSizeType).
    /// </summary>
    public static class BombPrefabs
    {
        /// <summary>Explosion sounds by BombBehavior.ExplosionSoundIndex (AnimationPlayAudioEventInt on the explode states).</summary>
        public static readonly string[] ExplosionSounds = Enumerable.Range(1, 4).Select(i => $"Play_Weapon_Explosion_0{i}").ToArray();

        /// <summary>
        /// Filled by the first Bomb call through ??=, so every prefab receives this same controller
        /// instance.
        /// </summary>
        private static RuntimeAnimatorController s_controller;

        public static void Create(HostAssets assets)
        {
            // Arguments after the name are size type, delay before explosion, explosion side,
            // collider radius, gravity scale and sound index. The mini bomb must exist before
            // Fragmentation, whose setup reads its BombBehavior. It is also stored under its own
            // key so Configs can reach it.
            GameObject mini = Bomb<BombBehavior>("MiniBomb", BombSizeType.Small, 0.8f, 1.2f, 0.07f, 1f, 3, b => { });
            assets.Bombs["MiniBomb"] = mini;
            // Keeps the builder's defaults except that a second input may set it off, 0.1 s later.
            assets.Bombs["Default"] = Bomb<BombBehavior>("DefaultBomb", BombSizeType.Medium, 2f, 1.5f, 0.1f, 1f, 0, b =>
            {
                b.ExplodeOnSecondInput = true;
                b.TriggerExplosionDelay = 0.1f;
            });
            assets.Bombs["Sticky"] = Bomb<StickyBomb>("StickyBomb", BombSizeType.Medium, 2.5f, 1.5f, 0.1f, 1f, 1, b => { });
            assets.Bombs["Fragmentation"] = Bomb<FragmentationBombBehavior>("FragmentationBomb", BombSizeType.Medium, 2f, 1.5f, 0.1f, 1f, 2, b =>
            {
                b.MiniBomb = mini.GetComponent<BombBehavior>();
                b.MiniBombCount = 4;
                b.ParentInitDistance = 0.35f;
                b.RandomAngle = false;
                b.StartAngle = 45f;
                // its explosion would chain-explode its own mini bombs at once
                b.ExploseOtherBombs = false;
            });
            // A gravity scale of 0 keeps this bomb on its thrown heading at Speed until contact
            // explodes it.
            assets.Bombs["TeleGuided"] = Bomb<TeleGuidedBomb>("TeleGuidedBomb", BombSizeType.Medium, 3f, 1.5f, 0.1f, 0f, 0, b =>
            {
                b.Speed = 4f;
                b.TakesThrowingOrientation = true;
                b.ExplodeOnContact = true;
            });
            // Small size type with gravity 0. Its target list starts empty, and detection waits
            // 0.2 s after the throw.
            assets.Bombs["AutoAim"] = Bomb<AutoAimBomb>("AutoAimBomb", BombSizeType.Small, 3f, 1.2f, 0.1f, 0f, 1, b =>
            {
                b.Speed = 4f;
                b.AngularSpeed = 0.15f;
                b.AutoGuidedOverTime = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                b.DetectionDistance = 4f;
                b.StartDetectionDelay = 0.2f;
                b.PossibleTargets = new List<Transform>();
                b.TakesThrowingOrientation = true;
                b.ExplodeOnContact = true;
            });
        }

        /// <summary>
        /// The GameObject is deactivated right after creation, so Unity runs no Awake on the
        /// components added below until a copy is activated.
        /// </summary>
        private static GameObject Bomb<T>(string name, BombSizeType size, float delay, float radius, float colliderRadius, float gravity, int sound,
            Action<T> setup) where T : BombBehavior => EngineRuntime.CreatePrefab(() =>
        {
            var go = new GameObject(name) { layer = Layers.Bomb };
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody2D>();
            body.mass = 1f;
            body.gravityScale = gravity;
            body.angularDrag = 0.05f;
            body.interpolation = RigidbodyInterpolation2D.Interpolate;
            var circle = go.AddComponent<CircleCollider2D>();
            circle.radius = colliderRadius;
            var animator = go.AddComponent<Animator>();
            // The controller is created only on the first bomb, then reused by every later one.
            animator.runtimeAnimatorController = s_controller ??= Controller();
            var bomb = go.AddComponent<T>();
            bomb.PhotonView = go.AddComponent<PhotonView>();

            // Private fields are set through Prefabs.Set by their string names, so these strings
            // must match the fields' names. Sizes come from the collider radius or the explosion
            // side. Default, for example (collider 0.1, side 1.5), gets a 0.2 sprite, a 0.6 light
            // and a 1.5 kill area and zone feedback.
            Prefabs.Set(bomb, "_sprite", Prefabs.Sprite(go, "Sprite", 2f * colliderRadius, 20));
            bomb.Light = Prefabs.Sprite(go, "Light", 6f * colliderRadius, 19);
            Prefabs.Set(bomb, "_killAreaSprite", Prefabs.Sprite(go, "KillArea", radius, 3));
            Prefabs.Set(bomb, "_bombZoneFeedback", Prefabs.Sprite(go, "BombZoneFeedback", radius, 4));
            Prefabs.Set(bomb, "_bombImpactFx", Prefabs.Child(go, "ImpactFx").transform);
            Prefabs.Set(bomb, "_trail", Prefabs.Particles(go, "Trail", true));
            Prefabs.Set(bomb, "_explosion", Prefabs.Particles(go, "Explosion", false, 30));
            Prefabs.Set(bomb, "_rigidBody", body);
            Prefabs.Set(bomb, "_collider", circle);
            Prefabs.Set(bomb, "_animator", animator);

            bomb.BombSizeType = size;
            bomb.DelayBeforeExplosion = delay;
            bomb.ExplosionRadius = radius;
            // x = distance / explosion size (0..1), y = force: one 0.02 s step on 1 kg, 8 u/s at the centre, 3 u/s at the edge
            bomb.ExplosionForceByDistance = new AnimationCurve(new Keyframe(0f, 400f), new Keyframe(1f, 150f));
            bomb.ExplosionForceFactor = 1f;
            bomb.ExplodeOnContact = false;
            bomb.ExplodeOnSecondInput = false;
            bomb.ExploseOtherBombs = true;
            bomb.ExploseOtherBombsDelay = 0.1f;
            bomb.ImpactOtherBombs = false;
            bomb.ExplosionSoundIndex = sound;
            // The extent is the collider radius plus 0.02 on each axis, so 0.12 for a 0.1
            // collider.
            bomb.ExtentSize = new Vector2(colliderRadius + 0.02f, colliderRadius + 0.02f);
            // Runs last, so the per-kind values in Create override the defaults above.
            // Fragmentation, for example, turns ExploseOtherBombs off.
            setup(bomb);
            return go;
        });

        /// <summary>
        /// The bombs' Animator Controller: a countdown (BombCountdown: blinks faster past 75 % and sets the Wwise countdown RTPC),
        /// then on Exploded the explosion (sound by ExplosionSoundIndex, the owner's pad vibrates; OneShot: the one-shot explosion),
        /// then Disposed, whose AnimationDisposeBomb gives the bomb back to the pool.
        /// </summary>
        private static RuntimeAnimatorController Controller()
        {
            var c = new RuntimeAnimatorController("Bomb");
            // Parameter names come from AnimatorConsts through nameof so they match its hashes.
            // CountdownSpeed is a plain string that the states' speed multiplier and Countdown()
            // must spell alike.
            c.AddFloat(nameof(Param.BombExplosionPercentage)).AddFloat("CountdownSpeed", 1f)
                .AddBool(nameof(Param.FirstContactDone)).AddBool(nameof(Param.Exploded))
                .AddTrigger(nameof(Param.OneShot)).AddInt(nameof(Param.ExplosionSoundIndex));
            // The two countdown states carry the same settings and both loop. The second only
            // records that the first contact happened.
            AnimatorStateDef countdown = c.AddState("Countdown", 0.5f, true, Countdown()).WithSpeed(1f, "CountdownSpeed");
            AnimatorStateDef contactDone = c.AddState("CountdownContactDone", 0.5f, true, Countdown()).WithSpeed(1f, "CountdownSpeed");
            AnimatorStateDef explode = c.AddState("Explode", 0.5f, false, ExplosionSound(), Vibration());
            AnimatorStateDef oneShot = c.AddState("ExplodeOneShot", 0.5f, false, ExplosionSound(), Vibration());
            AnimatorStateDef disposed = c.AddState("Disposed", 1f, false,
                Build.Behaviour<AnimationDisposeBomb>(d => d.Time = AnimationActionTime.OnStateEnter));
            // In each ticking state the one-shot transition needs both OneShot and Exploded, while
            // the plain one needs Exploded alone. When both flags hold, both transitions match,
            // and the one-shot one is listed first.
            foreach (AnimatorStateDef ticking in new[] { countdown, contactDone })
            {
                c.AddTransition(ticking, oneShot, If(nameof(Param.OneShot)), If(nameof(Param.Exploded)));
                c.AddTransition(ticking, explode, If(nameof(Param.Exploded)));
            }
            // There is no transition back, so once FirstContactDone leads to the second countdown
            // state the bomb stays there until it explodes.
            c.AddTransition(countdown, contactDone, If(nameof(Param.FirstContactDone)));
            // Both explosion states go on to Disposed with no condition, only the 1f argument.
            c.AddTransition(explode, disposed, 1f);
            c.AddTransition(oneShot, disposed, 1f);
            return c;
        }

        /// <summary>
        /// Each call makes a new behaviour, so the two countdown states never share one instance.
        /// </summary>
        private static BombCountdown Countdown() => Build.Behaviour<BombCountdown>(b =>
        {
            b.BaseParameter = nameof(Param.BombExplosionPercentage);
            b.SpeedParameter = "CountdownSpeed";
            b.ApplyType = ApplyType.Function;
            // The curve stays at 1 up to 0.75 of the countdown and reaches 4 at its end.
            // FeedbackThreshold marks the same 0.75 point.
            b.ParameterFunction = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 4f));
            b.FeedbackThreshold = 0.75f;
        });

        private static AnimationPlayAudioEventInt ExplosionSound() => Build.Behaviour<AnimationPlayAudioEventInt>(a =>
        {
            a.Time = AnimationActionTime.OnStateEnter;
            a.ParameterName = nameof(Param.ExplosionSoundIndex);
            a.ParameterNameHash = AnimatorConsts.ExplosionSoundIndex;
            // The events follow ExplosionSounds in order, so index 0 plays the _01 event and index
            // 3, the mini bomb's, plays _04. The indices given in Create stay within 0..3.
            a.AudioEvents = ExplosionSounds.Select(s => new AudioEvent { EventName = s }).ToArray();
        });

        private static AnimationVibration Vibration() => Build.Behaviour<AnimationVibration>(v =>
        {
            // Each explosion state gets its own vibration of intensity 0.6 for 0.2, starting when
            // the state is entered.
            v.Time = AnimationEffectTime.OnStateEnter;
            v.Intensity = 0.6f;
            v.Duration = 0.2f;
        });
    }
}
