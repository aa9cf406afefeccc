/*
 * Builds the UI Animator controller in code: it declares the parameters, adds one trigger per
 * UIInput name, creates the party states with their behaviours and timed events, wires the
 * transitions, and then hands the controller to each registered feature to add its own states.
 * Features run last, so they can connect to the states built here. A feature that looks a state up
 * by name, as ShopMenu does with "Lobby", needs that state to have been added before it runs.
 */
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// The UI's Animator Controller asset: the states the game passes through, with the game's StateMachineBehaviours
    /// and animation events. The party: Menu -(Play)-> LoadArena -> Spawn -(AllPlayersSpawned)-> Countdown (events
    /// EnablePlayersInput, StartFight) -> Fight -(FightEnd)-> FightEnd -(RoundEnd)-> RoundEnd -> NextRound (reload,
    /// waits for the scene) -> Spawn ...; FightEnd -(PartyEnd)-> PartyEnd -> PartyOver.
    /// </summary>
    public static class UiController
    {
        public const string Play = "Play";

        public static RuntimeAnimatorController Create(HostAssets assets)
        {
            var c = new RuntimeAnimatorController("UI");
            // The Add calls return the controller, so all parameters are declared in one chain.
            // Transitions below refer to them by these exact strings.
            c.AddTrigger(Play).AddTrigger("FightEnd").AddTrigger("RoundEnd").AddTrigger("PartyEnd")
                .AddBool("Draw").AddBool("PauseDisabled").AddBool("AllPlayersSpawned").AddBool("Lock")
                .AddBool("WaitingAnotherPlayer").AddTrigger("WaitingAnotherPlayerTrigger").AddBool("CustomBombs").AddBool("ItemValidation")
                .AddInt("Arena");
            // Every UIInput member name becomes a trigger, so conditions such as
            // If(nameof(UIInput.PauseInput)) name a declared parameter. A new UIInput member gets
            // its trigger without any change here.
            foreach (string input in System.Enum.GetNames(typeof(UIInput)))
            {
                c.AddTrigger(input);
            }

            AnimatorStateDef menu = c.AddState("Menu");
            AnimatorStateDef loadArena = c.AddState("LoadArena", 0.1f, false, Build.Behaviour<AnimationLoadSceneIndex>(b =>
            {
                b.SceneNameToLoad = new[] { new SceneReference(Scenes.Arena1), new SceneReference(Scenes.Arena2), new SceneReference(Elements.Scene) };
                // Must match the int parameter declared above as "Arena"; the two strings are kept
                // in step by hand.
                b.ParameterIndex = "Arena";
            }));
            // Spawn sets AllPlayersSpawned back to false on entry. Being a bool, it would
            // otherwise still be true from the previous round when NextRound loops back here, and
            // Countdown would start before this round's players exist.
            AnimatorStateDef spawn = c.AddState("Spawn", 1f, false,
                Build.Behaviour<AnimationSetBool>(b => { b.ParameterName = "AllPlayersSpawned"; b.Value = false; }),
                Build.Behaviour<AnimationSpawnPlayers>());
            // Player input is enabled by an earlier event than StartFight, so input is on before
            // the fight begins.
            AnimatorStateDef countdown = c.AddState("Countdown", 1.5f, false)
                .AddEvent(0.9f, nameof(UIManager.EnablePlayersInput))
                .AddEvent(1f, nameof(UIManager.StartFight));
            AnimatorStateDef fight = c.AddState("Fight", 1f, true);
            AnimatorStateDef fightEnd = c.AddState("FightEnd");
            AnimatorStateDef roundEnd = c.AddState("RoundEnd", 2f, false).AddEvent(0.5f, nameof(UIManager.PlayNewLeaderIfAny));
            AnimatorStateDef nextRound = c.AddState("NextRound", 0.1f, false, Build.Behaviour<AnimationReloadScene>(b =>
            {
                b.ShopConfig = assets.ShopConfig;
                b.WaitSceneLoaded = true;
            }));
            AnimatorStateDef partyEnd = c.AddState("PartyEnd", 3f, false).AddEvent(0.5f, nameof(UIManager.UpdateCoinCount));
            AnimatorStateDef partyOver = c.AddState("PartyOver");

            c.AddTransition(menu, loadArena, AnimatorCondition.If(Play));
            // These transitions wait only for the state to finish one play-through; they have no
            // condition.
            c.AddTransition(loadArena, spawn, exitTime: 1f);
            c.AddTransition(spawn, countdown, AnimatorCondition.If("AllPlayersSpawned"));
            c.AddTransition(countdown, fight, exitTime: 1f);
            c.AddTransition(fight, fightEnd, AnimatorCondition.If("FightEnd"));
            c.AddTransition(fightEnd, roundEnd, AnimatorCondition.If("RoundEnd"));
            // FightEnd waits for either the RoundEnd or the PartyEnd trigger, and whichever is set
            // decides whether the party continues or ends.
            c.AddTransition(fightEnd, partyEnd, AnimatorCondition.If("PartyEnd"));
            c.AddTransition(roundEnd, nextRound, exitTime: 1f);
            // NextRound leaves for Spawn only after it has played once and Lock is false; while
            // Lock stays true the party waits here.
            c.AddTransition(nextRound, spawn, 1f, AnimatorCondition.IfNot("Lock"));
            c.AddTransition(partyEnd, partyOver, exitTime: 1f);
            foreach (var add in Features.States)
            {
                add(c, assets, menu);
            }
            return c;
        }
    }
}
