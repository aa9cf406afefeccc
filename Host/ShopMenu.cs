/*
 * Builds the shop part of the UI state machine and logs what happens in it. AddStates adds one
 * looping state per buyable item, each writing its own index into the ItemIndex parameter, plus
 * one Buy state that every item leads into and that leaves for the item state matching ItemIndex.
 * ShopLog, attached by AddUi, stays subscribed to static achievement, buy-end and purchase events
 * for as long as it exists, and polls the UI state each frame to report the shown item. A purchase
 * is reported as bought only when the shop's ItemBought arrives before BuyShopItem.ItemBought for
 * that purchase, because the buy-end handler consumes and clears the flag the purchase event sets.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using static UnityEngine.AnimatorCondition;

namespace OctaFight.Host
{
    /// <summary>Shop and achievements (J11, J14): Lobby -(PauseInput)-> Shop0..ShopN (left/right: ItemIndex)
    /// -(InputNext)-> Buy (BuyShopItem, coin counter) -> the same item; back: Lobby. Prints items, purchases, achievements.</summary>
    public static class ShopMenu
    {
        public const string ItemIndex = "ItemIndex";

        public static void AddUi(GameObject ui, HostAssets assets) => ui.AddComponent<ShopLog>();

        public static void AddStates(RuntimeAnimatorController c, HostAssets assets, AnimatorStateDef menu)
        {
            c.AddInt(ItemIndex);
            AnimatorStateDef lobby = c.GetState("Lobby");
            // Buy is short and does not loop, so its exit-time transitions back to an item state
            // fire right after it plays once.
            AnimatorStateDef buy = c.AddState("Buy", 0.1f, false, Build.Behaviour<BuyShopItem>(b =>
                (b.ShopConfig, b.ItemIndexHash) = (assets.ShopConfig, Animator.StringToHash(b.ItemIndex))))
                .AddEvent(1f, nameof(UIManager.UpdateCoinCount));
            // There must be at least one buyable item: with n = 0 the array is empty and items[0]
            // below throws.
            int n = assets.ShopConfig.BuyableShopItems.Length;
            AnimatorStateDef[] items = Enumerable.Range(0, n).Select(i => c.AddState("Shop" + i, 1f, true,
                Build.Behaviour<AnimationSetInt>(b => (b.ParameterName, b.Value) = (ItemIndex, i)), SettingsMenu.ResetInputs())).ToArray();
            // Entering the shop always starts at the first item, whatever was shown last time.
            c.AddTransition(lobby, items[0], If(nameof(UIInput.PauseInput)));
            for (int i = 0; i < n; i++)
            {
                // The item states form a ring. With n = 3, right from Shop2 goes to (2 + 1) % 3 =
                // 0, and left from Shop0 goes to (0 + 3 - 1) % 3 = 2. Adding n keeps the left
                // operand non-negative, since C# % keeps the sign of the dividend and -1 % 3 would
                // give -1.
                c.AddTransition(items[i], items[(i + 1) % n], If(nameof(UIInput.OnRightInput)));
                c.AddTransition(items[i], items[(i + n - 1) % n], If(nameof(UIInput.OnLeftInput)));
                c.AddTransition(items[i], buy, If(nameof(UIInput.InputNext)));
                c.AddTransition(items[i], lobby, If(nameof(UIInput.BackInput)));
                // One exit-time transition per item, each guarded by ItemIndex == i, so Buy
                // returns to the item that was bought from.
                c.AddTransition(buy, items[i], 1f, AnimatorCondition.Equals(ItemIndex, i));
            }
        }

        private sealed class ShopLog : MonoBehaviour
        {
            /// <summary>
            /// Set by the shop's purchase event and cleared by each buy end, so it only carries a
            /// purchase across to the next OnBuyEnds.
            /// </summary>
            private bool _bought;
            /// <summary>
            /// -1 means no shop state is showing; any other value is the last item index logged.
            /// </summary>
            private int _shown = -1;

            private static ShopConfig Shop => ShopConfig.Reference;

            private void Start()
            {
                // These are static events, so they are subscribed here and removed in OnDestroy;
                // otherwise a destroyed component would still be called.
                SteamUserStats.AchievementSet += OnAchievement;
                BuyShopItem.ItemBought += OnBuyEnds;
                Shop.ItemBought += OnBought;
            }

            private void OnDestroy()
            {
                SteamUserStats.AchievementSet -= OnAchievement;
                BuyShopItem.ItemBought -= OnBuyEnds;
                Shop.ItemBought -= OnBought;
            }

            private static void OnAchievement(string name) => HostGame.Log($"achievement unlocked: {name}");

            private void OnBought() => _bought = true;

            /// <summary>
            /// index is used directly against BuyableShopItems, so it must be a valid item index.
            /// </summary>
            private void OnBuyEnds(int index)
            {
                ShopItem item = Shop.BuyableShopItems[index];
                HostGame.Log(_bought ? $"bought {item.ItemID} for {item.Price} coins" : $"{item.ItemID} not bought");
                // Clearing here keeps one purchase from making a later failed buy read as bought.
                _bought = false;
            }

            private void LateUpdate()
            {
                // ItemIndex is read only while the UI state name starts with "Shop"; outside the
                // shop the value is -1.
                int shown = HostGame.UiState.StartsWith("Shop") ? UIManager.Instance.Animator.GetInteger(ItemIndex) : -1;
                // _shown takes every change, including to -1, but only a non-negative value logs.
                // For example, Lobby to Shop0 logs item 0, going back sets -1 silently, and
                // entering Shop0 again logs it again.
                if (shown != _shown && (_shown = shown) >= 0)
                {
                    ShopItem item = Shop.BuyableShopItems[shown];
                    string state = Shop.IsLocked(item.ItemID) ? "locked" : "unlocked";
                    HostGame.Log($"shop: {item.ItemID}, {item.Price} coins, {state}; coins {UIManager.Instance.CoinCounter.Text.text}");
                }
            }
        }
    }
}
