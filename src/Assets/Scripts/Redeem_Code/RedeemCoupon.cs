/*
 * Redeems typed coupon codes against a reward list set in the inspector, allowing each code once
 * as tracked in GameDataManager.usedCodes. Start indexes the rewards by coupon text; Redeem looks
 * the text up, rejects used codes, records the new one, queues items on GetItemNotification,
 * closes the redeem menu and saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class RedeemCoupon : MonoBehaviour
{

    /// <summary>
    /// Serializable so the rewards array can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public struct RedeemReward
    {
        /// <summary>
        /// Lookup key, matched exactly against the input text.
        /// </summary>
        public string coupon;
        /// <summary>
        /// "500k" selects the bundle in Redeem; an entry with an empty id never grants anything.
        /// </summary>
        public string id;
        public string name;
        public ItemCategory cat;
        public int amount;
    }

    public UIInput inputText;
    public RedeemReward[] rewards;

    Dictionary<string, RedeemReward> dict = new Dictionary<string, RedeemReward>();

    void Start()
    {
        // Dictionary.Add throws on a duplicate or null coupon, ending the loop so later entries
        // are never indexed and read as invalid.
        for (int i = 0; i < rewards.Length; i++)
        {
            dict.Add(rewards[i].coupon, rewards[i]);
        }
    }

    public void Redeem()
    {
        string txt = inputText.value;
        // A default struct has a null id, which the IsNullOrEmpty check relies on after a failed
        // lookup.
        var data = new RedeemReward();

        try
        {
            // Unknown text throws KeyNotFoundException; the catch shows the message and the id
            // check below then skips granting.
            data = dict[txt];
        }
        catch
        {
            inputText.value = "coupon invalid";
        }
        
        if (!string.IsNullOrEmpty(data.id))
        {
            bool found = false;
            var gm = GameDataManager.instance;
            // Exact, case-sensitive linear scan of every used code.
            foreach (var code in gm.usedCodes)
            {
                if (txt == code)
                {
                    found = true;
                    break;
                }
            }

            if (found)
            {
                inputText.value = "coupon had been used";
            }
            else
            {
                // The code is recorded before granting, and Save runs after usedCodes gains it.
                gm.usedCodes.Add(txt);
                inputText.value = string.Empty;

                switch (data.id)
                {
                    // Gold and ruby take the coupon's own category; every other bundle item is
                    // forced to material.
                    case "500k":

                        GetItemNotification.instance.AddItem("gold", "Gold", 500000, data.cat);
                        GetItemNotification.instance.AddItem("ruby", "Ruby", 50, data.cat);
                        GetItemNotification.instance.AddItem("ironbar", "Iron", 50, ItemCategory.material);
                        GetItemNotification.instance.AddItem("cloth", "Cloth", 50, ItemCategory.material);
                        GetItemNotification.instance.AddItem("silverbar", "Silver", 50, ItemCategory.material);
                        GetItemNotification.instance.AddItem("fabric", "Fabric", 50, ItemCategory.material);
                        GetItemNotification.instance.AddItem("voids", "Void Soul", 25, ItemCategory.material);
                        GetItemNotification.instance.AddItem("wind", "Gale Soul", 25, ItemCategory.material);
                        GetItemNotification.instance.AddItem("jewel_courage_e", "Red Jewel", 5, ItemCategory.material);
                        GetItemNotification.instance.AddItem("jewel_endurance_e", "Purple Jewel", 5, ItemCategory.material);
                        GetItemNotification.instance.AddItem("jewel_protection_e", "Orange Jewel", 5, ItemCategory.material);
                        GetItemNotification.instance.AddItem("radiant_gem", "Sapphire", 10, ItemCategory.material);
                        break;
                    default:
                        GetItemNotification.instance.AddItem(data.id, data.name, data.amount, data.cat);
                        break;

                }

                GetItemNotification.instance.Show(false);
                MainMenu.instance.CloseRedeem();
                gm.Save();
            }
        }
    }
}
