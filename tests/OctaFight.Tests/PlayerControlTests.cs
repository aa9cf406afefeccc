/*
 * These tests drive human players through the input layer: a keyboard player and a pad player
 * whose device is attached by an InputScript. StartHumans boots the party and runs until the UI
 * state is "Fight". Press and Play then set keys or pad1 controls, and Run advances engine time,
 * so each assert reads physics or animator state after the inputs have been seen. Tests cover
 * throws and kills, moves (jumps, quick fall, wall jump, bump, drop-through, edge wrap, charge
 * cancel), grabbing a platform, re-plugging the pad, and the keyboard layout read from an
 * environment variable.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using InControl;
using OctaFight.Host;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    /// <summary>J4: human players (keyboard p1, pad1 p2) driven by the input script's devices.</summary>
    public class PlayerControlTests : HostTest
    {
        /// <summary>Boots a party of a keyboard and a pad player (+ bots), the pad attached by the script, and runs to the fight.</summary>
        internal static PlayerController[] StartHumans(string arena, string bomb = null, int bots = 0, params string[] script)
        {
            if (bomb != null)
            {
                // The chosen bomb is bought before the options name it.
                Buy("Bomb_" + bomb);
            }
            // The options go through Parse, the same path as the command line. The elements arena
            // gets seed 6 and every other arena gets seed 1.
            HostOptions options = HostOptions.Parse(new[] { "party", "--humans", "keyboard,pad1", "--bots", $"{bots}", "--arena", arena, "--bomb", bomb ?? "Default",
                "--seed", arena == "elements" ? "6" : "1" });
            HostGame.Boot(options);
            // the spawn shuffle avoids the last party's order (a static of the process): spawn as in a fresh process
            typeof(SpawnManager).GetField("s_spawnIndexes", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            // Attaching pad1 at time 0 comes before any other step, so the pad exists when the
            // party starts.
            HostGame.Script = new InputScript(script.Prepend("0 pad1 attach"));
            HostGame.StartParty(options);
            // The test gives the party up to 30 s to reach the fight.
            HostGame.RunUntil(() => HostGame.UiState == "Fight", 30f);
            return PlayerManager.IngamePlayers.ToArray();
        }

        /// <summary>
        /// The bomb is taken from BombSent raised during ThrowBomb. If no bomb is sent during the
        /// call, null is returned.
        /// </summary>
        internal static BombBehavior Throw(PlayerController player, Vector2 direction)
        {
            BombBehavior bomb = null;
            Action<PlayerController, BombBehavior> onSent = (_, b) => bomb = b;
            PlayerBombThrowing.BombSent += onSent;
            player.PlayerBombThrowing.ThrowBomb(direction);
            PlayerBombThrowing.BombSent -= onSent;
            return bomb;
        }

        /// <summary>
        /// The predicate is never true, so Run always advances the full number of seconds.
        /// </summary>
        internal static void Run(float seconds) => HostGame.RunUntil(() => false, seconds);

        internal static void Press(string control, float value = 1f, float seconds = 0.1f)
        {
            // A name in the Key enum is a keyboard key, held while value is above 0. Any other
            // name is parsed as an InputControlType on pad1, and Enum.Parse throws if the name
            // matches neither.
            if (Enum.TryParse(control, out Key key))
            {
                InputManager.SetKey(key, value > 0f);
            }
            else
            {
                HostGame.Script.Pads["pad1"].SetControl(Enum.Parse<InputControlType>(control), value);
            }
            // By default the test runs 0.1 s so that frames see the new input before the caller
            // asserts.
            Run(seconds);
        }

        /// <summary>Steps `time control value` (a key, else a pad1 control) at times from now, then runs to <paramref name="seconds"/>.</summary>
        private static void Play(float seconds, params string[] steps)
        {
            // Step times are measured from this unscaled start. For example, with start at 10, the
            // step "1.35 Action3 1" runs until 11.35 whatever the earlier steps took, so steps
            // must be listed in time order.
            float start = Time.unscaledTime;
            foreach (string[] step in steps.Select(s => s.Split(' ')))
            {
                Run(start + float.Parse(step[0], CultureInfo.InvariantCulture) - Time.unscaledTime);
                // Zero seconds are passed so that Press adds no time beyond the step times.
                Press(step[1], float.Parse(step[2], CultureInfo.InvariantCulture), 0f);
            }
            // After the last step, the test runs until the total of seconds from the start.
            Run(start + seconds - Time.unscaledTime);
        }

        [Fact]
        public void AKeyboardAndAPadPlayerRunThrowAndKillEachOther()
        {
            // The report collects deaths as (victim, killer) pairs and counts throws. It is
            // disposed at the end of the test.
            using var report = new PartyReport();
            PlayerController[] p = StartHumans("1");
            Assert.Same(HostGame.Script.Pads["pad1"], p[1].Device);
            // The keyboard player has no device, while the pad player has the script's pad1
            // object.
            Assert.Null(p[0].Device);

            // from each fight's start (input unlocked): p2 (pad) kills p1, then p1 (keyboard) kills p2
            Play(3f, "0.15 RightArrow 1", "0.6 RightArrow 0", "1.35 Action3 1", "1.4 LeftStickX 1", "1.45 Action3 0", "1.45 LeftStickX 0",
                "1.65 Action3 1", "1.75 Action3 0");
            // The test waits for the first fight to leave the "Fight" state before changing the
            // config.
            HostGame.RunUntil(() => HostGame.UiState != "Fight", 10f);
            // round 2 with fire as the second input: its second press sets the thrown bomb off
            GameplayConfigManager.Config.RightBumpersAndTriggersAreTriggerBomb = false;
            // The flag is restored in finally so that a failure here cannot leave it false for
            // later tests.
            try
            {
                HostGame.RunUntil(() => HostGame.UiState == "Fight", 30f);
                Play(3f, "0 LeftArrow 1", "0.55 LeftArrow 0", "1.3 Control 1", "1.35 RightArrow 1", "1.4 Control 0", "1.4 RightArrow 0",
                    "1.6 Control 1", "1.7 Control 0");
            }
            finally
            {
                GameplayConfigManager.Config.RightBumpersAndTriggersAreTriggerBomb = true;
            }

            Assert.Equal(new[] { ("red (p1)", "blue (p2)"), ("blue (p2)", "red (p1)") }, report.Deaths);
            // Each round has one throw, so two throws are expected in all.
            Assert.Equal(2, report.Throws);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void JumpsFallsCrouchesDropsWrapsBumpsAndTaunts()
        {
            PlayerController[] p = StartHumans("elements");
            PlayerController me = p[0];
            // p[1] is placed at 4, away from the keyboard player's jumps at -1.
            PlaceOnGround(me, -1f);
            PlaceOnGround(p[1], 4f);
            Run(0.3f);

            // double jump, not a third; quick fall; crouch on landing
            Press("Space");
            Press("Space", 0f, 0.3f);
            float top = me.Rigidbody.velocity.y;
            Press("Space");
            // The second press must raise vertical speed by more than 3 over its value after the
            // first jump.
            Assert.True(me.Rigidbody.velocity.y > top + 3f, "double jump");
            Press("Space", 0f, 0.3f);
            top = me.Rigidbody.velocity.y;
            Press("Space", 1f, 0.05f);
            // A third press while airborne must not add speed, so the velocity keeps falling.
            Assert.True(me.Rigidbody.velocity.y < top, "no third jump");
            Press("Space", 0f);
            Press("DownArrow", 1f, 0.05f);
            // Holding down in the air doubles QuickFallGravity. The check is to 3 decimals.
            Assert.Equal(2f * me.QuickFallGravity, me.Rigidbody.gravityScale, 3);
            Run(1f);
            Assert.True(me.Animator.GetBool(AnimatorConsts.Crouch));
            Press("DownArrow", 0f, 0.3f);
            // When down is released, gravityScale returns to 2.
            Assert.Equal(2f, me.Rigidbody.gravityScale);

            // against the pillar, in the air: a jump off the wall
            PlaceOnGround(me, -0.5f);
            Press("RightArrow", 1f, 0.2f);
            // RightArrow is held into the pillar, and the jump is then pressed and released in the
            // air.
            Press("Space", 1f, 0.05f);
            Press("Space", 0f, 0.05f);
            Assert.True(me.Animator.GetBool(AnimatorConsts.OnWall) && !me.Animator.GetBool(AnimatorConsts.OnGround));
            float rising = me.Rigidbody.velocity.y;
            Press("Space", 1f, 0.05f);
            Assert.True(me.Rigidbody.velocity.y > rising + 1f, "jump off the wall");
            Press("Space", 0f);
            Press("RightArrow", 0f, 1f);

            // bump on the right platform: pushes p2, then not again before the cooldown; taunt
            me.Rigidbody.position = new Vector2(3f, -1.1f);
            // p[1] stands 0.35 to the left of the player on the same platform height.
            p[1].Rigidbody.position = new Vector2(2.65f, -1.1f);
            Run(0.3f);
            Press("Shift", 1f, 0.3f);
            // The bump must push p[1] by more than 0.1 to the left of 2.65.
            Assert.True(p[1].Rigidbody.position.x < 2.55f, "bumped away");
            Press("Shift", 0f, 0.3f);
            p[1].Rigidbody.position = new Vector2(2.65f, -1.1f);
            // A second bump inside the cooldown must leave p[1] exactly where it was put back.
            Press("Shift", 1f, 0.3f);
            Assert.Equal(2.65f, p[1].Rigidbody.position.x, 2);
            // Waiting 1.5 s lets the bump cooldown pass before the taunt.
            Press("Shift", 0f, 1.5f);
            Press("Return");
            Assert.Equal("Taunt", me.Animator.currentStateName);
            Press("Return", 0f);

            // down + jump on a platform: through it, then solid again
            Press("DownArrow", 1f, 0.05f);
            Press("Space", 1f, 0.05f);
            // During the drop the player is on the PlayerGrabbing layer. Once below the platform
            // it is back on the Player layer.
            Assert.Equal(Layers.PlayerGrabbing, me.gameObject.layer);
            Press("Space", 0f, 0.6f);
            Press("DownArrow", 0f);
            Assert.True(me.Rigidbody.position.y < -2f, "dropped through the platform");
            Assert.Equal(Layers.Player, me.gameObject.layer);

            // the map's edge
            PlaceOnGround(me, 6.4f);
            // Walking right from 6.4 must put the player past -5.5 on the left.
            Press("RightArrow", 1f, 0.2f);
            Assert.True(me.Rigidbody.position.x < -5.5f, "wrapped to the left edge");
            Press("RightArrow", 0f);

            // a charge cancelled by a bump: the next charge starts from nothing
            PlaceOnGround(me, 3.5f);
            // Control is held 0.5 s to charge, and a bump interrupts the charge.
            Press("Control", 1f, 0.5f);
            Press("Shift", 1f, 0.05f);
            Press("Shift", 0f);
            Press("Control", 0f);
            Press("Control", 1f, 0.05f);
            // After 0.05 s of the new charge, its duration must be near zero, not 0.5 s added onto
            // the old charge.
            Assert.InRange(me.Animator.GetFloat(AnimatorConsts.ChargeBombDuration), 0f, 0.2f);
            Run(1.5f);

            // a bomb in the air beside the player (no contact to push at) is bumped away from the player
            BombBehavior bomb = Throw(p[1], Vector2.up);
            (bomb.RigidBody.position, bomb.RigidBody.velocity) = (new Vector2(3.8f, -3.2f), Vector2.zero);
            Press("Shift", 1f, 0.05f);
            Assert.True(bomb.RigidBody.velocity.x > 0f, $"bumped away {bomb.RigidBody.velocity}");
            Press("Shift", 0f);
            // Control has been held since the second charge began and is released here.
            Press("Control", 0f);

            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void APadPlayerGrabsAPlatformHangsOnTheHingeAndLetsGo()
        {
            PlayerController pad = StartHumans("1")[1];
            // The test reads the hinge on the pad player to check that it is hanging.
            var hinge = pad.GetComponent<HingeJoint2D>();

            // LeftTrigger is held 0.6 s to grab a platform.
            Press("LeftTrigger", 1f, 0.6f);

            Assert.True(hinge.enabled);
            Assert.True(pad.Animator.GetBool(AnimatorConsts.Rotate));
            Vector2 hanging = pad.Rigidbody.position;
            Assert.InRange(hanging.y, -1.8f, -1.1f);
            Run(0.5f);
            // While hanging, the position must not change over 0.5 s.
            Assert.Equal(hanging, pad.Rigidbody.position);
            Press("LeftTrigger", 0f, 0.05f);
            Assert.False(hinge.enabled);
            Assert.Equal(Layers.Player, pad.gameObject.layer);
            // Letting go disables the hinge, puts the player back on the Player layer and sends it
            // upwards.
            Assert.True(pad.Rigidbody.velocity.y > 1f, $"released upwards {pad.Rigidbody.velocity}");

            // the pad unplugged, then plugged back in: the player has it again
            InputManager.DetachDevice(HostGame.Script.Pads["pad1"]);
            // The new script attaches a fresh pad1 at the current unscaled time, so the attach
            // step fires at once.
            HostGame.Script = new InputScript(new[] { $"{Time.unscaledTime} pad1 attach" });
            Run(0.1f);
            // The same player must receive the new pad1 object.
            Assert.Same(HostGame.Script.Pads["pad1"], pad.Device);
        }

        /// <summary>
        /// The host process environment is changed through libc setenv.
        /// </summary>
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        [Theory]
        [InlineData("0000040C", "Q")]
        [InlineData("00000409", "A")]
        public void TheKeyboardLayoutGivesTheLeftKeyAndKeysMoveTheKeyboardPlayerOnly(string layout, string left)
        {
            // An overwrite of 1 replaces any value set by an earlier case.
            setenv("OCTAFIGHT_KEYBOARD_LAYOUT", layout, 1);
            try
            {
                // One bot is added, so p holds the keyboard player, the pad player and the bot.
                PlayerController[] p = StartHumans("1", null, 1);
                Press(left, 1f, 0.05f);
                Assert.Equal(-1f, p[0].MoveDirection.x);
                // Only the keyboard player moves; the pad player and the bot have no horizontal
                // input.
                Assert.Equal(0f, p[1].PlayerActions.Move.X);
                Assert.Equal(0f, p[2].PlayerActions.Move.X);
                // The other letter is then held and the left key released. The keyboard player
                // stops, so in this layout the other letter does not move it left.
                Press(left == "Q" ? "A" : "Q", 1f, 0.05f);
                Press(left, 0f, 0.05f);
                Assert.Equal(0f, p[0].MoveDirection.x);
            }
            finally
            {
                // The variable is set back to empty even if an assert fails.
                setenv("OCTAFIGHT_KEYBOARD_LAYOUT", "", 1);
            }
        }
    }
}
