/*
 * Builds, inside one EngineRuntime.CreatePrefab call, the manager objects that a GameManagers
 * asset points at. These are a holder for the host's config assets, a PartyManager carrying the
 * chosen game mode, a device dispenser, two InControl managers and a UIManager tree made by
 * CreateUI. CreateUI wires the UI animator, the coin and victory widgets, a score panel with one
 * line per player slot and a death counter. It then lets each Features.Ui entry add to the same
 * root. ScoreLine builds each score line, and all lines share one lazily made animator controller
 * held in s_lineController. Two behaviours hook into animator states: one starts medals on the
 * active lines, the other logs them.
 */
using System;
using System.Linq;
using InControl;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

namespace OctaFight.Host
{
    /// <summary>
    /// The manager prefabs that the GameManagers asset instantiates at start-up (what the project's prefabs hold),
    /// and the GameManagers asset itself.
    /// </summary>
    public static class Managers
    {
        /// <summary>
        /// Reads every config from assets and also writes to it, since assets.GameManagers is set
        /// here and read back for the dispenser.
        /// </summary>
        public static void Create(HostAssets assets, GameModeEnum gameMode)
        {
            // Create ignores what CreatePrefab returns, so the 0 at the end only gives the lambda
            // a result; the work is the objects made and the asset assigned.
            EngineRuntime.CreatePrefab(() =>
            {
                // The config assets are copied one by one onto a single ScriptableObjectReferences
                // component, so a config added to HostAssets reaches it only through a new line
                // here.
                var references = new GameObject("ScriptableObjectReferences").AddComponent<ScriptableObjectReferences>();
                references.DefaultCharacter = assets.PlayerPrefab;
                references.ColorConfig = assets.ColorConfig;
                references.NameConfig = assets.NameConfig;
                references.TeamNameConfig = assets.TeamNameConfig;
                references.SpriteConfig = assets.SpriteConfig;
                references.GradientConfig = assets.GradientConfig;
                references.BombConfig = assets.BombConfig;
                references.AIData = assets.AIData;
                references.RoundConfig = assets.RoundConfig;
                references.ShopConfig = assets.ShopConfig;
                references.GlobalGameConfig = assets.GlobalGameConfig;

                var party = new GameObject("PartyManager").AddComponent<PartyManager>();
                party.GameMode = gameMode;

                var deviceDispenser = new GameObject("DeviceDispenser").AddComponent<DeviceDispenser>();
                var inControl = new GameObject("InControl").AddComponent<InControlManager>();
                // Two separate InControlManager objects, one for the InControl slot and one for
                // the vibrations slot, with no settings changed on either.
                var inControlVibrations = new GameObject("InControl (vibrations)").AddComponent<InControlManager>();

                // CreateUI runs inside the setup action, so the whole UI tree is built while the
                // asset is being configured; only the references and party objects go into
                // Required.
                assets.GameManagers = Build.Asset<GameManagers>(m =>
                {
                    m.Required = new[] { references.gameObject, party.gameObject };
                    m.UIManagerGo = CreateUI(assets);
                    m.DeviceDispenserGo = deviceDispenser.gameObject;
                    m.InControl = inControl.gameObject;
                    m.InControlVibrations = inControlVibrations.gameObject;
                    m.GlobalGameConfig = assets.GlobalGameConfig;
                    m.TranslationManager = assets.TranslationManager;
                });
                // Assigned after Build.Asset returns, because the dispenser's back-reference needs
                // the finished asset.
                deviceDispenser.GameManagers = assets.GameManagers;
                return 0;
            });
        }

        private static GameObject CreateUI(HostAssets assets)
        {
            var root = new GameObject("UIManager", typeof(RectTransform), typeof(Canvas));
            var ui = root.AddComponent<UIManager>();
            ui.Animator = root.AddComponent<Animator>();
            ui.Animator.runtimeAnimatorController = UiController.Create(assets);
            ui.PhotonView = root.AddComponent<PhotonView>();
            ui.CoinCounter = root.AddComponent<CoinCounter>();
            ui.CoinCounter.Text = Build.Text(root, "Coins");
            ui.CoinReward = root.AddComponent<CoinReward>();
            ui.AskNameManager = root.AddComponent<AskNameManager>();
            // The name prompt starts disabled and drives the same Animator as the UIManager
            // instead of one of its own.
            ui.AskNameManager.enabled = false;
            ui.AskNameManager.Animator = ui.Animator;
            ui.VictoryFX = Build.Child<ParticleSystem>(root, "VictoryFX");
            ui.VictoryText = Build.Text(root, "Victory", "WINNER");
            ui.VictoryNameText = Build.Text(root, "VictoryName");
            ui.FullRandomMapBG = Build.Child(root, "FullRandomMapBG");
            ui.RandomMapBG = Build.Child(root, "RandomMapBG");
            // Both map backgrounds are created hidden.
            ui.FullRandomMapBG.SetActive(false);
            ui.RandomMapBG.SetActive(false);
            ui.TextTranslates = new TakeLanguageFont[0];
            root.AddComponent<UIInputManager>();
            var input = root.AddComponent<UIAnimatorInputManager>();
            input.Animator = ui.Animator;
            // Aggregate ORs every UIInput value into one mask, so this manager receives every
            // input; with values 1, 2 and 4 the mask is 7.
            input.InputToReceive = Enum.GetValues(typeof(UIInput)).Cast<UIInput>().Aggregate((a, b) => a | b);

            var scores = Build.Child(root, "Scores", typeof(RectTransform)).AddComponent<ScoreTextManager>();
            scores.ScoreTextAlingment = TextAlignment.CenterCenter;
            scores.ConstantVerticalSpace = true;
            scores.TakeLanguageFonts = new TakeLanguageFont[0];
            // One score line and one crown per player slot, indexed 0 to MaxPlayerCount - 1; the
            // crowns start hidden.
            scores.Lines = Enumerable.Range(0, PlayerManager.MaxPlayerCount).Select(i => ScoreLine(scores.gameObject, i)).ToArray();
            scores.Crowns = Enumerable.Range(0, PlayerManager.MaxPlayerCount).Select(i => Build.Child(scores.gameObject, $"Crown{i}")).ToArray();
            scores.Crowns.ToList().ForEach(c => c.SetActive(false));
            ui.ScoreTextManager = scores;
            // Entering PartyEnd on the UI animator runs PartyEndMedals, which triggers NewMedal on
            // each active line.
            ui.Animator.runtimeAnimatorController.GetState("PartyEnd").AddBehaviour(Build.Behaviour<PartyEndMedals>());
            ui.Initializables = new MonoBehaviour[] { scores };

            // The death counter gets its own Canvas and one skull image per player slot.
            var deaths = Build.Child(root, "DeathCounter", typeof(RectTransform), typeof(Canvas)).AddComponent<DeathCounter>();
            deaths.Canvas = deaths.GetComponent<Canvas>();
            deaths.DeathImages = Enumerable.Range(0, PlayerManager.MaxPlayerCount).Select(i => Build.Image(deaths.gameObject, $"Skull{i}")).ToArray();
            // Each Features.Ui hook is called in list order with the same root and assets, after
            // every child above exists.
            Features.Ui.ToList().ForEach(add => add(root, assets));
            return root;
        }

        private static ScoreTextLine ScoreLine(GameObject parent, int index)
        {
            var go = Build.Child(parent, $"Line{index}", typeof(RectTransform));
            // Lines stack downward 4 units apart: index 0 sits at y 0 and index 2 at y -8.
            go.transform.localPosition = new Vector3(0, -4f * index, 0);
            var line = go.AddComponent<ScoreTextLine>();
            line.PlayerIndex = index;
            line.Animator = go.AddComponent<Animator>();
            // ??= builds the controller for the first line only; every later line, including those
            // of later CreateUI calls, reuses the same instance.
            line.Animator.runtimeAnimatorController = s_lineController ??= ScoreLineController();
            // These three fields are named by strings, so renaming _scorePlayerText,
            // _scorePlayerSkullImage or _playerNameText in ScoreTextLine must be mirrored here.
            Prefabs.Set(line, "_scorePlayerText", Build.Text(go, "Score", "00"));
            Prefabs.Set(line, "_scorePlayerSkullImage", Build.Image(go, "Skull"));
            Prefabs.Set(line, "_playerNameText", Build.Text(go, "Name"));
            // Three medal objects plus a counter, all hidden here until the NewMedal state's
            // behaviours act.
            line.Medals = Enumerable.Range(0, 3).Select(i => Build.Child(go, $"Medal{i}")).ToArray();
            line.MedalCounter = Build.Child(go, "MedalCounter");
            // Append yields a new sequence, so Medals keeps its three entries while the counter is
            // hidden along with them.
            line.Medals.Append(line.MedalCounter).ToList().ForEach(m => m.SetActive(false));
            return line;
        }

        /// <summary>
        /// Shared by every score line; null until the first ScoreLine call.
        /// </summary>
        private static RuntimeAnimatorController s_lineController;

        /// <summary>A score line shows its new score by an animation event (ShowScore) after IncrementScore, then its medals on NewMedal.</summary>
        private static RuntimeAnimatorController ScoreLineController()
        {
            var c = new RuntimeAnimatorController("ScoreLine");
            c.AddTrigger("IncrementScore").AddTrigger("NewMedal").AddInt("WinScore");
            AnimatorStateDef idle = c.AddState("Idle");
            AnimatorStateDef increment = c.AddState("Increment", 0.5f, false).AddEvent(0.5f, "ShowScore");
            AnimatorStateDef medal = c.AddState("NewMedal", 0.5f, false, Build.Behaviour<AnimationShowMedals>(), Build.Behaviour<MedalsLog>());
            // Each action state returns to Idle at exit time 1. The triggers are only tested from
            // Idle, so Increment and NewMedal cannot interrupt each other.
            c.AddTransition(idle, increment, AnimatorCondition.If("IncrementScore"));
            c.AddTransition(increment, idle, exitTime: 1f);
            c.AddTransition(idle, medal, AnimatorCondition.If("NewMedal"));
            c.AddTransition(medal, idle, exitTime: 1f);
            return c;
        }

        /// <summary>What the UI's PartyEnd clip animates: each score line plays its medals (NewMedal).</summary>
        private sealed class PartyEndMedals : StateMachineBehaviour
        {
            /// <summary>
            /// Uses UIManager.Instance rather than the animator passed in. Lines whose objects are
            /// inactive, such as slots with no player, get no trigger.
            /// </summary>
            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) =>
                UIManager.Instance.ScoreTextManager.Lines.Where(l => l.gameObject.activeSelf).ToList().ForEach(l => l.Animator.SetTrigger("NewMedal"));
        }

        /// <summary>Prints the medals a score line shows (the start's report; no rule).</summary>
        private sealed class MedalsLog : StateMachineBehaviour
        {
            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                // ScoreLine puts ScoreTextLine on the same GameObject as the line's Animator,
                // which is what lets GetComponent find it here.
                var line = animator.GetComponent<ScoreTextLine>();
                // Logs, for example, "score line of NAME: 2 medals shown and the counter"; the
                // suffix appears only while MedalCounter is active.
                HostGame.Log($"score line of {PartyReport.Name(line)}: {line.Medals.Count(m => m.activeSelf)} medals shown{(line.MedalCounter.activeSelf ? " and the counter" : "")}");
            }
        }
    }
}
