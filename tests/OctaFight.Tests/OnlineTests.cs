/*
 * Runs the online lobby and fight in a simulated Photon room. 'photon' steps in an input script,
 * or Online.Step calls, make remote players join, leave, release and start play. Lobby boots the
 * online command and has the local pad act before Ann and the remotes join. Fight releases the
 * remote players, waits until every networked cuve is released, starts play and spawns remotes
 * until the fight begins. The tests then check the logged RPCs, the deaths and which client
 * processes explosion damage.
 */
using System.IO;
using System.Linq;
using OctaFight.Host;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    public class OnlineTests : HostTest
    {
        [Fact]
        public void TheOnlineCommandFillsTheLobbyFromTheRoomAndKillsThroughTheRpcs()
        {
            string path = Path.GetTempFileName();
            // Bob joins and later leaves while Eve joins, so Eve keeps cuve 3 and slot 2 stays
            // empty. The last steps push pad1's stick left and press Action3.
            File.WriteAllLines(path, new[]
            {
                "0 pad1 attach", "0.5 photon join Ann", "1 photon join Bob", "1.5 pad1 LeftBumper 1", "1.6 pad1 LeftBumper 0",
                "2 pad1 Action2 1", "2.1 pad1 Action2 0", "2.5 photon join Ann", "3 photon join Bob", "3.5 photon join Eve",
                "4.5 photon leave Bob", "5 pad1 Action1 1", "5.1 pad1 Action1 0", "5.5 photon release Eve", "6 photon play",
                "8 pad1 LeftStickX -1", "8 pad1 Action3 1", "8.2 pad1 Action3 0", "8.2 pad1 LeftStickX 0", "8.5 pad1 Action3 1", "8.6 pad1 Action3 0"
            });
            var output = new StringWriter();
            // Subscribed only for this run and removed straight after, so rounds in other tests
            // are not moved.
            PartyManager.RoundStarts += PlaceAsInAFreshProcess;

            PartyReport report = Online.Run(new HostOptions { Command = "online", InputPath = path, Seed = 2, Linger = 1f }, output);

            PartyManager.RoundStarts -= PlaceAsInAFreshProcess;

            string text = output.ToString();
            Assert.True(report.Finished);
            Assert.Contains("photon join Bob; cuves: 1 ann (Ann, local), 2 bob (Bob)", text);
            Assert.Contains("photon leave Bob; cuves: 1 ann (Ann, local), 3 eve (Eve)", text);
            // Bob's player slot stays empty after he leaves, instead of being filled by a later
            // player.
            Assert.Null(PlayerManager.Players[1]);
            Assert.Contains("steam overlay: Friends", text);
            Assert.Contains("online status: 1 online, 0 room(s), 0 in rooms, ConnectedToMasterServer, 0 in this room", text);
            Assert.Contains("Eve's client instantiates its player and 3 DefaultBombNet", text);
            // Eve dies by Ann, then Ann dies by her own hand.
            Assert.Equal(new[] { ("eve (p3)", "ann (p1)"), ("ann (p1)", "ann (p1)") }, report.Deaths);
            Assert.Contains("rpc Explode (All) from #01 'Ann' to DefaultBombNet(Clone)", text);
            Assert.Contains("rpc Die (All) from #01 'Ann' to p3", text);
            Assert.Contains("rpc Die (All) from #01 'Ann' to p1", text);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        /// <summary>Where seed 2 spawns Ann and Eve in a fresh process (SpawnManager avoids the spawn points of the process's last round).</summary>
        private static void PlaceAsInAFreshProcess()
        {
            // Overrides the seeded spawn so that Ann and Eve start where a fresh process would put
            // them, whatever rounds ran before.
            PlayerManager.Players[0].PlayerController.Rigidbody.position = new Vector2(0.5f, 1.2f);
            PlayerManager.Players[2].PlayerController.Rigidbody.position = new Vector2(-0.5f, 1.2f);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OnlyTheMasterClientProcessesTheExplosionDamages(bool master)
        {
            Fight(Lobby("Eve"));
            PlayerController ann = PlayerManager.Players[0].PlayerController;
            PlayerController eve = PlayerManager.Players[1].PlayerController;
            PlaceOnGround(ann, 0f);
            PlaceOnGround(eve, 0.3f);
            // In the false case Eve's client becomes master, and Ann's client must leave the
            // damage to it.
            if (!master)
            {
                PhotonNetwork.SetMasterClient(eve.PlayerDescriptor.NetPlayer);
            }

            // Thrown down at Ann's feet with Eve 0.3 to the side, so the blast can reach both.
            ann.PlayerBombThrowing.ThrowBomb(Vector2.down);
            BombBehavior bomb = Object.FindObjectsOfType<BombBehavior>().Single(b => b.Owner == ann);
            bool exploded = false;
            bomb.Exploded += b => exploded = true;
            // The wait ends on the Exploded event or after 2 s.
            bomb.Trigger();
            HostGame.RunUntil(() => exploded, 2f);

            Assert.Contains(PhotonNetwork.RpcLog, r => r.EndsWith(" Explode All #01 'Ann'"));
            // Only as master does Ann's client send the two Die RPCs; the Explode RPC is sent in
            // both cases.
            Assert.Equal(master ? 2 : 0, PhotonNetwork.RpcLog.Count(r => r.Contains(" Die All ")));
            Assert.Equal(master, eve.IsDead);
            Assert.Equal(master, ann.IsDead);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void ADeathCallWhoseKillerHasLeftTheRoomIsASuicide()
        {
            HostOptions options = Lobby("Eve", "Bob");
            Fight(options);
            PlayerController ann = PlayerManager.Players[0].PlayerController;
            int eve = PlayerManager.Players[1].PlayerController.photonView.ViewID;
            // Eve leaves the room before her view ID is passed as the killer.
            Online.Step("leave", "Eve", options);
            HostGame.RunUntil(() => false, 0.1f);

            ann.photonView.RPC("Die", RpcTarget.All, eve);

            Assert.Same(ann, ann.KilledBy);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        /// <summary>The online MainMenu: Ann (this client, pad1) opens the room, then the remote players join.</summary>
        private static HostOptions Lobby(params string[] remotes)
        {
            var options = new HostOptions { Command = "online" };
            HostGame.Boot(options);
            // These times are not offset like the lobby tests' steps. The 0.05 s run lets the
            // attach step play.
            HostGame.Script = new InputScript(new[] { "0 pad1 attach", "0.2 pad1 Action1 1", "0.3 pad1 Action1 0" });
            HostGame.RunUntil(() => false, 0.05f);
            Online.Step("join", "Ann", options);
            remotes.ToList().ForEach(name => Online.Step("join", name, options));
            return options;
        }

        /// <summary>Ann (her pad's press) and the remote players leave their cuves, then the arena's fight starts.</summary>
        private static void Fight(HostOptions options)
        {
            // 0.4 s lets pad1's press at 0.2 play out.
            HostGame.RunUntil(() => false, 0.4f);
            PhotonNetwork.CurrentRoom.Players.Values.Where(p => !p.IsLocal).ToList().ForEach(p => Online.Step("release", p.NickName, options));
            // Waits until every networked cuve has exploded, that is, been released.
            HostGame.RunUntil(() => MainMenuManager.Instance.Cuves.Where(c => c.NetPlayer != null).All(c => c.Exploded), 2f);
            Online.Step("play", null, options);
            // SpawnRemotes runs on each check, so remote players appear as soon as the arena lets
            // them.
            Assert.True(HostGame.RunUntil(() => { Online.SpawnRemotes(); return HostGame.UiState == "Fight"; }, 10f));
        }
    }
}
