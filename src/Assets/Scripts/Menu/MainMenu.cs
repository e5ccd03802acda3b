/*
 * Runs the main menu scene. On start it shows the saved character's model and skill panel, reads
 * the gold and ruby balances into the labels, restores booster and package state, and may open the
 * stage map. After that, button handlers open, close or toggle the menu panels. The status,
 * inventory and skill panels exclude each other through three flags. Opening one of them, the
 * world map or the costume viewer also deactivates the top-right windows. Money moves through
 * CanSpend/Add methods, which update a cached balance, animate the label and forward the change to
 * GameDataManager, while buy and reset windows hold the pending action until it is confirmed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake so other scripts can reach these handlers; if two MainMenu objects exist,
    /// whichever Awake runs last wins.
    /// </summary>
    public static MainMenu instance;

    /// <summary>
    /// Exactly one of these models is activated in Start, based on the saved selection.
    /// </summary>
    [Header("Character Models")]
    public GameObject m_alaster;
    public GameObject m_edna;
    public GameObject m_louisa;
    public GameObject m_soul;

    /// <summary>
    /// Skill panels that pair with the models above; Start activates the one matching the chosen
    /// character.
    /// </summary>
    [Header("Character Skill Window")]
    public GameObject s_alaster;
    public GameObject s_edna;
    public GameObject s_louisa;
    public GameObject s_soul;

    /// <summary>
    /// Set in Start from the active model; level and character checks and the costume toggle read
    /// it. It stays null if the saved name matches none of the four cases.
    /// </summary>
    [HideInInspector]
    public PlayerStatus charRef;

    [Header("Default Menu")]
    public GameObject defaultBtnSet;
    public GameObject topBtnSet;
    public GameObject costumeOfferBtn;
    public GameObject costumeOffer2btn;
    public CostumeSelector costumeViewer;
    public PlayerStatusWindow statusWindow;
    public InventoryGUI inventory;
    public UIWidget skillWindow;
    public PlayerMastery mastery_alaster;
    public PlayerMastery mastery_edna;
    public PlayerMastery mastery_louisa;
    public PlayerMastery mastery_soul;
    /// <summary>
    /// These flags, not the panels' own state, decide which branch each Toggle method takes, so
    /// code that closes a panel directly must also clear its flag.
    /// </summary>
    bool isStatusOpen;
    bool isInventoryOpen;
    bool isSkillOpen;
    /// <summary>
    /// Mastery of the selected character, chosen in Start and reset by ConfirmResetSkill.
    /// </summary>
    PlayerMastery mastery;

    //topright
    [Header("TopRight Menu")]
    public GameObject settings;
    public GameObject prizebox;
    public GameObject attendance;
    public GameObject redeem;
    public GameObject cloudsave;
    public GameObject messageBoard;
    public GameObject boosters;

    [Header("Blacksmith Menu")]
    public BlacksmithMenu blacksmithMenu;
    public ECConversationTrigger bs_Conversation;

    [Header("Merchant Menu")]
    public UILabel merchantText;
    public GameObject consumable;
    public GameObject goldShop;
    public GameObject rubyShop;
    public GameObject packageShop;
    public GameObject merchantParent;
    public GameObject premiums;
    public Animator lea;
    /// <summary>
    /// The Pack methods address this array by fixed positions (0 to 4 and 8 to 11), so it needs at
    /// least twelve entries in that order.
    /// </summary>
    public GameObject[] packageItems;
    bool isConsumableOpen;

    [Header("Stage Select")]
    public GameObject stageSelect;

    //buttons
    [Header("Buttons")]
    public TweenPosition buttons;
    public TweenPosition blacksmith;
    public TweenPosition merchant;
    public CloudSaveHandler cloudsavehandler;
    public UIToggle hideCosu;
    /// <summary>
    /// Mirrors the hideCostume PlayerPrefs value and is flipped by ToggleHideCostume.
    /// </summary>
    bool cosuHidden;

    [Header("Offer")]
    public GameObject costumeOffer;

    /// <summary>
    /// True while the blacksmith or merchant panel is shown; every top-right toggle returns early
    /// while either flag is set.
    /// </summary>
    bool bsMenu;
    bool shopMenu;
    /// <summary>
    /// Becomes true once the map has been opened with a stage preselected, so the automatic
    /// selection in OpenWorldMap happens at most once.
    /// </summary>
    bool mapOpened;

    [Header("Money")]
    public UILabel goldLabel;
    public UILabel rubyLabel;
    public AudioClip spendMoneyClip;
    public AudioClip noMoneyClip;
    AudioSource m_audio;
    GameDataManager gdm;
    /// <summary>
    /// Cached balances, read once in Start and then changed only by the spend and add methods here;
    /// they drive both the affordability checks and the label animation start values.
    /// </summary>
    int tempGold;
    int tempRuby;

    [Header("Notification")]
    public Animator noMoneyNotif;
    public Animator underLevel;
    public Animator fullInven;
    public Animator wrongChara;
    public Animator itemAdded;
    public Animator socketing;

    //timed buff
    GameObject expButton;
    GameObject lootButton;
    GameObject expActivated;
    GameObject lootActivated;
    UILabel expTime;
    UILabel lootTime;

    [Header("Confirmation Window")]
    public GameObject sellingWindow;
    public GameObject resetStatWindow;
    public GameObject resetSkillWindow;
    public GameObject buyingWindow;
    public GameObject cantBuyWindow;
    public GameObject quitPrompt;
    private ShopItem buySource;
    /// <summary>
    /// Pending purchase written by OpenBuyWindow and read by ConfirmBuy, together with buySource; a
    /// second OpenBuyWindow replaces the first one.
    /// </summary>
    private int buyPrice;
    private bool useRuby;

    void Awake()
    {
        // Set in Awake rather than Start so callers that run their own Start can already find the
        // instance.
        instance = this;
    }

    public void OpenCostumeOffer()
    {
        costumeOffer.SetActive(true);
    }

    public void CloseCostumeOffer()
    {
        costumeOffer.SetActive(false);
    }

    /// <summary>
    /// Opening closes the other two panels by calling their toggles. Because their flags are true,
    /// those calls take the close branch, so the toggles never bounce back into each other. It then
    /// deactivates any open top-right window.
    /// </summary>
    public void ToggleStatusWindow()
    {
        if (isStatusOpen)
        {
            statusWindow.CloseStatus();
            isStatusOpen = false;
        }
        else
        {
            statusWindow.OpenStatus();
            if (isInventoryOpen)
                ToggleInventory();
            if (isSkillOpen)
                ToggleSkillWindow();
            if (settings.activeSelf)
                settings.SetActive(false);
            if (prizebox.activeSelf)
                prizebox.SetActive(false);
            if (attendance.activeSelf)
                attendance.SetActive(false);
            if (redeem.activeSelf)
                redeem.SetActive(false);
            if (cloudsave.activeSelf)
                cloudsave.SetActive(false);
            if (messageBoard.activeSelf)
                messageBoard.SetActive(false);
            if (boosters.activeSelf)
                boosters.SetActive(false);
            isStatusOpen = true;

            // At tutorial step 0 the status tutorial conversation plays and tutorial_status is
            // stored. The inventory and skill panels do the same at steps 2 and 1.
            if (GameDataManager.instance.tutorialProgress == 0)
            {
                GameDataManager.instance.PlayConversation("tutorial/status", 0f);
                PlayerPrefs.SetInt("tutorial_status", 1);
            }
        }
    }

    public void ToggleInventory()
    {
        if (isInventoryOpen)
        {
            inventory.CloseInventory();
            isInventoryOpen = false;
        }
        else
        {
            inventory.OpenInventory();
            if (isStatusOpen)
                ToggleStatusWindow();
            if (isSkillOpen)
                ToggleSkillWindow();
            if (settings.activeSelf)
                settings.SetActive(false);
            if (prizebox.activeSelf)
                prizebox.SetActive(false);
            if (attendance.activeSelf)
                attendance.SetActive(false);
            if (redeem.activeSelf)
                redeem.SetActive(false);
            if (cloudsave.activeSelf)
                cloudsave.SetActive(false);
            if (messageBoard.activeSelf)
                messageBoard.SetActive(false);
            if (boosters.activeSelf)
                boosters.SetActive(false);
            isInventoryOpen = true;

            if (GameDataManager.instance.tutorialProgress == 2)
            {
                GameDataManager.instance.PlayConversation("tutorial/inventory", 0f);
                PlayerPrefs.SetInt("tutorial_inventory", 1);
            }
        }
    }

    /// <summary>
    /// The skill panel is shown and hidden through alpha only, so its GameObject stays active while
    /// it looks closed.
    /// </summary>
    public void ToggleSkillWindow()
    {
        if (isSkillOpen)
        {
            skillWindow.alpha = 0.0f;
            isSkillOpen = false;
        }
        else
        {
            skillWindow.alpha = 1.0f;
            if (isStatusOpen)
                ToggleStatusWindow();
            if (isInventoryOpen)
                ToggleInventory();
            if (settings.activeSelf)
                settings.SetActive(false);
            if (prizebox.activeSelf)
                prizebox.SetActive(false);
            if (attendance.activeSelf)
                attendance.SetActive(false);
            if (redeem.activeSelf)
                redeem.SetActive(false);
            if (cloudsave.activeSelf)
                cloudsave.SetActive(false);
            if (messageBoard.activeSelf)
                messageBoard.SetActive(false);
            if (boosters.activeSelf)
                boosters.SetActive(false);
            isSkillOpen = true;

            if (GameDataManager.instance.tutorialProgress == 1)
            {
                GameDataManager.instance.PlayConversation("tutorial/skill", 0f);
                PlayerPrefs.SetInt("tutorial_skill", 1);
            }
        }
    }

    /// <summary>
    /// Closes without checking the flag, so it is safe to call from either state, unlike the
    /// toggle.
    /// </summary>
    public void CloseStatusWindow()
    {
        statusWindow.CloseStatus();
        isStatusOpen = false;
    }

    public void CloseSkillWindow()
    {
        skillWindow.alpha = 0.0f;
        isSkillOpen = false;
    }

    public void CloseInventory()
    {
        inventory.CloseInventory();
        isInventoryOpen = false;
    }

    /// <summary>
    /// Clears every panel and top-right window, then hides both button sets so only the viewer's
    /// own controls remain. CloseCostumeViewer brings them back. The viewer is activated before
    /// OpenViewer runs.
    /// </summary>
    public void OpenCostumeViewer()
    {
        if (isInventoryOpen)
            ToggleInventory();
        if (isStatusOpen)
            ToggleStatusWindow();
        if (isSkillOpen)
            ToggleSkillWindow();
        if (settings.activeSelf)
            settings.SetActive(false);
        if (prizebox.activeSelf)
            prizebox.SetActive(false);
        if (attendance.activeSelf)
            attendance.SetActive(false);
        if (redeem.activeSelf)
            redeem.SetActive(false);
        if (cloudsave.activeSelf)
            cloudsave.SetActive(false);
        if (messageBoard.activeSelf)
            messageBoard.SetActive(false);
        if (boosters.activeSelf)
            boosters.SetActive(false);
        defaultBtnSet.SetActive(false);
        topBtnSet.SetActive(false);
        costumeViewer.gameObject.SetActive(true);
        costumeViewer.OpenViewer();
    }

    public void CloseCostumeViewer()
    {
        costumeViewer.gameObject.SetActive(false);
        defaultBtnSet.SetActive(true);
        topBtnSet.SetActive(true);
    }

    /// <summary>
    /// Clears the top-right windows but leaves the three panel flags as they are. Setting bsMenu
    /// blocks the top-right toggles until HideBlacksmith clears it.
    /// </summary>
    public void ShowBlacksmith()
    {
        if (settings.activeSelf)
            settings.SetActive(false);
        if (prizebox.activeSelf)
            prizebox.SetActive(false);
        if (attendance.activeSelf)
            attendance.SetActive(false);
        if (redeem.activeSelf)
            redeem.SetActive(false);
        if (cloudsave.activeSelf)
            cloudsave.SetActive(false);
        if (messageBoard.activeSelf)
            messageBoard.SetActive(false);
        if (boosters.activeSelf)
            boosters.SetActive(false);
        inventory.OpenWithoutGUI();
        blacksmith.PlayForward();
        bsMenu = true;
    }

    /// <summary>
    /// The blacksmith menu closes its own contents before the slide-out tween plays in reverse.
    /// </summary>
    public void HideBlacksmith()
    {
        blacksmithMenu.CloseBlacksmith();
        blacksmith.PlayReverse();
        bsMenu = false;
    }

    public void ShowMerchant()
    {
        if (settings.activeSelf)
            settings.SetActive(false);
        if (prizebox.activeSelf)
            prizebox.SetActive(false);
        if (attendance.activeSelf)
            attendance.SetActive(false);
        if (redeem.activeSelf)
            redeem.SetActive(false);
        if (cloudsave.activeSelf)
            cloudsave.SetActive(false);
        if (messageBoard.activeSelf)
            messageBoard.SetActive(false);
        if (boosters.activeSelf)
            boosters.SetActive(false);
        merchant.PlayForward();
        shopMenu = true;
        // Invoke looks the method up by name, so renaming AnimateLeaEnter would silently drop this
        // delayed trigger. The 1.3 seconds count from when the slide-in starts.
        Invoke("AnimateLeaEnter", 1.3f);
    }

    /// <summary>
    /// Hides the shop contents and the premium panel before reversing the tween; clearing shopMenu
    /// re-enables the top-right toggles.
    /// </summary>
    public void HideMerchant()
    {
        merchantParent.SetActive(false);
        premiums.SetActive(false);
        merchant.PlayReverse();
        shopMenu = false;
    }

    /// <summary>
    /// Three cases. If the shop frame is inactive, the frame and this tab are shown. If this tab is
    /// already shown, the whole frame is hidden. Otherwise the tab is switched to. The other tabs
    /// are then deactivated in every case. The gold, ruby and package toggles follow the same
    /// pattern.
    /// </summary>
    public void ToggleConsumables()
    {
        if (!merchantParent.activeSelf)
        {
            merchantParent.SetActive(true);
            consumable.SetActive(true);
        }
        else
        {
            if (consumable.activeSelf)
                merchantParent.SetActive(false);
            else
            {
                consumable.SetActive(true);
            }
        }
        merchantText.text = "Consumable Shop";
        if (premiums.activeSelf)
            premiums.SetActive(false);
        if (goldShop.activeSelf)
            goldShop.SetActive(false);
        if (rubyShop.activeSelf)
            rubyShop.SetActive(false);
        if (packageShop.activeSelf)
            packageShop.SetActive(false);
    }

    /// <summary>
    /// Flips the premium panel and deactivates the shop frame and all tabs, so premium and the
    /// regular shops never show together.
    /// </summary>
    public void ToggleSpecialShop()
    {
        premiums.SetActive(!premiums.activeSelf);
        if (merchantParent.activeSelf)
            merchantParent.SetActive(false);
        if (consumable.activeSelf)
            consumable.SetActive(false);
        if (goldShop.activeSelf)
            goldShop.SetActive(false);
        if (rubyShop.activeSelf)
            rubyShop.SetActive(false);
        if (packageShop.activeSelf)
            packageShop.SetActive(false);
    }

    public void ToggleGoldShop()
    {
        if (!merchantParent.activeSelf)
        {
            merchantParent.SetActive(true);
            goldShop.SetActive(true);
        }
        else
        {
            if (goldShop.activeSelf)
                merchantParent.SetActive(false);
            else
            {
                goldShop.SetActive(true);
            }
        }
        merchantText.text = "Special Shop";
        if (premiums.activeSelf)
            premiums.SetActive(false);
        if (consumable.activeSelf)
            consumable.SetActive(false);
        if (rubyShop.activeSelf)
            rubyShop.SetActive(false);
        if (packageShop.activeSelf)
            packageShop.SetActive(false);

    }

    public void ToggleRubyShop()
    {
        if (!merchantParent.activeSelf)
        {
            merchantParent.SetActive(true);
            rubyShop.SetActive(true);
        }
        else
        {
            if (rubyShop.activeSelf)
                merchantParent.SetActive(false);
            else
            {
                rubyShop.SetActive(true);
            }
        }
        merchantText.text = "Ruby Shop";
        if (premiums.activeSelf)
            premiums.SetActive(false);
        if (goldShop.activeSelf)
            goldShop.SetActive(false);
        if (consumable.activeSelf)
            consumable.SetActive(false);
        if (packageShop.activeSelf)
            packageShop.SetActive(false);
    }

    public void TogglePackageShop()
    {
        if (!merchantParent.activeSelf)
        {
            merchantParent.SetActive(true);
            packageShop.SetActive(true);

            // Bought packages are hidden from their saved flags only on this branch, when the
            // frame opens from inactive; switching over from another tab skips the check.
            if (PlayerPrefs.GetInt("louisaUnlock") == 1)
                PackArcherBought();
            if (PlayerPrefs.GetInt("soulUnlock") == 1)
                PackSoulBought();
            if (PlayerPrefs.GetInt("christmasOfferTaken") == 1)
                PackXmasBought();
            if (PlayerPrefs.GetInt("braveOfferTaken") == 1)
                PackBraveBought();
            if (PlayerPrefs.GetInt("lnyOfferTaken") == 1)
                PackLnyBought();

            if (PlayerPrefs.GetInt("dateFemaleTaken") == 1)
                PackDateFemale();
            if (PlayerPrefs.GetInt("dateMaleTaken") == 1)
                PackDateMale();

        }
        else
        {
            if (packageShop.activeSelf)
                merchantParent.SetActive(false);
            else
            {
                packageShop.SetActive(true);
            }
        }
        merchantText.text = "Packages";
        if (rubyShop.activeSelf)
            rubyShop.SetActive(false);
        if (premiums.activeSelf)
            premiums.SetActive(false);
        if (goldShop.activeSelf)
            goldShop.SetActive(false);
        if (consumable.activeSelf)
            consumable.SetActive(false);

    }

    /// <summary>
    /// Expects a child named Buy under premiums whose first child carries the label; it relabels
    /// the button and disables it.
    /// </summary>
    public void PremiumActivated()
    {
        UIButton btn = premiums.transform.Find("Buy").GetComponent<UIButton>();
        UILabel lbl = btn.transform.GetChild(0).GetComponent<UILabel>();
        lbl.text = "Activated";
        btn.isEnabled = false;
    }
    /// <summary>
    /// Hides the package entry at a fixed array position; the other Pack methods below work the
    /// same way with their own indices.
    /// </summary>
    public void PackArcherBought()
    {
        packageItems[0].SetActive(false);
    }

    public void PackSoulBought()
    {
        packageItems[9].SetActive(false);
    }

    public void PackXmasBought()
    {
        packageItems[1].SetActive(false);
    }

    public void PackBraveBought()
    {
        packageItems[2].SetActive(false);
    }

    public void PackLnyBought()
    {
        packageItems[3].SetActive(false);
    }

    /// <summary>
    /// Called after a purchase and also by InitBooster when the double_loot flag is saved. It
    /// relies on the booster widgets InitBooster looked up. TimedBuff is told about the purchase on
    /// every call, including the restore, and the time label shows a dash.
    /// </summary>
    public void PackDoubleLoot()
    {
        packageItems[4].SetActive(false);
        TimedBuff.instance.LootBought();
        lootButton.SetActive(false);
        lootActivated.SetActive(true);
        lootTime.text = "-";
    }

    /// <summary>
    /// Same flow as PackDoubleLoot for the EXP booster, at package index 8.
    /// </summary>
    public void PackExpBooster()
    {
        packageItems[8].SetActive(false);
        TimedBuff.instance.ExpBought();
        expButton.SetActive(false);
        expActivated.SetActive(true);
        expTime.text = "-";
    }

    public void PackDateFemale()
    {
        packageItems[10].SetActive(false);
    }

    public void PackDateMale()
    {
        packageItems[11].SetActive(false);
    }

    public void PackJewelRed()
    {
    }

    public void PackJewelOrange()
    {
    }

    public void PackJewelPurple()
    {
    }

    /// <summary>
    /// Clears all three flags and closes every panel directly instead of through the toggles, then
    /// slides the button set out.
    /// </summary>
    public void HideButtons()
    {
        isSkillOpen = isStatusOpen = isInventoryOpen = false;
        statusWindow.CloseStatus();
        skillWindow.alpha = 0.0f;
        inventory.CloseInventory();
        buttons.PlayForward();
    }

    /// <summary>
    /// Reverses the button tween started by HideButtons.
    /// </summary>
    public void ShowButtons()
    {
        buttons.PlayReverse();
    }

    /// <summary>
    /// Animator triggers; go is also fired on a timer by ShowMerchant.
    /// </summary>
    public void AnimateLeaEnter()
    {
        lea.SetTrigger("go");
    }

    public void AnimateLeaExit()
    {
        lea.SetTrigger("bye");
    }

    /// <summary>
    /// Closes the panels and top-right windows before activating the stage map.
    /// </summary>
    public void OpenWorldMap()
    {
        if (isSkillOpen)
            ToggleSkillWindow();
        if (isStatusOpen)
            ToggleStatusWindow();
        if (isInventoryOpen)
            ToggleInventory();
        if (settings.activeSelf)
            settings.SetActive(false);
        if (prizebox.activeSelf)
            prizebox.SetActive(false);
        if (attendance.activeSelf)
            attendance.SetActive(false);
        if (redeem.activeSelf)
            redeem.SetActive(false);
        if (cloudsave.activeSelf)
            cloudsave.SetActive(false);
        if (messageBoard.activeSelf)
            messageBoard.SetActive(false);
        if (boosters.activeSelf)
            boosters.SetActive(false);
        stageSelect.SetActive(true);

        if (!mapOpened)
        {
            // On the first opening, the stage two below stageProgress is preselected. For example,
            // stageProgress 5 selects index 3. Below 2 nothing is selected and mapOpened stays
            // false, so a later call tries again.
            if (GameDataManager.instance.stageProgress - 2 >= 0)
            {
                StageSelectManager.instance.SelectByIndex(GameDataManager.instance.stageProgress - 2);
                mapOpened = true;
            }
        }
    }

    public void CloseWorldMap()
    {
        stageSelect.SetActive(false);
    }

    /// <summary>
    /// The window passed as src is skipped, so the caller's own toggle afterwards sees its real
    /// state and can close it. Without this exclusion it would always reopen.
    /// </summary>
    void CloseAllWindows(GameObject src)
    {
        if (isSkillOpen)
            ToggleSkillWindow();
        if (isStatusOpen)
            ToggleStatusWindow();
        if (isInventoryOpen)
            ToggleInventory();
        if (settings.activeSelf && src != settings)
            settings.SetActive(false);
        if (attendance.activeSelf && src != attendance)
            attendance.SetActive(false);
        if (prizebox.activeSelf && src != prizebox)
            prizebox.SetActive(false);
        if (redeem.activeSelf && src != redeem)
            redeem.SetActive(false);
        if (cloudsave.activeSelf && src != cloudsave)
            cloudsave.SetActive(false);
        if (messageBoard.activeSelf && src != messageBoard)
            messageBoard.SetActive(false);
        if (boosters.activeSelf && src != boosters)
            boosters.SetActive(false);
    }

    /// <summary>
    /// Statistics are refreshed after the toggle, whether the settings window ended up shown or
    /// hidden.
    /// </summary>
    public void ToggleSetting()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(settings);
        settings.SetActive(!settings.activeSelf);
        settings.GetComponent<StatisticsManager>().Refresh();
    }

    public void CloseSetting()
    {
        settings.SetActive(false);
    }

    public void TogglePrizeBox()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(prizebox);
        prizebox.SetActive(!prizebox.activeSelf);
    }

    public void ClosePrizeBox()
    {
        prizebox.SetActive(false);
    }

    public void ToggleAttendance()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(attendance);
        attendance.SetActive(!attendance.activeSelf);
    }

    public void CloseAttendance()
    {
        attendance.SetActive(false);
    }

    public void ToggleRedeem()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(redeem);
        redeem.SetActive(!redeem.activeSelf);
    }

    public void CloseRedeem()
    {
        redeem.SetActive(false);
    }

    /// <summary>
    /// Opening is handed to cloudsavehandler and happens only while GoogleServiceManager reports a
    /// connection; otherwise the press does nothing. Closing deactivates the window here.
    /// </summary>
    public void ToggleCloudSave()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(cloudsave);
        if (!cloudsave.activeSelf)
        {
            if (GoogleServiceManager.instance.connected)
            {
                cloudsavehandler.OpenSavedGame();
            }
        }
        else
        {
            cloudsave.SetActive(false);
        }
    }

    public void CloseCloudSave()
    {
        cloudsave.SetActive(false);
    }

    public void ToggleMessage()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(messageBoard);
        messageBoard.SetActive(!messageBoard.activeSelf);
    }

    public void CloseMessage()
    {
        messageBoard.SetActive(false);
    }

    /// <summary>
    /// The countdown is started or stopped to match the panel's new visibility after the flip.
    /// </summary>
    public void ToggleBoosters()
    {
        if (bsMenu) return;
        if (shopMenu) return;
        CloseAllWindows(boosters);
        boosters.SetActive(!boosters.activeSelf);

        if (boosters.activeSelf)
        {
            TimedBuff.instance.StartCountDown();
        }
        else
        {
            TimedBuff.instance.StopCountDown();
        }
    }

    public void CloseBoosters()
    {
        boosters.SetActive(false);
    }

    /// <summary>
    /// Runs after every Awake, so GameDataManager.instance and the other singletons used here must
    /// already be set.
    /// </summary>
    void Start()
    {
        m_audio = gameObject.GetComponent<AudioSource>();
        gdm = GameDataManager.instance;
        tempGold = gdm.GetGold();
        tempRuby = gdm.GetRuby();
        goldLabel.text = string.Format("{0:#,0}", tempGold);
        rubyLabel.text = string.Format("{0:#,0}", tempRuby);

        string player;

        // With no saved selection the menu falls back to alaster. ToLower makes the match
        // case-insensitive, so "Edna" still selects edna.
        if (PlayerPrefs.HasKey("selected"))
            player = PlayerPrefs.GetString("selected");
        else
            player = "alaster";

        switch (player.ToLower())
        {
            case "alaster":
                m_alaster.SetActive(true);
                charRef = m_alaster.GetComponent<PlayerStatus>();
                s_alaster.SetActive(true);
                mastery = mastery_alaster;
                break;
            case "edna":
                m_edna.SetActive(true);
                charRef = m_edna.GetComponent<PlayerStatus>();
                s_edna.SetActive(true);
                mastery = mastery_edna;
                break;
            case "louisa":
                m_louisa.SetActive(true);
                charRef = m_louisa.GetComponent<PlayerStatus>();
                s_louisa.SetActive(true);
                mastery = mastery_louisa;
                break;
            case "soul":
                m_soul.SetActive(true);
                charRef = m_soul.GetComponent<PlayerStatus>();
                s_soul.SetActive(true);
                mastery = mastery_soul;
                break;
        }

        // A stored epilogue name means a stage was just left. If its clear story is available, the
        // map opens on that stage and the epilogue path with /clear appended is played.
        string epilogConversation = PlayerPrefs.GetString("stageEpilog");
        if (!string.IsNullOrEmpty(epilogConversation))
        {
            if (GameDataManager.instance.ClearStoryAvailable(PlayerPrefs.GetInt("stageId")))
            {
                stageSelect.SetActive(true);
                mapOpened = true;
                // stageId is 1-based for selection. For example, stageId 3 selects index 2, and a
                // missing or 0 stageId clamps to index 0.
                int idx = PlayerPrefs.GetInt("stageId") - 1;
                if (idx < 0)
                    idx = 0;
                StageSelectManager.instance.SelectByIndex(idx);
                epilogConversation += "/clear";
                gdm.PlayConversation(epilogConversation, 0f);

            }
        }
        else
        {
            // With no epilogue, the map opens on the last stage unless fromStart was set to a
            // nonzero value before this scene loaded.
            if (PlayerPrefs.GetInt("fromStart") == 0)
            {
                stageSelect.SetActive(true);
                mapOpened = true;

                int idx = PlayerPrefs.GetInt("stageId") - 1;
                if (idx < 0)
                    idx = 0;
                StageSelectManager.instance.SelectByIndex(idx);
            }
        }

        if (PlayerPrefs.GetInt("braveOfferTaken") == 1)
        {
            costumeOfferBtn.SetActive(false);
        }
        if (PlayerPrefs.GetInt("lnyOfferTaken") == 1)
        {
            costumeOffer2btn.SetActive(false);
        }
        // Reset after being read, so the next return to this scene opens the map unless something
        // sets fromStart again.
        PlayerPrefs.SetInt("fromStart", 0);
        gdm.InitializeStage();
        GearChangeManager.instance.ResetColor();

        // The key is created as 0 on first run, so the comparison below starts from "shown".
        if (!PlayerPrefs.HasKey("hideCostume"))
            PlayerPrefs.SetInt("hideCostume", 0);
        cosuHidden = PlayerPrefs.GetInt("hideCostume") == 1;
        // Sets the toggle's initial state without invoking ToggleHideCostume.
        hideCosu.startsActive = cosuHidden;

        // Runs last because it may call the Pack booster methods, which need TimedBuff and the
        // looked-up widgets.
        InitBooster();

    }

    void Update()
    {
        // Escape also receives the Android back button in Unity, so either opens the quit prompt.
        if (Input.GetKeyDown(KeyCode.Escape))
            OpenQuitPrompt();
    }

    /// <summary>
    /// Checks and spends in one call: true means the gold is already gone. For example, with 500
    /// gold, 600 fails with the no-money sound and notification, while 500 succeeds and leaves 0.
    /// </summary>
    public bool CanSpendGold(int amount)
    {
        if (tempGold - amount < 0)
        {
            if (noMoneyClip)
                m_audio.PlayOneShot(noMoneyClip);
            if (noMoneyNotif)
            {
                if (!noMoneyNotif.gameObject.activeSelf)
                    noMoneyNotif.gameObject.SetActive(true);
                noMoneyNotif.SetTrigger("go");
            }
            return false;
        }
        // The animation starts from the old cached value before the cache and GameDataManager are
        // reduced.
        AnimateGold(tempGold, tempGold - amount);
        tempGold -= amount;
        gdm.UseGold(amount);

        return true;
    }

    /// <summary>
    /// Same check-and-deduct rule as CanSpendGold, applied to rubies.
    /// </summary>
    public bool CanSpendRuby(int amount)
    {
        if (tempRuby - amount < 0)
        {
            if (noMoneyClip)
                m_audio.PlayOneShot(noMoneyClip);
            if (noMoneyNotif)
            {
                if (!noMoneyNotif.gameObject.activeSelf)
                    noMoneyNotif.gameObject.SetActive(true);
                noMoneyNotif.SetTrigger("go");
            }
            return false;
        }
        AnimateRuby(tempRuby, tempRuby - amount);
        tempRuby -= amount;
        gdm.UseRuby(amount);
        return true;
    }

    /// <summary>
    /// Adds without any limit check and plays the spend-money clip as feedback.
    /// </summary>
    public void AddGold(int amount)
    {
        if (spendMoneyClip)
            m_audio.PlayOneShot(spendMoneyClip);
        AnimateGold(tempGold, tempGold + amount);
        tempGold += amount;
        gdm.AddGold(amount);
    }

    public void AddRuby(int amount)
    {
        if (spendMoneyClip)
            m_audio.PlayOneShot(spendMoneyClip);
        AnimateRuby(tempRuby, tempRuby + amount);
        tempRuby += amount;
        gdm.AddRuby(amount);
    }

    /// <summary>
    /// Tweens the label from the old to the new amount over one second. iTween calls
    /// UpdateGoldLabel by name on each update, so that method must keep its name.
    /// </summary>
    void AnimateGold(int from, int to)
    {
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 1.0f,
            "onupdate", "UpdateGoldLabel"));
    }

    /// <summary>
    /// The #,0 format groups thousands and shows 0 for zero. For example, 1234567 becomes 1,234,567
    /// where the culture groups with commas.
    /// </summary>
    void UpdateGoldLabel(int val)
    {
        goldLabel.text = string.Format("{0:#,0}", val);
    }

    void AnimateRuby(int from, int to)
    {
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", 1.0f,
            "onupdate", "UpdateRubyLabel"));
    }

    void UpdateRubyLabel(int val)
    {
        rubyLabel.text = string.Format("{0:#,0}", val);
    }

    /// <summary>
    /// Equal level passes. For example, level 10 against requirement 12 fails, while 12 against 12
    /// passes. notify decides whether the sound and under-level notification play.
    /// </summary>
    public bool LevelRequirementPassed(int eqLevel, bool notify)
    {
        if (charRef.level < eqLevel)
        {
            if (notify)
            {
                if (noMoneyClip)
                    m_audio.PlayOneShot(noMoneyClip);
                if (underLevel)
                {
                    if (!underLevel.gameObject.activeSelf)
                        underLevel.gameObject.SetActive(true);
                    underLevel.SetTrigger("go");
                }
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike the level check, a mismatch always plays the sound and shows the wrong-character
    /// notification.
    /// </summary>
    public bool CharacterRequirementPassed(Character eqChara)
    {
        if (charRef.character != eqChara)
        {
            if (noMoneyClip)
                m_audio.PlayOneShot(noMoneyClip);
            if (wrongChara)
            {
                if (!wrongChara.gameObject.activeSelf)
                    wrongChara.gameObject.SetActive(true);
                wrongChara.SetTrigger("go");
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// The notification object is activated first if needed so its animator can receive the go
    /// trigger.
    /// </summary>
    public void InventoryFull()
    {
        if (fullInven)
        {
            if (!fullInven.gameObject.activeSelf)
                fullInven.gameObject.SetActive(true);
            fullInven.SetTrigger("go");
        }
    }

    /// <summary>
    /// Same activate-then-trigger pattern as the other notifications.
    /// </summary>
    public void OpenSocketing()
    {
        if (!socketing.gameObject.activeSelf)
            socketing.gameObject.SetActive(true);
        socketing.SetTrigger("go");
    }


    /// <summary>
    /// Looks up the booster widgets by fixed child paths under boosters, so renaming those children
    /// breaks the lookups. Boosters already bought, as saved in more_exp and double_loot, are then
    /// restored.
    /// </summary>
    void InitBooster()
    {
        expButton = boosters.transform.Find("EXP/ButtonClaim").gameObject;
        expTime = boosters.transform.Find("EXP/Time/time").GetComponent<UILabel>();
        expActivated = boosters.transform.Find("EXP/Activated").gameObject;

        lootButton = boosters.transform.Find("LOOT/ButtonClaim").gameObject;
        lootTime = boosters.transform.Find("LOOT/Time/time").GetComponent<UILabel>();
        lootActivated = boosters.transform.Find("LOOT/Activated").gameObject;

        if (PlayerPrefs.GetInt("more_exp") == 1)
            PackExpBooster();
        if (PlayerPrefs.GetInt("double_loot") == 1)
            PackDoubleLoot();
    }

    /// <summary>
    /// Only forwards to AdManager; the buff itself starts through ActivateExpBooster.
    /// </summary>
    public void BtnExpBooster()
    {
        AdManager.instance.ExpBooster();
    }

    public void BtnLootBooster()
    {
        AdManager.instance.LootBooster();
    }

    public void ActivateExpBooster()
    {
        TimedBuff.instance.ActivateEXP();
    }

    public void ActivateLootBooster()
    {
        TimedBuff.instance.ActivateLoot();
    }

    /// <summary>
    /// Writes caller-formatted text straight into the label; the Pack methods put a dash here once
    /// a booster is bought.
    /// </summary>
    public void DrawExpTime(string text)
    {
        expTime.text = text;
    }

    public void DrawLootTime(string text)
    {
        lootTime.text = text;
    }

    /// <summary>
    /// The sale is confirmed in the inventory before the window closes.
    /// </summary>
    public void YesButton()
    {
        inventory.SellConfirm();
        CancelSell();
    }

    public void OpenSellWindow()
    {
        sellingWindow.SetActive(true);
    }

    public void CancelSell()
    {
        sellingWindow.SetActive(false);
    }

    /// <summary>
    /// The spend happens inside CanSpendRuby or CanSpendGold, so the item is delivered only after
    /// payment. The window closes either way, and a failed payment shows the no-money notification.
    /// </summary>
    public void ConfirmBuy()
    {
        bool canBuy = false;
        if (useRuby)
        {
            if (CanSpendRuby(buyPrice))
                canBuy = true;
        }
        else
        {
            if (CanSpendGold(buyPrice))
                canBuy = true;
        }
        if (canBuy)
            buySource.ConfirmBuy();

        CancelBuy();
    }

    /// <summary>
    /// Stores the pending purchase for ConfirmBuy and builds the prompt text. A gold price of 25000
    /// shows as 25,000, while a ruby price is printed without grouping.
    /// </summary>
    public void OpenBuyWindow(string itemName, int itemPrice, bool isRuby, ShopItem source)
    {
        buySource = source;
        buyPrice = itemPrice;
        useRuby = isRuby;
        string priceString;
        if (isRuby)
            priceString = itemPrice.ToString();
        else
            priceString = string.Format("{0:#,0}", itemPrice);

        // Bracketed hex tags are NGUI label color markup; [-] in the currency suffix closes the
        // color opened here.
        string textColor = isRuby ? "[ff0055]" : "[ffff00]";
        string textcurrency = isRuby ? " Ruby[-]?" : " Golds[-]?";

        UILabel lbl = buyingWindow.transform.Find("Sprite/Label").GetComponent<UILabel>();
        lbl.text = "Buying [ffff00]" + itemName + "[-] for " + textColor + priceString + textcurrency;

        buyingWindow.SetActive(true);
    }

    public void CancelBuy()
    {
        buyingWindow.SetActive(false);
    }

    /// <summary>
    /// The price in this text must match the 10 rubies charged in ConfirmResetStat.
    /// </summary>
    public void OpenResetStatWindow()
    {
        string priceString = "10";
        string text1 = "You need [ff0055]";
        string text2 = " Ruby[-] to reset\nstatus attributes. Proceed?";
        UILabel lbl = resetStatWindow.transform.Find("Sprite/Label").GetComponent<UILabel>();
        lbl.text = text1 + priceString + text2;

        resetStatWindow.SetActive(true);
    }

    public void CancelResetStat()
    {
        resetStatWindow.SetActive(false);
    }

    /// <summary>
    /// If rubies are short, the window stays open and the stats are left unchanged.
    /// </summary>
    public void ConfirmResetStat()
    {
        if (CanSpendRuby(10))
        {
            statusWindow.Reset();
            CancelResetStat();
        }
    }

    /// <summary>
    /// The price in this text must match the 20 rubies charged in ConfirmResetSkill.
    /// </summary>
    public void OpenResetSkillWindow()
    {
        string priceString = "20";
        string text1 = "You need [ff0055]";
        string text2 = " Ruby[-] to reset\nmastery points. Proceed?";
        UILabel lbl = resetSkillWindow.transform.Find("Sprite/Label").GetComponent<UILabel>();
        lbl.text = text1 + priceString + text2;

        resetSkillWindow.SetActive(true);
    }

    public void CancelResetSkill()
    {
        resetSkillWindow.SetActive(false);
    }

    /// <summary>
    /// Resets the mastery chosen in Start; the window stays open if the spend fails.
    /// </summary>
    public void ConfirmResetSkill()
    {
        if (CanSpendRuby(20))
        {
            mastery.ResetMasteryPoint();
            CancelResetSkill();
        }
    }

    public void OpenCantBuyMore()
    {
        cantBuyWindow.SetActive(true);
    }

    public void CloseCantBuyMore()
    {
        cantBuyWindow.SetActive(false);
    }

    public void OpenQuitPrompt()
    {
        quitPrompt.SetActive(true);
    }

    public void CloseQuitPrompt()
    {
        quitPrompt.SetActive(false);
    }

    /// <summary>
    /// Application.Quit has no effect in the editor and ends the player in a build.
    /// </summary>
    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Unlike AddGold, this does not check that the clip is assigned.
    /// </summary>
    public void PlaySpendMoneyClip()
    {
        m_audio.PlayOneShot(spendMoneyClip);
    }

    /// <summary>
    /// Loads by scene name, so the characters scene must be in the build settings.
    /// </summary>
    public void CharacterSelect()
    {
        SceneManager.LoadScene("characters");
    }

    /// <summary>
    /// The new state is saved before the costume is reapplied, so the GearChanger on the current
    /// character can read it.
    /// </summary>
    public void ToggleHideCostume()
    {
        cosuHidden = !cosuHidden;
        PlayerPrefs.SetInt("hideCostume", cosuHidden ? 1 : 0);
        instance.charRef.GetComponent<GearChanger>().ChangeCostume();

    }
}
