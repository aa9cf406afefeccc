/*
 * Runs a shop purchase when the state is entered and announces the chosen item when it exits.
 * Entry reads the item index from an int parameter and looks the item up in ShopConfig. If the
 * coins cover the price and the item is still locked, it spends the coins, unlocks the item,
 * grants an achievement, notifies the shared ShopConfig.Reference and sends an analytics event.
 * Exit raises ItemBought with the index whatever the purchase did.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;

public class BuyShopItem : StateMachineBehaviour
{
    public ShopConfig ShopConfig;
    [ReadOnly]
    public string ItemIndex = "ItemIndex";
    [HideInInspector]
    public int ItemIndexHash;

    public static event Action<int> ItemBought;

    public override void OnStateEnter(
        Animator animator,
        AnimatorStateInfo stateInfo,
        int layerIndex
    )
    {
        int itemIndex = animator.GetInteger(ItemIndexHash);
        ShopItem buyableShopItem = ShopConfig.BuyableShopItems[itemIndex];
        // Uses >=, so 100 coins buy a 100-coin item and leave 0, and an item that is already
        // unlocked is never charged again.
        if (SaveManager.Coins >= buyableShopItem.Price && !SaveManager.IsItemUnlocked(buyableShopItem.ItemID))
        {
            SaveManager.Coins -= buyableShopItem.Price;
            SaveManager.UnlockItem(buyableShopItem.ItemID);
            LogHelpers.Log($"Congratulations, item:'{buyableShopItem.ItemID}' unlocked!");
            AchievementHelpers.SetAchievement(Achievement.ShopAddict);
            global::ShopConfig.Reference.OnItemBought();
            AnalyticsEvent.Custom(
                "item_bought",
                new System.Collections.Generic.Dictionary<string, object>
                {
                    {
                        "device_name",
                        SystemInfo.deviceName
                    },
                    {
                        "session_duration",
                        Time.time
                    },
                    {
                        "total_unlocked",
                        SaveManager.UnlockedItemCount()
                    },
                    {
                        "session_count",
                        StatsInfo.SessionCount
                    }
                }
                );
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        // Read again at exit, so it reports the parameter's value at that moment, which is not
        // necessarily the one bought.
        int itemIndex = animator.GetInteger(ItemIndexHash);
        ItemBought?.Invoke(itemIndex);
    }
}
