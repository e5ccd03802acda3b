/*
 * Drives the daily login reward panel on top of the shared DailyRewards singleton. It listens to
 * DailyRewards' initialize and claim events and, while connected, polls the countdown to the next
 * reward each frame. It mirrors DailyRewards' lastReward and availableReward into the claim button
 * and the row of stamp objects. A claim goes out through ClaimPrize and comes back as the prize
 * event to OnClaimPrizeDailyRewards, which turns the reward into item notifications and closes the
 * menu. Debug builds get F7 and F8 shortcuts to advance a day or reset progress.
 */
using System.Collections.Generic;
using UnityEngine;
using NiobiumStudios;

public class Attendance : MonoBehaviour
{
    public static Attendance instance;
    
    public UIButton claimButton;
    public UILabel textTimeDue;

    public GameObject[] stamps;

    /// <summary>
    /// Set when the countdown reaches zero and cleared by ClaimPrize and OnResetClick; UpdateUI
    /// copies it onto claimButton, so the button is clickable only while it is true.
    /// </summary>
    private bool readyToClaim;

    public int lastReward;
    public int availableReward;
    public GameObject readyNotif;
    /// <summary>
    /// Stays false until DailyRewards raises onInitialize without an error; until then Update only
    /// shows the offline message and never checks the timer.
    /// </summary>
    private bool connected;
    private static Dictionary<string, int> bcg;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateUI();
    }

    // Update is called once per frame
    void Update()
    {
        if(connected)
        {
            if (!readyToClaim)
            {
                // Remaining time is the 24-hour window counted from the last claim: lastRewardTime
                // 10:00 and now 20:30 give -10:30 plus 24:00, so 13:30:00 is left.
                System.TimeSpan timeSpan = (DailyRewards.instance.lastRewardTime - DailyRewards.instance.now).Add(new System.TimeSpan(24, 0, 0));

                // Once the window has run out the flag stays set, so this branch runs once and
                // later frames skip the countdown until a claim or reset clears it.
                if (timeSpan.TotalSeconds <= 0)
                {
                    readyToClaim = true;
                    textTimeDue.text = "Your daily reward is Ready to be claimed!";
                    readyNotif.SetActive(true);

                    UpdateUI();
                    return;
                }
                else
                {
                    string timeLeft = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                    textTimeDue.text = string.Format("Next reward in {0}", timeLeft);
                }
            }
        }
        else
        {
            textTimeDue.text = "can't connect to server";
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F7))
        {
            OnAdvanceDayClick();
        }

        if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F8))
        {
            OnResetClick();
        }
    }

    void OnEnable()
    {
        DailyRewards.onClaimPrize += OnClaimPrizeDailyRewards;
        DailyRewards.onInitialize += OnInitialize;
    }

    void OnDisable()
    {
        DailyRewards.onClaimPrize -= OnClaimPrizeDailyRewards;
        DailyRewards.onInitialize -= OnInitialize;
    }

    public void ClaimPrize()
    {
        DailyRewards.instance.ClaimPrize();
        readyToClaim = false;

        readyNotif.SetActive(false);
        UpdateUI();
    }

    void OnInitialize(bool error, string errorMessage)
    {
        SetConnectionStatus(!error);
    }

    /// <summary>
    /// Uses availableReward as read by the latest UpdateUI, not the argument d.
    /// </summary>
    void OnClaimPrizeDailyRewards(int d)
    {
        Reward reward = DailyRewards.instance.GetReward(availableReward);

        BuildReward(reward.unit, reward.reward);

        // When the claimed index is one past the end of the reward list, e.g. 8 with 7 rewards,
        // progress is reset so the cycle starts over.
        if(availableReward - 1 == DailyRewards.instance.rewards.Count)
        {
            OnResetClick();
        }
    }

    void UpdateUI()
    {
        claimButton.isEnabled = readyToClaim;
        DailyRewards.instance.CheckRewards();

        lastReward = DailyRewards.instance.lastReward;
        availableReward = DailyRewards.instance.availableReward;

        // Stamps below lastReward are shown and the rest hidden; lastReward must not exceed
        // stamps.Length or stamps[i] throws.
        for (int i = 0; i < lastReward; i++)
        {
            stamps[i].SetActive(true);
        }

        for (int i = lastReward; i < stamps.Length; i++)
        {
            stamps[i].SetActive(false);
        }
    }

    /// <summary>
    /// Maps a reward id, compared case-insensitively, to entries in the GetItemNotification popup,
    /// then shows it and closes the attendance menu; an unknown id adds nothing but still shows and
    /// closes.
    /// </summary>
    private void BuildReward(string id, int amount)
    {
        GetItemNotification notif = GetItemNotification.instance;

        switch (id.ToLower())
        {
            case ("ruby"):
                notif.AddItem(id, "Ruby", amount, ItemCategory.consume);
                break;

            case ("gold"):
                notif.AddItem(id, "Gold", amount, ItemCategory.consume);
                break;

            case ("voids"):
                BuildSoul(amount);
                break;

            case ("radiant_gem"):
                notif.AddItem(id, "Sapphire Stone", amount, ItemCategory.material);
                break;

            case ("potion2"):
                // Integer division splits the amount evenly and drops the remainder: 5 gives 2 of
                // each potion.
                notif.AddItem("medred", "Red Potion", amount / 2, ItemCategory.consume);
                notif.AddItem("medblue", "Blue Potion", amount / 2, ItemCategory.consume);
                break;

            case ("potion3"):
                notif.AddItem("maxred", "Red Elixir", amount / 2, ItemCategory.consume);
                notif.AddItem("maxblue", "Blue Elixir", amount / 2, ItemCategory.consume);
                break;

            case ("jewels1"):
                // Split three ways the same way: 10 gives 3 of each jewel.
                notif.AddItem("jewel_courage_c", "Red Jewel", amount / 3, ItemCategory.material);
                notif.AddItem("jewel_protection_c", "Orange Jewel", amount / 3, ItemCategory.material);
                notif.AddItem("jewel_endurance_c", "Purple Jewel", amount / 3, ItemCategory.material);
                break;

            case ("jewels3"):
                notif.AddItem("jewel_courage_e", "Red Jewel", amount / 3, ItemCategory.material);
                notif.AddItem("jewel_protection_e", "Orange Jewel", amount / 3, ItemCategory.material);
                notif.AddItem("jewel_endurance_e", "Purple Jewel", amount / 3, ItemCategory.material);
                break;
        }
        
        notif.Show(false);
        MainMenu.instance.CloseAttendance();
    }

    /// <summary>
    /// Grants Void Soul in every case, plus the same amount of Gale Soul once stageProgress is
    /// above 12.
    /// </summary>
    private void BuildSoul(int amt)
    {
        GetItemNotification notif = GetItemNotification.instance;
        int stage = GameDataManager.instance.stageProgress;

        notif.AddItem("voids", "Void Soul", amt, ItemCategory.material);
        if (stage > 12)
        {
            notif.AddItem("wind", "Gale Soul", amt, ItemCategory.material);
        }
    }

    public void OnAdvanceDayClick()
    {
        DailyRewards.instance.now = DailyRewards.instance.now.AddDays(1);
        UpdateUI();
    }

    public void OnAdvanceHourClick()
    {
        DailyRewards.instance.now = DailyRewards.instance.now.AddHours(1);
        UpdateUI();
    }

    public void OnResetClick()
    {
        DailyRewards.instance.Reset();
        // MinValue puts the last claim far in the past, so the next connected Update finds the
        // window elapsed and enables claiming.
        DailyRewards.instance.lastRewardTime = System.DateTime.MinValue;
        readyToClaim = false;
        UpdateUI();
    }

    public void SetConnectionStatus(bool con)
    {
        connected = con;
    }
}
