/*
 * Adds the profile menu to the UI's animator controller and puts on the UI object the
 * DeleteProfile component that acts on it. AddStates declares the parameters, and AddUi gives
 * DeleteProfile hashes of the same names. ProfileList, a behaviour on the Profiles state, keeps
 * the selected index, passes the selected profile to DeleteProfile and sets HasProfile, which
 * gates the move to DeletingProfile. Holding Delete runs the delete event, and releasing it early
 * goes back to Profiles. Boot clears one private static through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using static UnityEngine.AnimatorCondition;

namespace OctaFight.Host
{
    /// <summary>Profiles, stats and the save (J13): the UI's profile menu (Lobby -(ReplayInput)-> Profiles), hold Delete to
    /// delete the selected profile, RevengeInput resets the save; the profiles are printed at start.</summary>
    public static class ProfileMenu
    {
        /// <summary>
        /// These names are both animator parameters in AddStates and hashed in AddUi, so a rename
        /// must reach both.
        /// </summary>
        private const string Pressed = "DeletePressed", WasPressed = "DeleteWasPressed", HasProfile = "HasProfile";

        /// <summary>The game's statics as a fresh process has them (the start reboots in-process in tests).</summary>
        public static void Boot()
        {
            // GetField returns null if the field is renamed, and this line then throws.
            typeof(SetupSceneIfNeeded).GetField("s_wasSave", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// A negative FavoriteHero means none; any other value indexes Configs.ColorNames. With no
        /// profiles DefaultIfEmpty makes the text "none".
        /// </summary>
        public static string List() => string.Join(", ", ProfileManager.Instance.Profiles.Select(p =>
            $"{p.Name} (favourite hero {(p.FavoriteHero < 0 ? "none" : Configs.ColorNames[p.FavoriteHero])}, play time {p.PlayTime.TotalSeconds:0.0} s)").DefaultIfEmpty("none"));

        public static void AddUi(GameObject ui, HostAssets assets)
        {
            var delete = ui.AddComponent<DeleteProfile>();
            delete.Animator = ui.GetComponent<Animator>();
            (delete.DeletePressedHash, delete.DeleteWasPressedHash) = (Animator.StringToHash(Pressed), Animator.StringToHash(WasPressed));
            delete.StatsManager = ui.AddComponent<StatsManager>();
        }

        public static void AddStates(RuntimeAnimatorController c, HostAssets assets, AnimatorStateDef menu)
        {
            // The parameters are added before the transitions below that test them.
            c.AddBool(Pressed).AddTrigger(WasPressed).AddBool(HasProfile);
            AnimatorStateDef lobby = c.GetState("Lobby"), profiles = c.AddState("Profiles", 1f, true, Build.Behaviour<ProfileList>(), SettingsMenu.ResetInputs());
            AnimatorStateDef deleting = c.AddState("DeletingProfile", 1.5f, false, Say("deleting the profile (hold Delete)")).AddEvent(1f, nameof(DeleteProfile.DeleteSelectedProfile));
            AnimatorStateDef deleted = c.AddState("ProfileDeleted", 1f, true, Say("profile deleted with its stats"));
            AnimatorStateDef reset = c.AddState("ResetSave", 0.1f, false, Build.Behaviour<AnimationResetSave>(), Say("save reset: coins, unlocks, profiles and stats wiped"))
                .AddEvent(1f, nameof(UIManager.UpdateCoinCount));
            c.AddTransition(lobby, profiles, If(nameof(UIInput.ReplayInput)));
            c.AddTransition(profiles, lobby, If(nameof(UIInput.BackInput)));
            // Deleting needs a fresh press, the key still held and a selected profile; with no
            // profiles HasProfile is false and nothing is deleted.
            c.AddTransition(profiles, deleting, If(WasPressed), If(Pressed), If(HasProfile));
            // Letting go of Delete before the state runs out cancels the deletion.
            c.AddTransition(deleting, profiles, IfNot(Pressed));
            c.AddTransition(deleting, deleted, exitTime: 1f);
            // The menu stays on ProfileDeleted until Delete is released.
            c.AddTransition(deleted, profiles, IfNot(Pressed));
            c.AddTransition(profiles, reset, If(nameof(UIInput.RevengeInput)));
            c.AddTransition(reset, profiles, exitTime: 1f);
        }

        public static void AddToMainMenu(HostAssets assets) => HostGame.Log($"profiles: {List()}");

        private static Say Say(string enter) => Build.Behaviour<Say>(s => s.Enter = enter);

        /// <summary>The profile menu's list: printed on entry, Up/Down selects the profile that DeleteProfile deletes.</summary>
        public sealed class ProfileList : StateMachineBehaviour
        {
            private int _index;

            public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                HostGame.Log($"profile menu: {List()}");
                // Each entry starts again at the first profile.
                Select(animator, 0);
            }

            public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                UIActions ui = UIActions.Instance;
                if (ui.Up || ui.Down)
                {
                    // Down steps +1 and Up steps −1; if both are set, Down wins.
                    Select(animator, _index + (ui.Down ? 1 : -1));
                }
            }

            private void Select(Animator animator, int index)
            {
                var profiles = ProfileManager.Instance.Profiles;
                // The index wraps: with 3 profiles, −1 gives (−1+3)%3 = 2 and 3 gives 6%3 = 0.
                // With no profiles it stays 0.
                _index = profiles.Count == 0 ? 0 : (index + profiles.Count) % profiles.Count;
                var delete = animator.GetComponent<DeleteProfile>();
                // ElementAtOrDefault gives null for an empty list, and HasProfile is then false.
                delete.ActiveProfile = profiles.ElementAtOrDefault(_index);
                animator.SetBool(HasProfile, delete.ActiveProfile != null);
                if (delete.ActiveProfile != null)
                {
                    HostGame.Log($"profile {delete.ActiveProfile.Name} selected");
                }
            }
        }
    }
}
