/*
 * Runs the `online` command. Run splits the input script into photon steps and ordinary input
 * lines, boots the game, and on each frame of HostGame.RunUntil applies the steps that are due
 * through Step. It also calls SpawnRemotes and logs new RPCs, Steam overlay requests and changes
 * of the status text. AddToMainMenu works only for that command: it registers the player and
 * network bomb prefabs with PhotonNetwork and builds the lobby that Step reaches through
 * MainMenuManager.Instance. AddUi and AddStates add the status text and the lobby, leave and
 * invite transitions. s_bombs caches the network bomb prefabs so they are built once per process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Steamworks;
using UnityEngine;
using static UnityEngine.AnimatorCondition;

namespace OctaFight.Host
{
    /// <summary>
    /// Online play and the Steam invite (J18): the `online` command's MainMenu holds a small lobby; its input script's
    /// `photon` lines play the room: `T photon join|leave|release NAME` (the first join is this client; remote players'
    /// clients instantiate their players; release: a remote player's RPC), `T photon play` (the UI goes to the --arena).
    /// </summary>
    public static class Online
    {
        /// <summary>
        /// Network bomb prefabs, built on the first online AddToMainMenu and reused afterwards.
        /// </summary>
        private static GameObject[] s_bombs;

        public static void AddUi(GameObject ui, HostAssets assets)
        {
            var status = Build.Child<OnlineStatus>(ui, "OnlineStatus");
            // The status format has five placeholders, filled in by OnlineStatus.
            status.Text = Build.Text(status.gameObject, "Text", "{0} online, {1} room(s), {2} in rooms, {3}, {4} in this room");
        }

        public static void AddStates(RuntimeAnimatorController controller, HostAssets assets, AnimatorStateDef menu)
        {
            // LeaveRoom and RemotePlayInvite are short one-behaviour states entered from the menu
            // or the Lobby on Back or Alternative input; both return to the menu at exit time 1.
            AnimatorStateDef leave = controller.AddState("LeaveRoom", 0.1f, false, Build.Behaviour<AnimationNetworkLeaveRoom>());
            AnimatorStateDef invite = controller.AddState("RemotePlayInvite", 0.1f, false, Build.Behaviour<AnimationSteamRemotePlayInvite>());
            controller.AddTransition(controller.GetState("Lobby"), controller.GetState("LoadArena"), If(UiController.Play));
            foreach (AnimatorStateDef from in new[] { menu, controller.GetState("Lobby") })
            {
                controller.AddTransition(from, leave, If(nameof(UIInput.BackInput)));
                controller.AddTransition(from, invite, If(nameof(UIInput.AlternativeInput)));
            }
            controller.AddTransition(leave, menu, exitTime: 1f);
            controller.AddTransition(invite, menu, exitTime: 1f);
        }

        /// <summary>The online command's lobby; the network prefabs "Player" and "&lt;bomb&gt;Net" (with Bomb_Network).</summary>
        public static void AddToMainMenu(HostAssets assets)
        {
            // A null Options also returns here, so no lobby or network prefab exists outside the
            // online command.
            if (HostGame.Options?.Command != "online")
            {
                return;
            }
            s_bombs ??= EngineRuntime.CreatePrefab(() =>
            {
                var root = new GameObject("NetworkPrefabs");
                // Each bomb is copied under NetworkPrefabs with "Net" added to its name ("X"
                // becomes "XNet"), and its Bomb_Network is bound to the copy's BombBehavior.
                return assets.Bombs.Values.Select(bomb =>
                {
                    GameObject net = UnityEngine.Object.Instantiate(bomb, root.transform);
                    net.name = bomb.name + "Net";
                    net.AddComponent<Bomb_Network>().BombBehavior = net.GetComponent<BombBehavior>();
                    return net;
                }).ToArray();
            });
            // Prefabs are registered under "Player" and under each copy's name; Step and
            // SpawnRemotes instantiate them by those same strings.
            PhotonNetwork.RegisterPrefab("Player", assets.PlayerPrefab);
            s_bombs.ToList().ForEach(b => PhotonNetwork.RegisterPrefab(b.name, b));

            var spawn = new GameObject("SpawnManager").AddComponent<SpawnManager>();
            spawn.SpawnTarget = new GameObject("Players").transform;
            var dispenser = new GameObject("BombDispenser").AddComponent<BombDispenser>();
            dispenser.FullRandomConfig = assets.FullRandomConfig;
            dispenser.DefaultBombConfig = assets.DefaultBombConfig;
            var lobby = new GameObject("Lobby");
            var manager = lobby.AddComponent<MainMenuManager>();
            manager.Gate = Lobby.Gate();
            // One cuve per player slot; Step later indexes Cuves by the player's PlayerIndex.
            manager.Cuves = Enumerable.Range(0, PlayerManager.MaxPlayerCount).Select(i => Lobby.Cuve(assets, i)).ToArray();
            foreach (PlayerCuve cuve in manager.Cuves)
            {
                cuve.PhotonView = cuve.gameObject.AddComponent<PhotonView>();
                // Fixed view ids follow the slot: slot 0 gets 11 and slot 3 gets 14.
                cuve.PhotonView.ViewID = 11 + cuve.Index;
                cuve.PlayerNameSelector.PhotonView = cuve.PlayerNameSelector.gameObject.AddComponent<PhotonView>();
            }
            var network = lobby.AddComponent<MainMenuManager_Network>();
            network.MainMenuManager = manager;
            network.InstantiateParent = spawn.SpawnTarget;
        }

        public static void Step(string verb, string name, HostOptions options)
        {
            // Found by nickname; null outside a room or when no player has that name.
            Player player = PhotonNetwork.CurrentRoom?.Players.Values.FirstOrDefault(p => p.NickName == name);
            // Cases are tried top to bottom, so the guards act as checks in order. A join outside
            // a room joins a local room as index 0; leave and release need a known player; join
            // and release need a lobby; a join into a full room throws.
            switch (verb)
            {
                case "join" when !PhotonNetwork.InRoom:
                    PhotonNetwork.JoinLocalRoom(name, new Hashtable { ["PlayerIndex"] = 0 }, seed: options.Seed);
                    break;
                case "leave" or "release" when player == null:
                    throw new ArgumentException($"photon {verb} {name}: no such player in the room");
                case "join" or "release" when MainMenuManager.Instance == null:
                    throw new ArgumentException($"photon {verb} {name}: no lobby in this scene");
                case "join" when PhotonNetwork.CurrentRoom.PlayerCount >= PlayerManager.MaxPlayerCount:
                    throw new ArgumentException($"photon join {name}: the room is full ({PlayerManager.MaxPlayerCount} players)");
                case "join":
                    // The lowest free index is chosen: with indices 0 and 2 taken, the new player
                    // gets 1.
                    int index = Enumerable.Range(0, PlayerManager.MaxPlayerCount).First(i => PhotonNetwork.CurrentRoom.Players.Values.All(p => (int)p.CustomProperties["PlayerIndex"] != i));
                    player = PhotonNetwork.AddRemotePlayer(name, new Hashtable { ["PlayerIndex"] = index });
                    // The remote player's Player object appears at its cuve's PlayerPosition.
                    PhotonNetwork.InstantiateAs(player, "Player", MainMenuManager.Instance.Cuves[index].PlayerPosition.position, Quaternion.identity);
                    break;
                case "leave":
                    PhotonNetwork.RemoveRemotePlayer(player);
                    break;
                case "release":
                    // The RPC is sent as coming from that player, on the PhotonView of the cuve
                    // whose NetPlayer it is.
                    PhotonNetwork.RpcFrom(player, MainMenuManager.Instance.Cuves.First(c => c.NetPlayer == player).PhotonView, "AskCuveExplosion", RpcTarget.All);
                    break;
                case "play":
                    // Arena is set before the Play trigger, so the transition to LoadArena sees
                    // the chosen arena.
                    UIManager.Instance.Animator.SetInteger("Arena", options.Arena);
                    UIManager.Instance.Animator.SetTrigger(UiController.Play);
                    break;
                default:
                    throw new FormatException($"photon step '{verb}': expected join, leave, release or play");
            }
            // Each enabled cuve is listed as, for example, "1 NAME (NAME, local)"; with no lobby
            // the list is empty.
            string cuves = MainMenuManager.Instance == null ? "" : string.Join(", ", MainMenuManager.Instance.Cuves.Where(c => c.Enabled)
                .Select(c => $"{c.Index + 1} {c.PlayerName.text} ({c.NetPlayer?.NickName}{(c.NetPlayer?.IsLocal == true ? ", local" : "")})"));
            // TrimEnd drops the trailing space that a step without a name, such as play, leaves.
            HostGame.Log($"photon {verb} {name}".TrimEnd() + $"; cuves: {cuves}");
        }

        /// <summary>In an arena, once this client's player is there, remote clients instantiate their players and bombs.</summary>
        public static void SpawnRemotes()
        {
            // A player counts as spawned only while its controller is still alive, since Unity
            // reports destroyed objects as null.
            bool Spawned(Player p) => PlayerManager.NetPlayers.TryGetValue(p, out PlayerController player) && player != null;
            // Nothing happens until the level is known, the client is in a room and its own player
            // exists; the method is called every frame, so it retries later.
            if (SpawnManager.Instance?.LevelInfo == null || !PhotonNetwork.InRoom || !Spawned(PhotonNetwork.LocalPlayer))
            {
                return;
            }
            // Only remote players that have no controller yet but already have an entry in
            // PlayerManager.Players are spawned.
            foreach (Player remote in PhotonNetwork.CurrentRoom.Players.Values.Where(p => !p.IsLocal && !Spawned(p) && PlayerManager.Players.Any(d => d?.NetPlayer == p)))
            {
                PhotonNetwork.InstantiateAs(remote, "Player", Vector3.zero, Quaternion.identity);
                int bombs = GameplayConfigManager.Config.DefaultBombConfig.DefaultBombCount;
                for (int i = 0; i < bombs; i++)
                {
                    // One network bomb per default bomb slot, placed at (-100, -100).
                    PhotonNetwork.InstantiateAs(remote, PartyConfig.Bomb.name + "Net", new Vector3(-100f, -100f, 0f), Quaternion.identity);
                }
                HostGame.Log($"{remote.NickName}'s client instantiates its player and {bombs} {PartyConfig.Bomb.name}Net");
            }
        }

        /// <summary>The online command: runs until the script is over (+ --linger s) or the party is; prints room, RPCs, status, overlay.</summary>
        public static PartyReport Run(HostOptions options, TextWriter output)
        {
            // With no input file there are no steps and the script is empty.
            string[] lines = options.InputPath == null ? new string[0] : File.ReadAllLines(options.InputPath);
            // A line is a photon step when its second whitespace token is "photon", as in "2.5
            // photon join NAME".
            bool IsPhoton(string line) => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ElementAtOrDefault(1) == "photon";
            // Each step needs a parsable time (invariant culture) and a known verb, or the whole
            // run throws before booting. Steps are then sorted by time; OrderBy keeps file order
            // for equal times.
            var steps = lines.Where(IsPhoton).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Select(p => p.Length > 2 && float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float time) && p[2] is "join" or "leave" or "release" or "play"
                    ? (time, verb: p[2], name: p.ElementAtOrDefault(3))
                    : throw new FormatException($"photon step '{string.Join(" ", p)}': expected 'time photon join|leave|release|play [NAME]'")).OrderBy(s => s.time).ToList();
            HostGame.Output = output;
            // InputPath is cleared before Boot, and the script is assigned afterwards from the
            // non-photon lines only.
            options.InputPath = null;
            HostGame.Boot(options);
            HostGame.Script = new InputScript(lines.Where(l => !IsPhoton(l)));
            using var report = new PartyReport();
            // With a last script time of 4, a last step at 6 and a linger of 2, the run may end at
            // 8; with no steps, the default tuple's time counts as 0.
            float end = Math.Max(HostGame.Script.LastTime, steps.LastOrDefault().time) + options.Linger;
            // These counters mark what has already been logged, so each frame logs only new RPCs
            // and overlay requests; overlays starts from the requests already present.
            int next = 0, rpcs = 0, overlays = SteamFriends.OverlayRequests.Count;
            string status = null;
            report.Finished = HostGame.RunUntil(() =>
            {
                // Every step due by the current real time runs this frame, in time order, so a
                // slow frame can run several.
                for (; next < steps.Count && steps[next].time <= Time.unscaledTime; next++)
                {
                    Step(steps[next].verb, steps[next].name, options);
                }
                SpawnRemotes();
                foreach (string[] rpc in PhotonNetwork.RpcLog.Skip(rpcs).Select(r => r.Split(' ', 4)))
                {
                    // The first field is a view id, shown as its object's name when
                    // PhotonView.Find finds one.
                    HostGame.Log($"rpc {rpc[1]} ({rpc[2]}) from {rpc[3]} to {PhotonView.Find(int.Parse(rpc[0]))?.name ?? rpc[0]}");
                }
                rpcs = PhotonNetwork.RpcLog.Count;
                SteamFriends.OverlayRequests.Skip(overlays).ToList().ForEach(dialog => HostGame.Log($"steam overlay: {dialog}"));
                overlays = SteamFriends.OverlayRequests.Count;
                // Logged only on change; null when there is no OnlineStatus object.
                string text = UnityEngine.Object.FindObjectOfType<OnlineStatus>()?.Text.text;
                if (text != status)
                {
                    HostGame.Log($"online status: {status = text}");
                }
                // The run ends on PartyOver. It also ends once every step has run, the script is
                // done and end has passed. MaxSeconds bounds it in any case.
                return HostGame.UiState == "PartyOver" || next >= steps.Count && HostGame.Script.Done && Time.unscaledTime >= end;
            }, options.MaxSeconds);
            EngineRuntime.Quit();
            return report;
        }
    }
}
