using System;
using System.Linq;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// The project's physics layers (Tags and Layers settings) and 2D collision matrix (Physics2D settings).
    /// Numbers and names are the game's LayerValue (CatchBox asks LayerMask.GetMask("Platform"); PlayerController and
    /// PlayerPlatform put the player on 11 to pass through platforms and back on 10). Layers 0..5 keep Unity's built-in names.
    /// </summary>
    public static class Layers
    {
        public const int Default = (int)LayerValue.Default;
        public const int IgnoreRaycast = (int)LayerValue.IgnoreRaycast;
        public const int UI = (int)LayerValue.UI;
        public const int CatchBox = (int)LayerValue.CatchBox;
        public const int Platform = (int)LayerValue.Platform;
        public const int Player = (int)LayerValue.Player;
        public const int PlayerGrabbing = (int)LayerValue.PlayerGrabbing;
        public const int PlayerTrigger = (int)LayerValue.PlayerTrigger;
        public const int PhysicsTrigger = (int)LayerValue.PhysicsTrigger;

        /// <summary>Ground and walls (tag them "Ground": PlayerContactAnalyzer finds walls by the tags Ground and Platform).</summary>
        public const int Ground = Default;

        /// <summary>Bombs: no layer of their own in LayerValue, so Default.</summary>
        public const int Bomb = Default;

        /// <summary>What a thrown bomb must not appear inside (PlayerBombThrowing.LayerMask): ground, walls and platforms.</summary>
        public static int SolidMask => (1 << Ground) | (1 << Platform);

        public static void Setup()
        {
            foreach (LayerValue layer in Enum.GetValues(typeof(LayerValue)).Cast<LayerValue>().Where(l => (int)l >= 8))
            {
                LayerMask.SetLayerName((int)layer, layer.ToString());
            }
            for (int a = 0; a < 32; a++)
            {
                for (int b = a; b < 32; b++)
                {
                    Physics2D.IgnoreLayerCollision(a, b, false);
                }
            }
            // a player on PlayerGrabbing goes through platforms (dropping down, jumping up through a LayerSetter, grabbing)
            Physics2D.IgnoreLayerCollision(Platform, PlayerGrabbing);
            // the player's catch box only looks for platforms; player triggers only see players
            CollideOnlyWith(CatchBox, Platform);
            CollideOnlyWith(PlayerTrigger, Player, PlayerGrabbing);
        }

        private static void CollideOnlyWith(int layer, params int[] others)
        {
            for (int other = 0; other < 32; other++)
            {
                Physics2D.IgnoreLayerCollision(layer, other, !others.Contains(other));
            }
        }
    }
}
