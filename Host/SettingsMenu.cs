using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// What the scenes, prefabs and UI controller hold for settings and translation (J12).
    /// </summary>
    public static class SettingsMenu
    {
        /// <summary>Objects of the UI prefab (made inside the prefab scope).</summary>
        public static void AddUi(GameObject ui, HostAssets assets)
        {
        }

        /// <summary>States and transitions of the UI's controller; <paramref name="menu"/> is the main menu state.</summary>
        public static void AddStates(RuntimeAnimatorController controller, HostAssets assets, AnimatorStateDef menu)
        {
        }

        /// <summary>Objects of the MainMenu scene (the menu and online commands).</summary>
        public static void AddToMainMenu(HostAssets assets)
        {
        }

        /// <summary>Objects of every arena scene.</summary>
        public static void AddToArena(HostAssets assets)
        {
        }
    }
}
