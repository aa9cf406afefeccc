using System;
using System.IO;
using System.Linq;
using InControl;
using OctaFight.Host;
using UnityEngine;

namespace OctaFight.Tests
{
    /// <summary>Runs the start in-process with its save file in a fresh temporary folder.</summary>
    public abstract class HostTest
    {
        protected HostTest()
        {
            // xUnit makes a new instance for every test, so each test gets its own save file and
            // no coins, profiles or purchases carry over to another test.
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "octafight-tests", Guid.NewGuid() + ".txt");
        }

        /// <summary>Boots, starts a party of bots and runs until the fight starts; the bots are then switched off.</summary>
        protected static PlayerController[] StartFight(HostOptions options)
        {
            HostGame.Boot(options);
            HostGame.StartParty(options);
            HostGame.RunUntil(() => HostGame.UiState == "Fight", 30f);
            PlayerController[] players = PlayerManager.IngamePlayers.ToArray();
            foreach (Bot bot in players.Select(p => p.GetComponent<Bot>()))
            {
                // The bots are switched off so that the test alone moves, throws and kills;
                // otherwise their inputs would change the positions and deaths being checked.
                bot.enabled = false;
            }
            return players;
        }

        /// <summary>Buys the shop items in the menu's shop (BuyShopItem, the C key), their price put in the test's save as coins.</summary>
        protected static void Buy(params string[] items)
        {
            HostGame.Boot(new HostOptions { Command = "menu" });
            ShopItem[] shop = ShopConfig.Reference.BuyableShopItems;
            foreach (ShopItem item in shop.Where(i => items.Contains(i.ItemID)))
            {
                SaveManager.Coins += item.Price;
                UIManager.Instance.Animator.Play("Shop" + Array.IndexOf(shop, item));
                // The condition is never true, so this always runs the full 0.1 s and lets the
                // shop state start before C is pressed.
                HostGame.RunUntil(() => false, 0.1f);
                InputManager.SetKey(Key.C, true);
                // C is held until the item unlocks, for at most 1 s.
                HostGame.RunUntil(() => !ShopConfig.Reference.IsLocked(item.ItemID), 1f);
                InputManager.SetKey(Key.C, false);
                HostGame.RunUntil(() => false, 0.1f);
            }
        }

        protected static void PlaceOnGround(PlayerController player, float x)
        {
            player.Rigidbody.position = new Vector2(x, -3.5f);
            // Without this the player keeps the speed it had before it was moved.
            player.Rigidbody.velocity = Vector2.zero;
        }
    }
}
