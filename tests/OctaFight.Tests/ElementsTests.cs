/*
 * Drives scripted matches through the host and checks the special bombs (Sticky, Fragmentation,
 * TeleGuided, AutoAim) and the elements arena's bomb giver, ring, layer setter and portal.
 * StartHumans returns the players with red (p1) first and blue (p2) second, and can take a timed
 * input script of time, device, control and value lines; Run and HostGame.RunUntil then advance
 * game time. Outcomes are read from PartyReport.Deaths, whose pairs are (victim, killer) as the
 * throwing tests show, from the text written to HostGame.Output, or straight from bodies, layers
 * and bomb fields.
 */
using System;
using System.IO;
using System.Linq;
using OctaFight.Host;
using UnityEngine;
using Xunit;
using static OctaFight.Tests.PlayerControlTests;

namespace OctaFight.Tests
{
    /// <summary>J6 (special bombs) and J7 (the elements arena), with a keyboard p1 and a pad p2.</summary>
    public class ElementsTests : HostTest
    {
        [Theory]
        [InlineData("Sticky", "StickyBomb of blue (p2) sticks to red (p1)", "red (p1) is killed by blue (p2)")]
        [InlineData("Fragmentation", "MiniBomb of blue (p2) flies out", "MiniBomb of blue (p2) explodes")]
        [InlineData("TeleGuided", "TeleGuidedBomb of blue (p2) flies up (its owner cannot move)", "TeleGuidedBomb of blue (p2) flies down (its owner cannot move)")]
        [InlineData("AutoAim", "blue (p2) throws a AutoAimBomb bomb from (2.8, -0.9)", "red (p1) is killed by blue (p2)")]
        public void EachSpecialBombDoesItsPart(string bomb, string first, string then)
        {
            var output = new StringWriter();
            HostGame.Output = output;
            using var report = new PartyReport();
            PlayerController pad;
            try
            {
                // Keyboard RightArrow is held from 2.3 to 2.75 s and again from 3.9 to 4.3 s; pad1
                // holds Action3 from 3.5 to 3.6 s with the stick at (1, 0.3) from 3.55 s, then
                // DPadUp from 3.65 to 3.8 s and DPadDown from 3.9 to 4.0 s.
                pad = StartHumans("1", bomb, 0, "2.3 keyboard RightArrow 1", "2.75 keyboard RightArrow 0",
                    "3.5 pad1 Action3 1", "3.55 pad1 LeftStickX 1", "3.55 pad1 LeftStickY 0.3", "3.6 pad1 Action3 0", "3.6 pad1 LeftStickX 0", "3.6 pad1 LeftStickY 0",
                    "3.65 pad1 DPadUp 1", "3.8 pad1 DPadUp 0", "3.9 pad1 DPadDown 1", "4.0 pad1 DPadDown 0", "3.9 keyboard RightArrow 1", "4.3 keyboard RightArrow 0")[1];
                Run(4.5f);
            }
            finally
            {
                // Restored in finally so that a failing start or run does not leave later tests
                // writing into this writer.
                HostGame.Output = null;
            }

            // The first ten characters of each line are dropped and the rest trimmed, so lines
            // compare as bare event text.
            string[] lines = output.ToString().Split('\n').Select(l => l.Substring(Math.Min(l.Length, 10)).Trim()).ToArray();
            int at = Array.IndexOf(lines, first);
            // On failure the whole output is shown as the message.
            Assert.True(at >= 0, output.ToString());
            // The second event must come at or after the first one.
            Assert.Contains(lines.Skip(at), l => l.StartsWith(then));
            // Fragmentation must report its fly-out line four times; the other bombs report theirs
            // exactly once.
            Assert.Equal(bomb == "Fragmentation" ? 4 : 1, lines.Count(l => l == first));
            // a teleguided bomb's owner moves again once it has exploded
            Assert.True(pad.CanMove);
            // The run must not have counted any exception in the engine.
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void AContactBombExplodesOnThePlayerItHitsInsteadOfPushingIt()
        {
            using var report = new PartyReport();
            PlayerController[] p = StartHumans("1", "TeleGuided");
            PlaceOnGround(p[0], -3f);
            // placed so that the bomb reaches p2 during a step: the two share the momentum and part in that step
            PlaceOnGround(p[1], 0.05f);
            Run(0.3f);

            Throw(p[0], Vector2.right);
            HostGame.RunUntil(() => p[1].IsDead, 1.5f);

            Assert.Equal(new[] { ("blue (p2)", "red (p1)") }, report.Deaths);
            // p2 started at x = 0.05, so it may have moved at most 0.1 to the right.
            Assert.InRange(p[1].Rigidbody.position.x, 0.04f, 0.15f);
        }

        [Fact]
        public void AnAutoAimBombThrownLeftTurnsTheShortWayToItsTarget()
        {
            using var report = new PartyReport();
            PlayerController[] p = StartHumans("1", "AutoAim");
            // p2 on the right platform throws left (rotation 180) at p1 below, out of reach at first
            PlaceOnGround(p[0], -2f);
            // Set straight on the body, so p2 starts at (3, -1.1) rather than being placed on the
            // ground.
            p[1].Rigidbody.position = new Vector2(3f, -1.1f);
            Run(0.3f);

            var bomb = (AutoAimBomb)Throw(p[1], Vector2.left);
            // Highest horizontal speed the bomb reaches before p1 dies; staying at or below 0
            // means it never moved right, so it turned back the short way.
            float mostRight = float.MinValue;
            HostGame.RunUntil(() =>
            {
                mostRight = Math.Max(mostRight, bomb.RigidBody.velocity.x);
                return p[0].IsDead;
            }, 3f);

            Assert.Equal(new[] { ("red (p1)", "blue (p2)") }, report.Deaths);
            Assert.True(mostRight <= 0f, $"turned right: {mostRight}");
        }

        [Fact]
        public void SpecialBombsFollowStickAimAndSteerByTheirRules()
        {
            PlayerController[] p = StartHumans("1", "Sticky");
            PlaceOnGround(p[0], -3f);
            PlaceOnGround(p[1], 3f);
            BombBehavior sticky = Throw(p[0], Vector2.right);
            // Put 0.4 above its own thrower, at rest, to check it does not stick to the owner.
            sticky.RigidBody.position = p[0].Rigidbody.position + new Vector2(0f, 0.4f);
            sticky.RigidBody.velocity = Vector2.zero;
            Run(0.1f);
            Assert.False(sticky.RigidBody.isKinematic, "never sticks to its owner");
            // Now 0.25 left of and 0.15 above p2, moving right, so it meets p2 within the next 0.1
            // s.
            sticky.RigidBody.position = p[1].Rigidbody.position + new Vector2(-0.25f, 0.15f);
            sticky.RigidBody.velocity = Vector2.right;
            Run(0.1f);
            Assert.True(sticky.RigidBody.isKinematic);
            // Offset kept while stuck; after p2 jumps by (-1, 0.5) the bomb must keep the same
            // offset to three decimal places.
            Vector2 offset = sticky.RigidBody.position - p[1].Rigidbody.position;
            p[1].Rigidbody.position += new Vector2(-1f, 0.5f);
            Run(0.05f);
            Assert.Equal(0f, (sticky.RigidBody.position - p[1].Rigidbody.position - offset).magnitude, 3);

            // Built straight from the asset and started by hand, without a throw.
            FragmentationBombBehavior fragmentation = UnityEngine.Object.Instantiate(HostGame.Assets.Bombs["Fragmentation"]).GetComponent<FragmentationBombBehavior>();
            fragmentation.Owner = p[0];
            fragmentation.gameObject.SetActive(true);
            fragmentation.Initialize();
            fragmentation.RigidBody.position = new Vector2(0f, 0f);
            fragmentation.Explode();
            // The search returns every BombBehavior, so the minis are picked out by their name
            // prefix.
            BombBehavior[] minis = UnityEngine.Object.FindObjectsOfType<BombBehavior>().Where(b => b.name.StartsWith("MiniBomb")).ToArray();
            Assert.Equal(fragmentation.MiniBombCount, minis.Length);
            // The parent exploded at the origin, so each mini's distance from it is just the
            // length of its position.
            Assert.All(minis, m => Assert.Equal(fragmentation.ParentInitDistance, m.RigidBody.position.magnitude, 3));
            Assert.All(minis, m => Assert.Same(p[0], m.Owner));

            var aim = UnityEngine.Object.Instantiate(HostGame.Assets.Bombs["AutoAim"]).GetComponent<AutoAimBomb>();
            aim.Owner = p[0];
            aim.gameObject.SetActive(true);
            aim.Initialize();
            aim.RigidBody.position = new Vector2(-2f, -3f);
            // At (-2, -3) no player is taken as target within 0.5 s; placed 2 left of and 1 above
            // p2, it takes p2 within 0.1 s.
            Run(0.5f);
            Assert.Null(aim.Target);
            aim.RigidBody.position = p[1].Rigidbody.position + new Vector2(-2f, 1f);
            Run(0.1f);
            Assert.Same(p[1].transform, aim.Target);
            aim.Dispose();
        }

        [Fact]
        public void InTheElementsArenaAPlayerPicksUpABombWrapsGoesThroughAPortalAndCrushesTheOther()
        {
            using var report = new PartyReport();
            BombBehavior thrown = null;
            Action<PlayerController, BombBehavior> onSent = (_, b) => thrown = b;
            // Keeps the last bomb sent, so its model can be checked after the run.
            PlayerBombThrowing.BombSent += onSent;
            PlayerController[] p = StartHumans("elements", null, 0, "2.3 pad1 LeftStickX 1", "2.75 pad1 Action1 1", "2.85 pad1 Action1 0", "3.0 pad1 Action1 1",
                "3.1 pad1 Action1 0", "3.9 pad1 LeftStickX 0", "4.0 keyboard RightArrow 1", "4.55 keyboard RightArrow 0", "4.55 keyboard LeftArrow 1",
                "6.0 keyboard LeftArrow 0", "6.3 keyboard Control 1", "6.4 keyboard Control 0");
            int layer = -1;
            // A layer index is not negative, so this condition stays false: the run always goes to
            // the 4.7 s limit, and layer ends as the highest layer p1 had.
            HostGame.RunUntil(() => (layer = Math.Max(layer, p[0].gameObject.layer)) < 0, 4.7f);

            // Passes only if the highest layer p1 reached was PlayerGrabbing.
            Assert.Equal(Layers.PlayerGrabbing, layer);
            Run(2f);
            PlayerBombThrowing.BombSent -= onSent;

            Assert.Equal(new[] { ("blue (p2)", "red (p1)") }, report.Deaths);
            Assert.Equal("FragmentationBomb", thrown.Model.name);
            // After the portal p1 must end between 1.1 and 3 in height, back on the Player layer.
            Assert.InRange(p[0].Rigidbody.position.y, 1.1f, 3f);
            Assert.Equal(Layers.Player, p[0].gameObject.layer);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void ArenaElementsFollowTheirRules()
        {
            PlayerController[] p = StartHumans("elements");
            var gpe = UnityEngine.Object.FindObjectOfType<GPE_Bomb>();
            GameObject given = gpe.BombToGive;
            PlaceOnGround(p[0], -5.5f);
            // Standing at x = -5.5, p1 must take the giver's bomb within 0.2 s.
            Assert.True(HostGame.RunUntil(() => gpe.BombToGive == null, 0.2f));
            float taken = Time.time;
            HostGame.RunUntil(() => gpe.BombToGive != null, 12f);
            Assert.Same(given, gpe.BombToGive);
            // The same bomb object must come back after the configured respawn delay, allowing
            // 0.05 s early and 0.1 s late.
            Assert.InRange(Time.time - taken, GameplayConfigManager.Config.BombGPERespawnDelay - 0.05f, GameplayConfigManager.Config.BombGPERespawnDelay + 0.1f);

            // the ring: staying is safe, leaving kills
            p[1].Rigidbody.position = new Vector2(0f, 1.2f);
            Run(0.5f);
            Assert.False(p[1].IsDead);
            // Moved out to x = 2, p2 must be dead within 0.1 s.
            p[1].Rigidbody.position = new Vector2(2f, 1.2f);
            Run(0.1f);
            Assert.True(p[1].IsDead);

            // the layer setter sets its layer, then gives back the one before, to each body in it
            PlaceOnGround(p[0], -3f);
            Run(0.1f);
            Assert.Equal(Layers.PlayerGrabbing, p[0].gameObject.layer);
            BombBehavior bomb = Throw(p[1], Vector2.up);
            // A bomb thrown by p2 is set at (-2.5, -3) while p1 is at x = -3, before p1 moves out
            // to x = -1 and must get Player back.
            bomb.RigidBody.position = new Vector2(-2.5f, -3f);
            Run(0.1f);
            PlaceOnGround(p[0], -1f);
            Run(0.1f);
            Assert.Equal(Layers.Player, p[0].gameObject.layer);

            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }
    }
}
