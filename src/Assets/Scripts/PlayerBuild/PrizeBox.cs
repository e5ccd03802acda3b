/*
 * Drives a timed prize box panel whose single button either claims the reward when the
 * TimedRewards timer says it is due or otherwise offers an ad to shorten the wait. TimedRewards
 * events set canClaim and the connection flag, and Update redraws the countdown text each frame.
 * The AdCheck coroutine polls ad availability once a second and switches the button caption,
 * enabled state and ad badge. BuildRewards and AddRandomItem roll item ids, tiers and amounts with
 * the small picker helpers and queue them on GetItemNotification.
 */
using NiobiumStudios;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrizeBox : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the last PrizeBox to wake is the one other code reaches.
    /// </summary>
    public static PrizeBox instance;

    public GameObject prizeBoxWindow;
    public UIButton buttonClaim;
    public UILabel textInfo;

    public GameObject readyNotif;
    public GameObject adsReadyNotif;
    /// <summary>
    /// Number of one-second AdCheck polls with an ad loaded before the ad offer returns;
    /// ClaimReward resets interval to this after each ad.
    /// </summary>
    public int adsInterval;
    /// <summary>
    /// Remaining polls; it only counts down while an ad is ready and no prize is claimable.
    /// </summary>
    int interval;
    UILabel claimTxt;
    GetItemNotification notif;

    /// <summary>
    /// canClaim is set by OnCanClaim and cleared on claim; canAdvance is set when interval reaches
    /// zero and cleared when an ad is used.
    /// </summary>
    bool canClaim;
    bool canAdvance;
    bool adsReady;
    bool connected;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // All caption changes below go through this label on the button's first child.
        claimTxt = buttonClaim.transform.GetChild(0).GetComponent<UILabel>();
        notif = GetItemNotification.instance;

        // A stored "adBoxReady" of 1 starts the countdown at one, so canAdvance turns on at the
        // first ready poll and the offer shows on the next; any other value waits the full
        // adsInterval.
        interval = PlayerPrefs.GetInt("adBoxReady") == 1 ? 1 : adsInterval;

        // Only matters when adsInterval is below 1: with adsInterval 0 and the flag set, interval
        // 1 is cut to 0.
        if (interval > adsInterval)
        {
            interval = adsInterval;
        }

        StartCoroutine(AdCheck());
    }

    IEnumerator AdCheck()
    {
        // A claimable prize takes precedence over every ad state checked here.
        while (true)
        {
            yield return new WaitForSeconds(1);

            adsReady = AdManager.instance.IsReady();

            if (!canClaim)
            {
                // With no ad loaded, continue skips the decrement, so the countdown pauses.
                if (!adsReady)
                {
                    claimTxt.text = "Ads unavailable. Check connection or come again tomorrow.";
                    buttonClaim.isEnabled = false;
                    continue;
                }

                if (canAdvance)
                {
                    if (!adsReadyNotif.activeSelf) adsReadyNotif.SetActive(true);
                    claimTxt.text = "Advance 1 Hour (Ads)";
                    buttonClaim.isEnabled = true;
                }
                else
                {
                    claimTxt.text = "Ads not ready";
                    // Example: adsInterval 30 needs thirty ready polls, about thirty seconds,
                    // before canAdvance; polls without an ad do not count.
                    interval--;

                    if (interval <= 0)
                        canAdvance = true;

                    if (adsReadyNotif.activeSelf) adsReadyNotif.SetActive(false);
                    buttonClaim.isEnabled = false;
                }
            }
            else
            {
                // The caption was already set to "Claim" by OnCanClaim.
                buttonClaim.isEnabled = true;
            }


        }
    }

    void Update()
    {
        // connected starts false and is only changed by SetConnectionStatus, so the error text
        // shows until TimedRewards reports initialization.
        if (connected)
        {
            if (canClaim)
            {
                textInfo.text = "Ready to Claim!";
            }
            else
            {
                var ts = DailyRewardsCore<TimedRewards>.instance.timer;
                // At zero or below the previous text stays; 1h 5m 9s shows as "01:05:09".
                if (ts.TotalSeconds > 0)
                    textInfo.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
            }
        }
        else
        {
            textInfo.text = "can't connect to server";
        }

    }

    void OnEnable()
    {
        // Pairing these with the removals in OnDisable keeps the static events from calling into a
        // disabled or destroyed box.
        TimedRewards.onClaimPrize += OnClaimPrizeTimedRewards;
        TimedRewards.onCanClaim += OnCanClaim;
        TimedRewards.onInitialize += OnInitialize;
    }

    void OnDisable()
    {
        TimedRewards.onClaimPrize -= OnClaimPrizeTimedRewards;
        TimedRewards.onCanClaim -= OnCanClaim;
        TimedRewards.onInitialize -= OnInitialize;
    }

    void OnInitialize(bool error, string errorMessage)
    {
        SetConnectionStatus(!error);
    }

    /// <summary>
    /// Switches the button from ad mode to claim mode and shows the ready badge.
    /// </summary>
    void OnCanClaim()
    {
        canClaim = true;
        claimTxt.text = "Claim";
        buttonClaim.isEnabled = true;
        readyNotif.SetActive(true);
    }

    public void OnClaimPrizeTimedRewards(int index)
    {
    }

    public void AdvanceOneHour()
    {
        // Passes 1 to the rewards core's ReduceTimer; Update reads its countdown from the same
        // core's timer.
        DailyRewardsCore<TimedRewards>.instance.ReduceTimer(1);
    }

    /// <summary>
    /// Single button handler; the branch depends on canClaim at click time.
    /// </summary>
    public void ClaimReward()
    {
        // Ad path: disables the button and restarts the countdown before handing off to AdManager;
        // writing 0 to "adBoxReady" makes a restart wait the full interval.
        if (!canClaim)
        {
            buttonClaim.isEnabled = false;
            adsReadyNotif.SetActive(false);
            canAdvance = false;
            interval = adsInterval;
            PlayerPrefs.SetInt("adBoxReady", 0);
            AdManager.instance.AdvanceOneHour();
        }
        else
        {
            // Claim path: claims index 0 in the core, returns the button to ad mode, moves the
            // camera and closes the window.
            DailyRewardsCore<TimedRewards>.instance.ClaimReward(0);
            canClaim = false;
            readyNotif.SetActive(false);
            claimTxt.text = "Advance 1 Hour (Ads)";
            MouseOrbit.instance.GoToPrizeBox();
            prizeBoxWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Queues five rewards, then shows them: ruby, gold, a potion, an upgrade gem and a jewel.
    /// Integer Random.Range excludes its upper bound, so ruby is 2–5.
    /// </summary>
    public void BuildRewards()
    {
        var notif = GetItemNotification.instance;
        var inv = InventoryManager.instance;

        notif.AddItem("ruby", "Ruby", Random.Range(2, 6), ItemCategory.consume);
        // Example: level 4 with a roll of 1200 gives 4800 gold.
        notif.AddItem("gold", "Gold", Random.Range(1000, 1500) * MainMenu.instance.charRef.level, ItemCategory.consume);

        int tier = 0;
        int amount = 0;
        string id = string.Empty;
        string name = string.Empty;

        tier = GetRandomTier();
        id = GetPotion(tier);
        name = inv.consumeDatabase.GetItem(id).m_name;
        amount = GetAmount(tier);
        notif.AddItem(id, name, amount, ItemCategory.consume);

        tier = GetRandomTier();
        id = GetUpgrader(tier);
        name = inv.materialDatabase.GetItem(id).m_name;

        // A tier 1 gem gives a flat 15; tier 2 gives 2–3 and tier 3 gives 1–2.
        if (tier == 1) amount = 15;
        else amount = GetAmount(tier);
        notif.AddItem(id, name, amount, ItemCategory.material);

        id = "jewel_";

        int rand = Random.Range(0, 3);

        if (rand == 0) id += "courage";
        else if (rand == 1) id += "protection";
        else id += "endurance";

        tier = GetRandomTier();

        // Lifting tier 1 to 2 makes the jewel "_r" 80% of the time and "_e" 20%.
        if (tier == 1) tier = 2;

        if (tier == 1) id += "_c";
        else if (tier == 2) id += "_r";
        else id += "_e";

        // The built jewel id must exist in the material database, since its name is read from
        // there.
        notif.AddItem(id, inv.materialDatabase.GetItem(id).m_name, GetAmount(tier), ItemCategory.material);

        notif.Show(true);

    }

    /// <summary>
    /// Rolls one item from a weighted table and queues it without showing; it uses the notif field
    /// from Start, so it must run after Start.
    /// </summary>
    void AddRandomItem()
    {
        var inv = InventoryManager.instance;

        string id = string.Empty;
        ItemCategory cat = ItemCategory.consume;
        int amount = 0;

        // Bands over 0–100: ruby 5%, gold 25%, soul 5%, potions 20/10/5% by tier, gems 15/10/5% by
        // tier. Example: 62.4 lands in (55, 65], giving one tier 2 potion.
        float rand = Random.Range(0.0f, 100.0f);
        if (rand <= 5.0f)
        {
            id = "ruby"; cat = ItemCategory.consume; amount = 1;
        }
        else if (rand > 5.0f && rand <= 30.0f)
        {
            id = "gold"; cat = ItemCategory.consume; amount = Random.Range(100, 300) * MainMenu.instance.charRef.level;
        }
        else if (rand > 30 && rand <= 35.0f)
        {
            id = GetSoul(); cat = ItemCategory.material; amount = Random.Range(2, 6);
        }
        else if (rand > 35.0f && rand <= 55.0f)
        {
            id = GetPotion(1); cat = ItemCategory.consume; amount = Random.Range(1, 3);
        }
        else if (rand > 55.0f && rand <= 65.0f)
        {
            id = GetPotion(2); cat = ItemCategory.consume; amount = 1;
        }
        else if (rand > 65.0f && rand <= 70.0f)
        {
            id = GetPotion(3); cat = ItemCategory.consume; amount = 1;
        }
        else if (rand > 70.0f && rand <= 85.0f)
        {
            id = GetUpgrader(1); cat = ItemCategory.material; amount = Random.Range(1, 4);
        }
        else if (rand > 85.0f && rand <= 95.0f)
        {
            id = GetUpgrader(2); cat = ItemCategory.material; amount = Random.Range(1, 3);
        }
        else if (rand > 95.0f && rand <= 100.0f)
        {
            id = GetUpgrader(3); cat = ItemCategory.material; amount = 1;
        }

        string name = string.Empty;

        // Ruby and gold have fixed names; other ids are looked up in the database matching their
        // category.
        if (id == "ruby") name = "Ruby";
        else if (id == "gold") name = "Gold";
        else
        {
            switch (cat)
            {
                case ItemCategory.consume:
                    name = inv.consumeDatabase.GetItem(id).m_name;
                    break;
                case ItemCategory.material:
                    name = inv.materialDatabase.GetItem(id).m_name;
                    break;
            }
        }

        notif.AddItem(id, name, amount, cat);
    }

    /// <summary>
    /// Example: stageProgress 12 gives "voids", 13 gives "wind".
    /// </summary>
    string GetSoul()
    {
        string s = string.Empty;
        int stage = GameDataManager.instance.stageProgress;
        if (stage > 12) s = "wind";
        else s = "voids";

        return s;
    }

    /// <summary>
    /// Random.Range(0, 2) yields 0 or 1, a coin flip between the tier's pair; a tier outside 1–3
    /// returns an empty string.
    /// </summary>
    string GetPotion(int tier)
    {
        string s = string.Empty;
        int rand = Random.Range(0, 2);
        bool b = rand == 0 ? true : false;
        switch (tier)
        {
            case 1: s = b ? "meat" : "apple";
                break;
            case 2: s = b ? "medred" : "medblue";
                break;
            case 3: s = b ? "maxred" : "maxblue";
                break;
        }

        return s;
    }

    /// <summary>
    /// A tier outside 1–3 returns an empty string.
    /// </summary>
    string GetUpgrader(int tier)
    {
        string s = string.Empty;
        switch (tier)
        {
            case 1: s = "dull_gem";
                break;
            case 2: s = "shining_gem";
                break;
            case 3: s = "radiant_gem";
                break;
        }

        return s;
    }

    /// <summary>
    /// Rolls 0–39 give tier 1 (40%), 40–79 tier 2 (40%), 80–99 tier 3 (20%).
    /// </summary>
    int GetRandomTier()
    {
        int rand = Random.Range(0, 100);
        if (rand >= 0 && rand < 40) return 1;
        if (rand >= 40 && rand < 80) return 2;
        return 3;
    }

    /// <summary>
    /// An unmatched tier returns 0.
    /// </summary>
    int GetAmount(int tier)
    {
        int amount = 0;
        switch (tier)
        {
            case 1: amount = Random.Range(3, 5);
                break;
            case 2: amount = Random.Range(2, 4);
                break;
            case 3: amount = Random.Range(1, 3);
                break;
        }

        return amount;
    }

    public void SetConnectionStatus(bool con)
    {
        connected = con;
    }
}
