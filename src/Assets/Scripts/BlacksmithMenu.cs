/*
 * Runs a blacksmith window with five modes (upgrade, appraise, dismantle, craft and socket) over
 * the player's four equipped items and the inventory equipment list. The Open* navigation methods
 * set selectedMenu, build the UI references on first open through OpenBlacksmith's Init* calls,
 * and reset the inspectors. Item buttons then call Inspect, which stores the chosen Equipment in
 * selected and selectedIndex and routes it to the inspector for the current mode. Action methods
 * check gold through MainMenu.CanSpendGold, play an effect or the anvil animation, and finish in a
 * callback (UpgradeDone, AppraiseDone, DismantleDone, SocketingDone, CraftingDone) that writes
 * changes to PlayerEquip or InventoryManager and redraws. The shared cost field carries the price
 * shown by the last inspection into the action, and the isDismantling and isAppraising flags block
 * new selections and mode changes while an effect is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlacksmithMenu : MonoBehaviour
{
    /// <summary>
    /// Supplies the four equipped items; rerolls, socketing and Save for equipped gear go through
    /// it.
    /// </summary>
    public PlayerEquip playerEquipReference;
    /// <summary>
    /// Inventory GUI used for the equipment list, option labels, jewel icons, and material add,
    /// delete and refresh.
    /// </summary>
    public InventoryGUI inventoryReference;
    /// <summary>
    /// Receives this menu in StartAnvil for upgrade and craft animations.
    /// </summary>
    public Anvil anvil;
    /// <summary>
    /// Price of the pending action. The latest upgrade, appraisal or dismantle inspection sets it,
    /// and so does BlueprintSelect; it is floored to an int before the gold check.
    /// </summary>
    private float cost;
    /// <summary>
    /// Appraisal price before lock multipliers, kept so GetAppraisalCost can recompute cost
    /// whenever a lock is toggled.
    /// </summary>
    private float tempCost;
    public UIScrollView scrollView;
    public GameObject dismantleNotif;
    public GameObject bulkDismantleNotif;
    /// <summary>
    /// Added to this GameObject at runtime in InitUniversal rather than assigned in the inspector.
    /// </summary>
    private AudioSource m_audio;

    /// <summary>
    /// Current mode. closed means the window is hidden, and the next Open* call rebuilds through
    /// OpenBlacksmith.
    /// </summary>
    private Blacksmith selectedMenu = Blacksmith.closed;
    private UILabel windowTitle;
    /// <summary>
    /// Cached InventoryManager singleton, set once in InitUniversal.
    /// </summary>
    private InventoryManager im;

    /// <summary>
    /// Buttons for the four equipped slots, found under "equip/" on first open.
    /// </summary>
    private BlacksmithItemButton t_armor;
    private BlacksmithItemButton t_glove;
    private BlacksmithItemButton t_shoes;
    private BlacksmithItemButton t_weapon;
    /// <summary>
    /// Equipped items read by RefreshEquip. Inspect(EquipmentType) selects one of these objects
    /// directly, so changing selected changes them too.
    /// </summary>
    private Equipment armor;
    private Equipment glove;
    private Equipment shoes;
    private Equipment weapon;

    public Transform inventoryTable;
    /// <summary>
    /// One button per child of inventoryTable; button e shows eq[e] in RefreshInventory.
    /// </summary>
    private BlacksmithItemButton[] blacksmithItems;

    /// <summary>
    /// Inventory equipment list from inventoryReference. Inspect(int) indexes into it, and
    /// AppraiseDone and SocketingDone replace entries in it with freshly deserialized copies.
    /// </summary>
    private List<Equipment> eq;

    /// <summary>
    /// Item under inspection. selectedIndex is its position in eq and is meaningful only when
    /// inspectingEquipped is false.
    /// </summary>
    private Equipment selected;
    private int selectedIndex;

    /// <summary>
    /// Panels for the four inspectors and the item lists; ResetAllWindow hides them and the Open*
    /// methods re-show the relevant ones.
    /// </summary>
    [Header("inspector")]
    public Transform upgradeInspector;
    public Transform dismantleInspector;
    public Transform craftingInspector;
    public Transform socketingInspector;
    public GameObject equip;
    public GameObject invetory;
    public GameObject blueprint;

    /// <summary>
    /// Buttons and labels found by path under upgradeInspector in InitUpgradeViewer.
    /// </summary>
    private GameObject btnUpgrade;
    private GameObject btnAppraise;
    private GameObject maxUpgrade;
    private GameObject btnDismantle;
    private GameObject btnCraft;
    private GameObject btnSocket;

    [Header("appraisal")]
    public UISprite appraiseFlash;
    public AudioClip appraiseStart;
    public AudioClip appraiseDone;
    public ParticleSystem appraiseStartFx;
    public ParticleSystem appraiseDoneFx;
    /// <summary>
    /// Lock toggles for the three sub-options. The bool flags go to the reroll as an array in A, B,
    /// C order.
    /// </summary>
    public UILabel btnLock_subA;
    public UILabel btnLock_subB;
    public UILabel btnLock_subC;
    public bool locked_subA;
    public bool locked_subB;
    public bool locked_subC;
    /// <summary>
    /// Three lock icons matching sub-options A, B and C by index.
    /// </summary>
    public UISprite[] lockIcons;
    /// <summary>
    /// Highest number of locks allowed. SetLockableStats sets it to 1 for rare and 2 for epic;
    /// Appraise refuses when lockCount exceeds it.
    /// </summary>
    private int maxLock;
    private int lockCount;

    [Header("disassembling")]
    public AudioClip dismantleClip;
    public AudioClip dismantleDoneClip;
    public ParticleSystem dismantleFx;

    private UIButton boosterBtn;

    #region Components
    // upgrade
    private UISprite icon;
    private UISprite boosterImg;
    private UILabel nameL;
    private UILabel mainA;
    private UILabel mainB;
    private UILabel subA;
    private UILabel subB;
    private UILabel subC;
    private UILabel rate;
    private UILabel price;
    private UILabel price_appraise;
    private UILabel boosterAmount;
    private GameObject selectBooster;
    // appraising flag
    private bool isAppraising = false;
    // dismantle
    private bool isDismantling = false;
    /// <summary>
    /// Dismantle inspector parts: the item icon and name plus two result slots that show the
    /// materials received after dismantling.
    /// </summary>
    private UISprite d_icon;
    private UISprite res_1;
    private UISprite res_2;
    private UILabel d_nameL;
    private UILabel d_price;
    private UILabel amt_1;
    private UILabel amt_2;
    /// <summary>
    /// Dismantle result rolled at inspection time by GetDismantleResult and granted unchanged in
    /// DismantleDone.
    /// </summary>
    private CraftMaterials material_1;
    private CraftMaterials material_2;
    private int mat_amt_1;
    private int mat_amt_2;
    // crafting
    private UISprite c_icon;
    /// <summary>
    /// Four material slots of the crafting inspector, filled from c_materials by index 0 to 3.
    /// </summary>
    private UISprite[] c_mat;
    private UILabel c_nameL;
    private UILabel c_price;
    private UILabel c_mainA;
    private UILabel c_mainB;
    private UILabel c_setA;
    private UILabel c_setB;
    private UILabel[] c_amount;
    #endregion

    // Blueprint
    private int passedMaterial;
    /// <summary>
    /// Id of the blueprint picked in BlueprintSelect; Craft adds an item with this id.
    /// </summary>
    private string inspectCraftId;
    private string matId;
    /// <summary>
    /// Recipe slots for the picked blueprint; the crafting loops read entries 0 to 3.
    /// </summary>
    private CraftingGUIButton.MaterialNeed[] c_materials;
    private Equipment inspectedBlueprint;
    private Item inspectedBlueprintItem;

    // runtime
    void Update()
    {
		// Debug builds only: pressing H runs the bulk dismantle directly, skipping the
		// confirmation prompt and using whatever PriceSum DismantleAllCommon last computed (0
		// before it has run).
		if (Debug.isDebugBuild && Input.GetKeyDown (KeyCode.H)) {
			ProceedBulkDismantle ();
		}
    }

    /// <summary>
    /// Item button currently highlighted, so the next selection or a mode switch can deselect it.
    /// </summary>
    private BlacksmithItemButton currentBtn;

    #region Menu construction
    public void OpenBlacksmith()
    {
        // The Init* calls run before isInited is set so their guarded lookups happen once; the
        // Refresh calls come after because they need those references.
        gameObject.SetActive(true);
        InitUniversal();
        InitPlayerEquip();
        InitInventory();
        InitUpgradeViewer();
        InitDismantleViewer();
        InitCraftingViewer();
        InitSocketViewer();
        isInited = true;

        RefreshEquip();
        RefreshInventory();
        RefreshMaterial();
    }

    public void CloseBlacksmith()
    {
        // Setting closed makes the next Open* call rebuild through OpenBlacksmith.
        selectedMenu = Blacksmith.closed;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Becomes true at the end of the first OpenBlacksmith; every Init* method checks it to skip
    /// repeated Find lookups.
    /// </summary>
    private bool isInited;
    
    private void InitUniversal()
    {
        // On first open selectedMenu is still closed here, so the title starts empty;
        // ResetAllWindow writes the real title once the mode is set.
        if (!isInited)
        {
            m_audio = gameObject.AddComponent<AudioSource>();
            windowTitle = transform.Find("Title/Label").GetComponent<UILabel>();
            windowTitle.text = GetTitle();
            im = InventoryManager.instance;
        }
    }

    private void InitPlayerEquip()
    {
        if (!isInited)
        {
            t_armor = transform.Find("equip/armor").GetComponent<BlacksmithItemButton>();
            t_glove = transform.Find("equip/glove").GetComponent<BlacksmithItemButton>();
            t_shoes = transform.Find("equip/shoes").GetComponent<BlacksmithItemButton>();
            t_weapon = transform.Find("equip/weapon").GetComponent<BlacksmithItemButton>();

            // PlayerPrefs returns an empty string for a missing key, so anything other than "edna"
            // (in any letter case) maps to Alaster.
            string select = PlayerPrefs.GetString("selected");

            switch (select.ToLower())
            {
                case "edna":
                    chr = Character.Edna;
                    break;
                default:
                    chr = Character.Alaster;
                    break;
            }
        }
    }

    private void InitInventory()
    {
        if (!isInited)
        {
            // Array length is fixed from the child count on first open; children added to
            // inventoryTable later are not picked up.
            blacksmithItems = new BlacksmithItemButton[inventoryTable.childCount];
            for (int e = 0; e < blacksmithItems.Length; e++)
            {
                blacksmithItems[e] = inventoryTable.GetChild(e).GetComponent<BlacksmithItemButton>();
            }
        }
    }

    private void InitUpgradeViewer()
    {
        if (!isInited)
        {
            icon = upgradeInspector.Find("icon/Sprite").GetComponent<UISprite>();
            nameL = upgradeInspector.Find("icon/Label").GetComponent<UILabel>();
            mainA = upgradeInspector.Find("info/mainA").GetComponent<UILabel>();
            mainB = upgradeInspector.Find("info/mainB").GetComponent<UILabel>();
            subA = upgradeInspector.Find("info/subA").GetComponent<UILabel>();
            subB = upgradeInspector.Find("info/subB").GetComponent<UILabel>();
            subC = upgradeInspector.Find("info/subC").GetComponent<UILabel>();

            btnAppraise = upgradeInspector.Find("BtnAppraise").gameObject;
            price_appraise = btnAppraise.transform.Find("price/val").GetComponent<UILabel>();

            btnUpgrade = upgradeInspector.Find("BtnUpgrade").gameObject;
            maxUpgrade = upgradeInspector.Find("MaxUpgrade").gameObject;
            rate = btnUpgrade.transform.Find("rate/val").GetComponent<UILabel>();
            price = btnUpgrade.transform.Find("price/val").GetComponent<UILabel>();

            boosterBtn = upgradeInspector.Find("Booster").GetComponent<UIButton>();
            selectBooster = boosterBtn.transform.Find("Label").gameObject;
            boosterImg = boosterBtn.transform.Find("Sprite").GetComponent<UISprite>();
            boosterAmount = boosterImg.transform.GetChild(0).GetComponent<UILabel>();
        }
        // Runs on every open, not only the first, so the upgrade inspector starts blank each time.
        InspectUpgradeNull();
    }

    private void InitDismantleViewer()
    {
        if (!isInited)
        {
            d_icon = dismantleInspector.Find("icon/Sprite").GetComponent<UISprite>();
            d_nameL = dismantleInspector.Find("icon/Label").GetComponent<UILabel>();
            res_1 = dismantleInspector.Find("Result/1/icon").GetComponent<UISprite>();
            amt_1 = dismantleInspector.Find("Result/1/amount").GetComponent<UILabel>();
            res_2 = dismantleInspector.Find("Result/2/icon").GetComponent<UISprite>();
            amt_2 = dismantleInspector.Find("Result/2/amount").GetComponent<UILabel>();

            btnDismantle = dismantleInspector.Find("BtnDismantle").gameObject;
            d_price = btnDismantle.transform.Find("price/val").GetComponent<UILabel>();
        }
    }

    private void InitCraftingViewer()
    {
        if (!isInited)
        {
            c_icon = craftingInspector.Find("info/icon").GetComponent<UISprite>();
            c_nameL = craftingInspector.Find("info/Label").GetComponent<UILabel>();
            c_mainA = craftingInspector.Find("info/mainA").GetComponent<UILabel>();
            c_mainB = craftingInspector.Find("info/mainB").GetComponent<UILabel>();
            c_setA = craftingInspector.Find("info/setA").GetComponent<UILabel>();
            c_setB = craftingInspector.Find("info/setB").GetComponent<UILabel>();
            btnCraft = craftingInspector.Find("BtnCraft").gameObject;
            c_price = btnCraft.transform.Find("price/val").GetComponent<UILabel>();

            // Exactly four material slots, looked up as materials/1 to materials/4; each count
            // label sits next to its icon under the same parent.
            c_mat = new UISprite[4];
            c_amount = new UILabel[4];
            for (int x = 0; x < 4; x++)
            {
                c_mat[x] = craftingInspector.Find("materials/" + (x + 1) + "/icon").GetComponent<UISprite>();
                c_amount[x] = c_mat[x].transform.parent.Find("Label").GetComponent<UILabel>();
            }
        }
    }

    private void InitSocketViewer()
    {
        if (!isInited)
        {
            s_icon = socketingInspector.Find("icon/Sprite").GetComponent<UISprite>();
            s_nameL = socketingInspector.Find("icon/Label").GetComponent<UILabel>();

            s_iconA = socketingInspector.Find("1/slot/icon").GetComponent<UISprite>();
            s_slotA = socketingInspector.Find("1/value").GetComponent<UILabel>();
            flash1 = socketingInspector.Find("1/flash").GetComponent<UISprite>();
            trail1 = socketingInspector.Find("1/trail").GetComponent<TweenPosition>();

            s_iconB = socketingInspector.Find("2/slot/icon").GetComponent<UISprite>();
            s_slotB = socketingInspector.Find("2/value").GetComponent<UILabel>();
            flash2 = socketingInspector.Find("2/flash").GetComponent<UISprite>();
            trail2 = socketingInspector.Find("2/trail").GetComponent<TweenPosition>();

            // The jewel picker lives in the separate socketingWindow, not under
            // socketingInspector.
            s_jewelName = socketingWindow.Find("Info/name").GetComponent<UILabel>();
            s_jewelInfo = socketingWindow.Find("Info/desc").GetComponent<UILabel>();

            jewelOptionsInfo[0] = socketingWindow.Find("Info/RedOpt").gameObject;
            jewelOptionsInfo[1] = socketingWindow.Find("Info/OrangeOpt").gameObject;
            jewelOptionsInfo[2] = socketingWindow.Find("Info/PurpleOpt").gameObject;

            // Fills all nine jewel buttons from "Jewels/Jewel 1" onward and initialises each;
            // SelectJewel receives this 1-based number back as indx.
            for (int j = 0; j < jewels.Length; j++)
            {
                jewels[j] = socketingWindow.Find("Jewels/Jewel " + (j + 1)).GetComponent<BsJewels>();
                jewels[j].Init();
            }

            jewelHighlight = socketingWindow.Find("Jewels/highlight");
        }
    }

    private Character chr;

    /// <summary>
    /// Re-reads all four equipped items and relabels their buttons. The "+N" tag appears only when
    /// levelReq is above 1, so an item with levelReq 1 shows no enhancement text.
    /// </summary>
    private void RefreshEquip()
    {
        armor = playerEquipReference.GetArmor();

        glove = playerEquipReference.GetGlove();
        shoes = playerEquipReference.GetShoes();
        weapon = playerEquipReference.GetWeapon();

        string enhanceA, enhanceB, enhanceC, enhanceD;

        if (armor.levelReq > 1)
        {
            enhanceA = "+" + armor.enhanceLevel;
        }
        else
        {
            enhanceA = string.Empty;
        }

        if (glove.levelReq > 1)
        {
            enhanceB = "+" + glove.enhanceLevel;
        }
        else
        {
            enhanceB = string.Empty;
        }

        if (shoes.levelReq > 1)
        {
            enhanceC = "+" + shoes.enhanceLevel;
        }
        else
        {
            enhanceC = string.Empty;
        }

        if (weapon.levelReq > 1)
        {
            enhanceD = "+" + weapon.enhanceLevel;
        }
        else
        {
            enhanceD = string.Empty;
        }

        t_armor.AssignValue(armor.id, enhanceA);
        t_glove.AssignValue(glove.id, enhanceB);
        t_shoes.AssignValue(shoes.id, enhanceC);
        t_weapon.AssignValue(weapon.id, enhanceD);
    }

    /// <summary>
    /// Button e shows eq[e] with its "+N" tag, and every button past the list is blanked. For
    /// example, 3 items on 60 buttons fill buttons 0 to 2 and clear 3 to 59; a null or empty list
    /// clears them all.
    /// </summary>
    private void RefreshInventory()
    {
        eq = inventoryReference.GetEquipList();
        if (eq == null || eq.Count == 0)
        {
            for (int e = 0; e < blacksmithItems.Length; e++)
            {
                blacksmithItems[e].AssignValue(string.Empty, string.Empty);
            }
        }
        else
        {
            for (int e = 0; e < eq.Count; e++)
            {
                blacksmithItems[e].AssignValue(eq[e].id, "+" + eq[e].enhanceLevel);
            }
            for (int e = eq.Count; e < blacksmithItems.Length; e++)
            {
                blacksmithItems[e].AssignValue(string.Empty, string.Empty);
            }
        }
    }

    private void RefreshMaterial()
    {
        inventoryReference.RefreshMaterial();
    }
    #endregion

    #region GUI Behaviour
    /// <summary>
    /// Maps the mode to the window title; closed falls through and gives an empty string.
    /// </summary>
    private string GetTitle()
    {
        string title = string.Empty;
        switch (selectedMenu)
        {
            case Blacksmith.appraise:
                title = "Appraise";
                break;
            case Blacksmith.craft:
                title = "Craft";
                break;
            case Blacksmith.dismantle:
                title = "Dismantle";
                break;
            case Blacksmith.upgrade:
                title = "Upgrade";
                break;
            case Blacksmith.socket:
                title = "Socket";
                break;
        }
        return title;
    }
	/// <summary>
	/// Inspects the item.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="src">Source item button.</param>
    public void Inspect(int index, BlacksmithItemButton src)
    {
        // Ignored while a dismantle or appraisal or socketing effect runs, so selected cannot
        // change under a pending callback.
        if (isDismantling) return;
        if (isAppraising) return;
        if (currentBtn)
        {
            currentBtn.Deselect();
        }
        currentBtn = src;
        currentBtn.Select();

        selected = eq[index];
		selectedIndex = index;

        // Marks the choice as an inventory item, so the completion callbacks write back through
        // InventoryManager by selectedIndex.
        inspectingEquipped = false;

        switch (selectedMenu)
        {
            case Blacksmith.upgrade:
                InspectUpgrade(selected);
                break;
            case Blacksmith.appraise:
                InspectUpgrade(selected);
                break;
            case Blacksmith.dismantle:
                InspectDismantle(selected);
                break;
            case Blacksmith.craft:
                InspectCrafting(selected);
                break;
            case Blacksmith.socket:
                InspectSocket(selected);
                break;
        }
    }

    /// <summary>
    /// Inspects the equipped item.
    /// </summary>
    /// <param name="type">Equipment slot type.</param>
    /// <param name="src">Source item button.</param>
    public void Inspect(EquipmentType type, BlacksmithItemButton src)
    {
        // In dismantle mode the highlight is left alone, and neither dismantle nor craft has a
        // case below, so nothing is inspected in those modes even though selected and
        // inspectingEquipped still change.
        if (isDismantling) return;
        if (isAppraising) return;
        if (selectedMenu != Blacksmith.dismantle)
        {
            if (currentBtn)
            {
                currentBtn.Deselect();
            }
            currentBtn = src;
            currentBtn.Select();
        }

        switch (type)
        {
            case EquipmentType.armor:
                selected = armor; break;
            case EquipmentType.glove:
                selected = glove; break;
            case EquipmentType.shoes:
                selected = shoes; break;
            case EquipmentType.weapon:
                selected = weapon; break;
        }
        inspectingEquipped = true;

        switch (selectedMenu)
        {
            case Blacksmith.upgrade:
                InspectUpgrade(selected);
                break;
            case Blacksmith.appraise:
                InspectUpgrade(selected);
                break;
            case Blacksmith.socket:
                InspectSocket(selected);
                break;
        }
    }

    /// <summary>
    /// Rare gives cyan, epic gives orange, and anything else gives white. InspectDismantle,
    /// InspectSocket and InspectCrafting repeat the same colours inline.
    /// </summary>
    private Color GetRarityColor(Rarity rar)
    {
        Color _c;
        if (rar == Rarity.rare)
        {
            _c = new Color(0, 1, 1); // cyan
        }
        else if (rar == Rarity.epic)
        {
            _c = new Color(1, 0.5f, 0); // orange
        }
        else
        {
            _c = Color.white;
        }
        return _c;
    }

    /// <summary>
    /// Blanks the upgrade and appraisal panel, hides its buttons, and clears all locks; it
    /// reactivates the panel if ResetAllWindow hid it.
    /// </summary>
    private void InspectUpgradeNull()
    {
        if (!upgradeInspector.gameObject.activeSelf)
            upgradeInspector.gameObject.SetActive(true);
        icon.spriteName = string.Empty;
        nameL.text = "select equipment";
        mainA.text = string.Empty;
        mainB.text = string.Empty;
        subA.text = string.Empty;
        subB.text = string.Empty;
        subC.text = string.Empty;
        btnAppraise.gameObject.SetActive(false);
        price_appraise.text = "-";
        btnUpgrade.gameObject.SetActive(false);
        rate.text = "-";
        price.text = "-";
        boosterBtn.gameObject.SetActive(false);
        ResetAppraisalLock();
        HideLocker();
    }

    private void InspectUpgrade(Equipment e)
    {
        // Shared by the upgrade and appraise modes; the switch below sets the mode-specific
        // buttons and price, and any other mode returns before touching the labels.
        nameL.color = GetRarityColor(e.rarity);

        int maxUpgradeLevel = GetMaxUpgradeLevel(e.rarity);

        switch (selectedMenu)
        {
            case Blacksmith.upgrade:
                HideLocker();

                btnAppraise.gameObject.SetActive(false);
                // The modifier is a percentage of sell price. For example, sellPrice 1000 at +3
                // uses 150, giving a cost of 1500.
                cost = e.sellPrice * GetUpgradeCostModifier(e.enhanceLevel) / 100;
                price.text = string.Format("{0:#,0}", cost);

                // At the rarity cap, for example a common item at +5, the upgrade button is
                // replaced by the MaxUpgrade marker.
                if (e.enhanceLevel >= maxUpgradeLevel)
                {
                    btnUpgrade.SetActive(false);
                    boosterBtn.gameObject.SetActive(false);
                    maxUpgrade.SetActive(true);
                }
                else
                {
                    btnUpgrade.SetActive(true);
                    maxUpgrade.SetActive(false);

                    // Re-inspecting the same object, as UpgradeDone does, keeps the chosen
                    // booster; a newly picked item resets it to none.
                    if (prevSelected == e)
                    {
                        SetBoosterGui(false);
                    }
                    else
                    {
                        SetBoosterGui(true);
                    }
                }
                break;

            case Blacksmith.appraise:
                ShowLocker();

                btnUpgrade.SetActive(false);
                maxUpgrade.SetActive(false);

                // Base appraisal price is sell price times a rarity factor, for example a rare
                // item with sellPrice 1000 gives 2500. GetAppraisalCost then applies the lock
                // multiplier to cost.
                tempCost = cost = e.sellPrice * GetAppraiseCostModifier(e.rarity);

                btnAppraise.gameObject.SetActive(true);
                GetAppraisalCost();

                // A different item clears the locks, and the price is recomputed without
                // multipliers.
                if (prevSelected != e)
                {
                    // reset appraisal lock
                    ResetAppraisalLock();
                    GetAppraisalCost();
                }
                break;

            default: return;
        }

        icon.spriteName = e.id;

        nameL.text = e.m_name + " +" + e.enhanceLevel;

        // Main options show their value scaled by enhancement level; sub-options below show raw
        // values.
        mainA.text = inventoryReference.OptionLabel(e.mainOption1.option,
            InventoryManager.GetEnhancedValue(e.mainOption1.value, e.enhanceLevel));
        mainB.text = inventoryReference.OptionLabel(e.mainOption2.option,
            InventoryManager.GetEnhancedValue(e.mainOption2.value, e.enhanceLevel));

        subA.text = string.Empty;
        // Each sub-option is tested against mainOption1's value as the base for ATK and DEF
        // limits, and gets a red [MAX] tag when it has reached the top value.
        if (IsMaxOptionValue(e.subOption1.option, e.subOption1.value, e.levelReq, e.mainOption1.value))
        {
            subA.text = "[FF5555][MAX] ";
        }
        else
        {
            subA.text = "[00ff00]";
        }
        subA.text += inventoryReference.OptionLabel(e.subOption1.option, e.subOption1.value);

        subB.text = string.Empty;
        if (IsMaxOptionValue(e.subOption2.option, e.subOption2.value, e.levelReq, e.mainOption1.value))
        {
            subB.text = "[FF5555][MAX] ";
        }
        else
        {
            subB.text = "[00ff00]";
        }
        subB.text += inventoryReference.OptionLabel(e.subOption2.option, e.subOption2.value);

        subC.text = string.Empty;
        if (IsMaxOptionValue(e.subOption3.option, e.subOption3.value, e.levelReq, e.mainOption1.value))
        {
            subC.text = "[FF5555][MAX] ";
        }
        else
        {
            subC.text = "[00ff00]";
        }
        subC.text += inventoryReference.OptionLabel(e.subOption3.option, e.subOption3.value);

        SetLockableStats(e.rarity);

        // Stored for Upgrade's roll and for the booster bonus text in SetSelectedBooster.
        baseRate = GetUpgradeChance(e.enhanceLevel);
        rate.text = baseRate + "%";

        // Re-applies the current booster, which rewrites rate.text with any gem bonus.
        SetSelectedBooster(boosterId);

        // Set after the checks above so the next call can tell a re-inspection from a new pick.
        prevSelected = e;

        // Levels 0 to 2 have a 100% chance, so the booster button is hidden there.
        if (baseRate == 100)
        {
            boosterBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Success chance in percent for going from currentLevel to the next level; any level past 20
    /// gives 0.
    /// </summary>
    private float GetUpgradeChance(int currentLevel)
    {
        float rat;
        switch (currentLevel)
        {
            case 0: rat = 100; break;
            case 1: rat = 100; break;
            case 2: rat = 100; break;
            case 3: rat = 75; break;
            case 4: rat = 65; break;
            case 5: rat = 50; break;
            case 6: rat = 40; break;
            case 7: rat = 30; break;
            case 8: rat = 27; break;
            case 9: rat = 23; break;
            case 10: rat = 20; break;
            case 11: rat = 20; break;
            case 12: rat = 18; break;
            case 13: rat = 16; break;
            case 14: rat = 14; break;
            case 15: rat = 12; break;
            case 16: rat = 10; break;
            case 17: rat = 7; break;
            case 18: rat = 5; break;
            case 19: rat = 5; break;
            case 20: rat = 5; break;
            default: rat = 0; break;
        }
        return rat;
    }

    /// <summary>
    /// Upgrade fee as a percentage of sell price at the current level, from 100 at +0 to 500 at +18
    /// and +19; 0 beyond that.
    /// </summary>
    private float GetUpgradeCostModifier(int currentLevel)
    {
        float factor;
        switch (currentLevel)
        {
            case 0: factor = 100; break;
            case 1: factor = 120; break;
            case 2: factor = 130; break;
            case 3: factor = 150; break;
            case 4: factor = 170; break;
            case 5: factor = 180; break;
            case 6: factor = 200; break;
            case 7: factor = 220; break;
            case 8: factor = 235; break;
            case 9: factor = 245; break;
            case 10: factor = 250; break;
            case 11: factor = 280; break;
            case 12: factor = 290; break;
            case 13: factor = 300; break;
            case 14: factor = 325; break;
            case 15: factor = 350; break;
            case 16: factor = 400; break;
            case 17: factor = 450; break;
            case 18: factor = 500; break;
            case 19: factor = 500; break;
            default: factor = 0; break;
        }
        return factor;
    }

    /// <summary>
    /// Enhancement cap per rarity: common 5, rare 10, epic 20; any other rarity gives 0.
    /// </summary>
    private int GetMaxUpgradeLevel(Rarity r)
    {
        int max = 0;
        switch (r)
        {
            case Rarity.common: max = 5; break;
            case Rarity.rare: max = 10; break;
            case Rarity.epic: max = 20; break;
        }
        return max;
    }
    #endregion

    #region Upgrading Equipment
    /// <summary>
    /// Request upgrading an equipment.
    /// </summary>
    public void Upgrade()
    {
        // Proceeds only when MainMenu.CanSpendGold accepts the floored cost from the last
        // InspectUpgrade.
        if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
        {
            int prevLevel = selected.enhanceLevel;

            // The booster gem is consumed before the roll, whatever the outcome; its material
            // entry is removed once the stack reaches 0.
            if (!string.IsNullOrEmpty(gemId))
            {
                im.ReduceMaterial(gemId, 1);
                if (GetGemAmount(gemId) == 0)
                {
                    inventoryReference.DeleteMaterialByKey(gemId);
                }
            }

            // Integer Random.Range gives 0 to 99. With baseRate 50 and a booster of 10, rolls 0 to
            // 59 succeed, which is 60%.
            float result = Random.Range(0, 100);
            if (result < baseRate + rateBoost) // S U C C E E E D
            {
                succeed = true;

                GameDataManager.instance.UpSuccess();
            }
            else        // F A I L U R E
            {
                succeed = false;

                GameDataManager.instance.UpFail();
            }

			// Only the outcome is decided here; the level itself changes in UpgradeDone, and the
			// anvil is given the pre-upgrade level.
			anvil.StartAnvil(false, succeed, prevLevel, selected.id, selected.m_name, GetRarityColor(selected.rarity), this);
        }
    }

    private bool inspectingEquipped;

	private bool succeed;
    private float baseRate;
    private Equipment prevSelected;

	/// <summary>
	/// Called after anvil animation done.
	/// </summary>
	public void UpgradeDone()
    {        
        // For equipped gear, selected is the same object as the armor, glove, shoes or weapon
        // field, so the slot button reads the new level directly; a weapon also refreshes the
        // character's aura, and Save persists the change.
        if (inspectingEquipped)
        {
            if (succeed)
                selected.enhanceLevel++;

            switch (selected.type)
            {
                case EquipmentType.armor:
                    t_armor.AssignValue(armor.id, "+" + armor.enhanceLevel);
                    break;
                case EquipmentType.glove:
                    t_glove.AssignValue(glove.id, "+" + glove.enhanceLevel);
                    break;
                case EquipmentType.shoes:
                    t_shoes.AssignValue(shoes.id, "+" + shoes.enhanceLevel);
                    break;
                case EquipmentType.weapon:
                    t_weapon.AssignValue(weapon.id, "+" + weapon.enhanceLevel);
                    MainMenu.instance.charRef.GetComponent<GearChanger>().RefreshAura(selected.enhanceLevel);
                    break;
            }

            playerEquipReference.Save();
        }
        else
        {
            // For inventory items the local object is bumped and InventoryManager is told by
            // index, then that button is relabelled.
            if (succeed)
            {
                selected.enhanceLevel++;
                InventoryManager.instance.UpgradeEquipment(selectedIndex);
            }
            blacksmithItems[selectedIndex].AssignValue(eq[selectedIndex].id, "+" + eq[selectedIndex].enhanceLevel);
        }

        // Re-inspects with prevSelected equal to selected, so the booster choice stays unless its
        // gem has run out.
        InspectUpgrade(selected);
    }
    
    /// <summary>
    /// Scales value by an option-specific unit and reports true when ten times the ratio rounds to
    /// 13. For example, CRIT uses 5, so 6.5 or 6.4 gives 13 (max) while 6.2 gives 12; ATK with
    /// baseVal 100 uses 40, so 52 is max.
    /// </summary>
    public bool IsMaxOptionValue(Options opt, float value, int levelReq, float baseVal)
    {
        bool result = false;

        float factor = 0;
        float max = 0;

        switch (opt)
        {
            case Options.ATK:
                factor = 0.4f *baseVal ;
                break;
            case Options.CRIT:
                factor = 5;
                break;
            case Options.DEF:
                factor = 0.6f * baseVal;
                break;
            case Options.ASPD:
                factor = 5;
                break;
            case Options.HP:
                factor = 30 * (float)levelReq;
                break;
            case Options.HP_regen:
                factor = 5;
                break;
            case Options.MP:
                factor = 30 * (float)levelReq;
                break;
            case Options.MP_regen:
                factor = 5;
                break;
            case Options.CooldownReduce:
                factor = 5;
                break;
            case Options.StunResist:
                factor = 15;
                break;
            case Options.FlameResist:
                factor = 15;
                break;
            case Options.IceResist:
                factor = 15;
                break;
            case Options.PoisonResist:
                factor = 15;
                break;
            case Options.STR:
                factor = levelReq;
                break;
            case Options.AGI:
                factor = levelReq;
                break;
            case Options.INT:
                factor = levelReq;
                break;
            case Options.VIT:
                factor = levelReq;
                break;
        }

        max = (value / factor) * 10;

        max = Mathf.RoundToInt(max);
        if (max == 13)
        {
            result = true;
        }

        return result;
    }
    #endregion

    #region Appraisal
    /// <summary>
    /// Appraisal price factor on sell price: common 2, rare 2.5, epic 3; any other rarity gives 0.
    /// </summary>
    private float GetAppraiseCostModifier(Rarity rar)
    {
        float factor = 0;
        switch (rar)
        {
            case Rarity.common: factor = 2; break;
            case Rarity.rare: factor = 2.5f; break;
            case Rarity.epic: factor = 3; break;
        }
        return factor;
    }

    /// <summary>
    /// Request appraisal.
    /// </summary>
    public void Appraise()
    {
        // Blocked while more sub-options are locked than the rarity allows.
        if (lockCount > maxLock) return;

        if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
        {
            btnAppraise.GetComponent<UIButton>().isEnabled = false;

            if (appraiseStart)
            {
                m_audio.PlayOneShot(appraiseStart);
            }
            if (appraiseStartFx)
            {
                appraiseStartFx.Play();
            }
            GameDataManager.instance.Appraise();

            isAppraising = true;

            // Fades the flash in over one second. iTween calls UpdateTransparency and
            // WaitForAppraisal by name, so those method names must not change.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 1f,
                                                        "onupdate", "UpdateTransparency", "oncomplete", "WaitForAppraisal"));
        }
    }

    private void WaitForAppraisal()
    {
        // Holds the full flash for 0.4 seconds before the reroll is applied.
        Invoke("AppraiseDone", 0.4f);
    }

    private void AppraiseDone()
    {
        // Clears the input block and re-enables the button before applying the reroll.
        isAppraising = false;
        btnAppraise.GetComponent<UIButton>().isEnabled = true;

        if (appraiseDone)
        {
            m_audio.PlayOneShot(appraiseDone);
        }
        if (appraiseDoneFx)
        {
            appraiseDoneFx.Play();
        }
        if (inspectingEquipped)
        {
            // Locked flags are passed in A, B, C order so the reroll keeps those sub-options.
            playerEquipReference.RerollSubOption(selected.type, new bool[] { locked_subA, 
                                                                             locked_subB,
                                                                             locked_subC });
            // Set before InspectUpgrade so the locks and lock-adjusted price survive the redraw.
            prevSelected = selected;

            InspectUpgrade(selected);
        }
        else
        {
			InventoryManager im = InventoryManager.instance;
			// Rerolls the stored inventory item by index.
			im.RerollSubOption (selectedIndex, new bool[] { locked_subA,
				locked_subB,
				locked_subC });

			// Rebuilds the entry from InventoryManager's serialized data so eq mirrors what was
			// stored after the reroll.
			Equipment currEq = ScriptableObject.CreateInstance<Equipment> ();
			JsonUtility.FromJsonOverwrite (im.equipmentData[selectedIndex], currEq);
            eq[selectedIndex] = currEq;

			prevSelected = eq [selectedIndex];

            InspectUpgrade(eq[selectedIndex]);
        }

        // Fades the flash back out over 0.2 seconds.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.2f,
                                                    "onupdate", "UpdateTransparency"));
    }

    private float transparency;
    /// <summary>
    /// Skips the colour write when the tween repeats the last value. The transparency field is
    /// shared with UpdateFlash.
    /// </summary>
    private void UpdateTransparency(float val)
    {
        if (val == transparency) return;

        transparency = val;
        appraiseFlash.color = new Color(1, 1, 1, transparency);
    }

    /// <summary>
    /// Unlocks all three sub-options and resets their button texts and icons.
    /// </summary>
    private void ResetAppraisalLock()
    {
        locked_subA = locked_subB = locked_subC = false;

        btnLock_subA.text = "Lock A";
        btnLock_subB.text = "Lock B";
        btnLock_subC.text = "Lock C";

        lockIcons[0].spriteName = locked_subA ? "appraise_locked" : "appraise_normal";
        lockIcons[1].spriteName = locked_subB ? "appraise_locked" : "appraise_normal";
        lockIcons[2].spriteName = locked_subC ? "appraise_locked" : "appraise_normal";
    }

    /// <summary>
    /// Shows all three lock icons and buttons; SetLockableStats then hides the ones the rarity does
    /// not allow.
    /// </summary>
    private void ShowLocker()
    {
        lockIcons[0].transform.gameObject.SetActive(true);
        lockIcons[1].transform.gameObject.SetActive(true);
        lockIcons[2].transform.gameObject.SetActive(true);
        btnLock_subA.transform.parent.gameObject.SetActive(true);
        btnLock_subB.transform.parent.gameObject.SetActive(true);
        btnLock_subC.transform.parent.gameObject.SetActive(true);
    }

    private void HideLocker()
    {
        lockIcons[0].transform.gameObject.SetActive(false);
        lockIcons[1].transform.gameObject.SetActive(false);
        lockIcons[2].transform.gameObject.SetActive(false);
        btnLock_subA.transform.parent.gameObject.SetActive(false);
        btnLock_subB.transform.parent.gameObject.SetActive(false);
        btnLock_subC.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the lock on sub-option A and reprices; LockB and LockC do the same for their slots.
    /// </summary>
    public void LockA()
    {
        locked_subA = !locked_subA;
        btnLock_subA.text = locked_subA ? "Unlock A" : "Lock A";
        lockIcons[0].spriteName = locked_subA ? "appraise_locked" : "appraise_normal";
        GetAppraisalCost();
    }

    public void LockB()
    {
        locked_subB = !locked_subB;
        btnLock_subB.text = locked_subB ? "Unlock B" : "Lock B";
        lockIcons[1].spriteName = locked_subB ? "appraise_locked" : "appraise_normal";
        GetAppraisalCost();
    }

    public void LockC()
    {
        locked_subC = !locked_subC;
        btnLock_subC.text = locked_subC ? "Unlock C" : "Lock C";
        lockIcons[2].spriteName = locked_subC ? "appraise_locked" : "appraise_normal";
        GetAppraisalCost();
    }

    /// <summary>
    /// Counts locks and multiplies the base price: none ×1, one ×2, two or three ×4. For example,
    /// tempCost 2500 with two locks gives 10000, shown in green. The local cost shadows the field,
    /// and the last line stores it.
    /// </summary>
    public void GetAppraisalCost()
    {
        lockCount = 0;
        if (locked_subA)    lockCount++;
        if (locked_subB)    lockCount++;
        if (locked_subC)    lockCount++;


        float cost = tempCost;
        price_appraise.text = string.Empty;

        if (lockCount == 1)
        {
            cost = tempCost * 2;
        }
        else if (lockCount == 2)
        {
            cost = tempCost * 4;
        }
        else if (lockCount == 3)
        {
            cost = tempCost * 4;
        }
        
        if (lockCount > 0)
        {
            price_appraise.text = "[00ff00]";
        }
        price_appraise.text += string.Format("{0:#,0}", cost);
        if (lockCount > 0)
        {
            price_appraise.text += "[-]";
        }

        // Over the rarity's limit the price is replaced with a warning, and Appraise refuses to
        // run.
        if (lockCount > maxLock)
        {
            price_appraise.text = "[ff5500]All stat locked[-]";
        }


        this.cost = cost;
    }

    /// <summary>
    /// In upgrade mode all lock controls are hidden. Otherwise common shows only subA with no
    /// locks, rare shows A and B with a limit of one lock, and epic shows all three with a limit of
    /// two. Common leaves maxLock at whatever it last was.
    /// </summary>
    public void SetLockableStats(Rarity r)
    {
        if (selectedMenu == Blacksmith.upgrade)
        {
            lockIcons[0].transform.gameObject.SetActive(false);
            lockIcons[1].transform.gameObject.SetActive(false);
            lockIcons[2].transform.gameObject.SetActive(false);
            btnLock_subA.transform.parent.gameObject.SetActive(false);
            btnLock_subB.transform.parent.gameObject.SetActive(false);
            btnLock_subC.transform.parent.gameObject.SetActive(false);
            return;
        }

        lockIcons[0].transform.gameObject.SetActive(true);
        lockIcons[1].transform.gameObject.SetActive(true);
        lockIcons[2].transform.gameObject.SetActive(true);
        subA.gameObject.SetActive(true);
        subB.gameObject.SetActive(true);
        subC.gameObject.SetActive(true);
        btnLock_subA.transform.parent.gameObject.SetActive(true);
        btnLock_subB.transform.parent.gameObject.SetActive(true);
        btnLock_subC.transform.parent.gameObject.SetActive(true);
        
        switch (r)
        {
            case Rarity.common:
                lockIcons[0].transform.gameObject.SetActive(false);
                lockIcons[1].transform.gameObject.SetActive(false);
                lockIcons[2].transform.gameObject.SetActive(false);
                subB.gameObject.SetActive(false);
                subC.gameObject.SetActive(false);
                btnLock_subA.transform.parent.gameObject.SetActive(false);
                btnLock_subB.transform.parent.gameObject.SetActive(false);
                btnLock_subC.transform.parent.gameObject.SetActive(false);
                break;
            case Rarity.rare:
                subC.gameObject.SetActive(false);
                lockIcons[2].transform.gameObject.SetActive(false);
                btnLock_subC.transform.parent.gameObject.SetActive(false);
                maxLock = 1;
                break;
            case Rarity.epic:
                maxLock = 2;
                break;
        }
    }
    #endregion

    #region Dismantle
    /// <summary>
    /// Blanks the dismantle panel, including the result slots, and reactivates it if it was hidden.
    /// </summary>
    private void InspectDismantleNull()
    {
        if (!dismantleInspector.gameObject.activeSelf)
            dismantleInspector.gameObject.SetActive(true);
        d_icon.spriteName = string.Empty;
        d_nameL.text = "select equipment";
        d_price.text = "-";
        res_1.spriteName = string.Empty;
        res_2.spriteName = string.Empty;
        amt_1.text = string.Empty;
        amt_2.text = string.Empty;
    }

    /// <summary>
    /// Dismantle fee is half the sell price in integer division, for example 1001 gives 500. The
    /// material result is rolled here, so picking the item again rolls it anew.
    /// </summary>
    private void InspectDismantle(Equipment e)
    {
        InspectDismantleNull();
        if (e.rarity == Rarity.rare)
        {
            d_nameL.color = new Color(0, 1, 1); // cyan
        }
        else if (e.rarity == Rarity.epic)
        {
            d_nameL.color = new Color(1, 0.5f, 0); // orange
        }
        else
        {
            d_nameL.color = Color.white;
        }

        cost = e.sellPrice / 2;
        d_price.text = string.Format("{0:#,0}", cost);

        d_icon.spriteName = e.id;
        d_nameL.text = e.m_name + " +" + e.enhanceLevel;

        GetDismantleResult(e);

        btnDismantle.gameObject.SetActive(true);
    }

    private void GetDismantleResult(Equipment e)
    {
        // The second and third characters of the id are parsed as a material index; for example
        // '0' and '7' give 7. int.Parse throws if they are not digits.
        string id = e.id[1].ToString() + e.id[2].ToString();
        int idx = int.Parse(id);

        // Unenhanced gear yields its ingot, plus cloth for anything other than armor; armor's
        // second result is none with amount 0.
        if (e.enhanceLevel == 0)
        {
            material_1 = InventoryManager.GetIngotMaterial(idx);
            mat_amt_1 = GetMaterialAmount(true, e.type, material_1);
            if (e.type != EquipmentType.armor)
            {
                material_2 = InventoryManager.GetClothMaterial(idx);
                mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
            }
            else
            {
                material_2 = CraftMaterials.none;
                mat_amt_2 = 0;
            }
            return;
        }
        {
            // Enhanced gear yields between ceil(level/2) and level dull gems, for example +5 gives
            // 3 to 5. The second result is an ingot for armor, and an ingot or cloth with even
            // odds for other gear.
            material_1 = CraftMaterials.dull_gem;
            mat_amt_1 = UnityEngine.Random.Range(Mathf.CeilToInt(e.enhanceLevel / 2f), e.enhanceLevel + 1);

            if (e.type == EquipmentType.armor)
            {
                material_2 = InventoryManager.GetIngotMaterial(idx);
                mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
                return;
            }

            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                material_2 = InventoryManager.GetIngotMaterial(idx);
                mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
            }
            else
            {
                material_2 = InventoryManager.GetClothMaterial(idx);
                mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
            }
        }
    }

    /// <summary>
    /// Inclusive ranges: main armor gets 2 to 4, other main results 1 to 3, non-main 0 to 3 or 0 to
    /// 2; none gives 0. Every call in this class passes main as true.
    /// </summary>
    private int GetMaterialAmount(bool main, EquipmentType type, CraftMaterials mat)
    {
        if (mat == CraftMaterials.none) return 0;
        int amt = 0;
        int min, max;
        if (main)
        {
            if (type == EquipmentType.armor)
            {
                min = 2; max = 4;
            }
            else
            {
                min = 1; max = 3;
            }
        }
        else
        {
            if (type == EquipmentType.armor)
            {
                min = 0; max = 3;
            }
            else
            {
                min = 0; max = 2;
            }
        }
        amt = Random.Range(min, max + 1);
        return amt;
    }

    public void Dismantle()
    {
		// Epic items and items at +5 or higher open a confirmation prompt instead of dismantling
		// at once.
		if (eq[selectedIndex].rarity == Rarity.epic || eq[selectedIndex].enhanceLevel >= 5)
		{
			DismantlePrompt();
		}
		else
		{
			ProceedDismantle ();
		}
    }

    /// <summary>
    /// Starts dismantling the selected equipment.
    /// </summary>
	public void ProceedDismantle()
	{
		// Locks input, plays the effects, and finishes after one second in DismantleDone.
		if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
		{
			if (dismantleNotif.activeSelf == true)
			{
				dismantleNotif.SetActive (false);
			}
			isDismantling = true;
			btnDismantle.GetComponent<UIButton> ().isEnabled = false;

			if (dismantleClip) {
				m_audio.PlayOneShot (dismantleClip);
			}
			if (dismantleFx)
			{
				dismantleFx.Play ();
			}
			GameDataManager.instance.Dismantle ();

			Invoke ("DismantleDone", 1);
		}
	}

	public void CancelDismantle()
	{
		dismantleNotif.SetActive (false);
	}

	private void DismantlePrompt()
	{
		dismantleNotif.SetActive (true);
	}

	private void DismantleDone()
	{
		// Unblocks input, then grants any result with an amount above 0 and shows it in the result
		// slots, which stay visible after the item labels below are cleared.
		isDismantling = false;
		if (currentBtn)
		{
			currentBtn.Deselect();
		}
		btnDismantle.GetComponent<UIButton>().isEnabled = true;

		if (dismantleDoneClip) {
			m_audio.PlayOneShot (dismantleDoneClip);
		}
		if (mat_amt_1 > 0)
		{
			res_1.spriteName = material_1.ToString();
			amt_1.text = mat_amt_1.ToString();
			inventoryReference.AddMaterial(material_1.ToString(), mat_amt_1);
		}
		if (mat_amt_2 > 0)
		{
			res_2.spriteName = material_2.ToString();
			amt_2.text = mat_amt_2.ToString();
			inventoryReference.AddMaterial(material_2.ToString(), mat_amt_2);
		}

		// Removes the item at selectedIndex, then RefreshInventory reloads eq so the indices shift
		// down.
		inventoryReference.DeleteByIndex(selectedIndex, ItemCategory.equip);
		inventoryReference.RefreshMaterial();
		d_icon.spriteName = string.Empty;
		d_nameL.text = "select equipment";
		d_price.text = "-";

		RefreshInventory();

		btnDismantle.gameObject.SetActive(false);
	}
	#endregion

	#region Bulk Dismantle
	/// <summary>
	/// Total fee for bulk dismantling, computed by DismantleAllCommon and checked in
	/// ProceedBulkDismantle.
	/// </summary>
	private int PriceSum = 0;

	/// <summary>
	/// Dismantles all common gear.
	/// </summary>
	public void DismantleAllCommon()
	{
		// Sums half the sell price of every common item; for example items selling for 300 and 501
		// give 150 + 250 = 400. The prompt appears only when the sum is above 0.
		PriceSum = 0;

		foreach (Equipment e in inventoryReference.eq) 
		{
			if (e.rarity == Rarity.common) 
			{
				PriceSum += e.sellPrice / 2;
			}
		}
		string finalFig = string.Format("{0:#,0}", PriceSum);
		if (PriceSum > 0) 
		{
			bulkDismantleNotif.SetActive (true);
			bulkDismantleNotif.transform.Find ("Sprite/Label").GetComponent<UILabel> ().text 
						= "Dismantle all Common gears?\n([ffff00]" + finalFig + " G[-])";
		} 
	}
	/// <summary>
	/// Orders ints from largest to smallest for the removal pass below.
	/// </summary>
	private class SortIntDescending : IComparer<int> 
	{
		public int Compare(int a, int b) 
		{
			if (a > b) return -1;
			if (a < b) return 1;
			return 0;
		}
	}
	

	/// <summary>
	/// Checks gold against PriceSum, rolls a result for each common item into bulkResult, and
	/// collects its index.
	/// </summary>
	public void ProceedBulkDismantle()
	{
		if (!MainMenu.instance.CanSpendGold (PriceSum))
			return;

		bulkResult.Clear ();

		// A dictionary to hold the final result - with the item ID and amount
		bulkResult = new Dictionary<string, int> ();
		// Indices are gathered in ascending order and then sorted in descending order, so removing
		// a higher index never shifts a lower index still waiting to be removed.
		gearIndexes.Clear ();
		gearIndexes = new List<int> ();
		int maxLoop = inventoryReference.eq.Count;

		for (int i = 0;i < maxLoop ;i++) 
		{
			Equipment e = inventoryReference.eq [i];

			if (e.rarity == Rarity.common)
			{
				GetBulkDismantleResult (e);
				gearIndexes.Add (i);
			}
		}

		// Sort the index array to descending order
		gearIndexes.Sort (new SortIntDescending ());

		// remove the items in the array
		foreach (int index in gearIndexes) 
		{
			im.RemoveAt (index, ItemCategory.equip);
		}

		// hard reset equipment box button
		inventoryReference.HardResetEquipBox ();

		// update dismantled item in the popup gui
		foreach (KeyValuePair<string,int> kp in bulkResult) 
		{
			// Unenhanced armor contributes a "none" entry with amount 0; it is skipped when
			// listing the results.
			if (kp.Key != "none") 
			{
				GetItemNotification.instance.AddItem (kp.Key, string.Empty, kp.Value, ItemCategory.material);
			}
		}

		bulkResult.Clear ();
		gearIndexes.Clear ();

		// Clear the equip slot

		for (int i = 0; i < 60 ; i++) 
		{
			// Blanks the first 60 buttons before RefreshInventory refills them from the shortened
			// list.
			blacksmithItems[i].AssignValue (string.Empty, string.Empty);
		}

		// update ui
		inventoryReference.RefreshMaterial ();
		// Reloads eq and then resets the dismantle inspector, because the inspected index may no
		// longer exist.
		RefreshInventory ();

		bulkDismantleNotif.SetActive (false);
		GetItemNotification.instance.Show (false);

		InspectDismantleNull ();
		btnDismantle.gameObject.SetActive (false);
	}

	public void CancelBulkDismantle()
	{
		if (bulkDismantleNotif.activeSelf == true)
		{
			bulkDismantleNotif.SetActive(false);
		}
	}

	/// <summary>
	/// Material name to total amount across the items in one bulk dismantle; emptied before and
	/// after use.
	/// </summary>
	private Dictionary<string,int> bulkResult = new Dictionary<string, int> ();
	private List<int> gearIndexes = new List<int> ();


	/// <summary>
	/// Uses the same rules as GetDismantleResult but accumulates by material name; for example two
	/// common gloves rolling 2 and 3 of the same ingot add up to 5. It overwrites the
	/// single-dismantle result fields along the way.
	/// </summary>
	private void GetBulkDismantleResult (Equipment e) 
	{
		string id = e.id[1].ToString() + e.id[2].ToString();
		int idx = int.Parse(id);

		if (e.enhanceLevel == 0)
		{
			material_1 = InventoryManager.GetIngotMaterial(idx);
			mat_amt_1 = GetMaterialAmount(true, e.type, material_1);
			if (e.type != EquipmentType.armor)
			{
				material_2 = InventoryManager.GetClothMaterial(idx);
				mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
			}
			else
			{
				material_2 = CraftMaterials.none;
				mat_amt_2 = 0;
			}
		}

		else 
		{
			material_1 = CraftMaterials.dull_gem;
			mat_amt_1 = UnityEngine.Random.Range(Mathf.CeilToInt(e.enhanceLevel / 2f), e.enhanceLevel + 1);

			if (e.type == EquipmentType.armor)
			{
				material_2 = InventoryManager.GetIngotMaterial(idx);
				mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
			}
			else 
			{
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					material_2 = InventoryManager.GetIngotMaterial(idx);
					mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
				}
				else
				{
					material_2 = InventoryManager.GetClothMaterial(idx);
					mat_amt_2 = GetMaterialAmount(true, e.type, material_2);
				}
			}
		}

		if (!bulkResult.ContainsKey (material_1.ToString ()))
		{
			bulkResult.Add (material_1.ToString (), mat_amt_1);
		}
		else 
		{
			bulkResult [material_1.ToString ()] += mat_amt_1;
		}
		if(!bulkResult.ContainsKey(material_2.ToString ()))
		{
			bulkResult.Add(material_2.ToString (), mat_amt_2);
		} else {
			bulkResult[material_2.ToString ()] += mat_amt_2;
		}
	}
	#endregion


	#region Socketing
	/// <summary>
	/// Blanks the socket panel and reactivates it if it was hidden.
	/// </summary>
	void InspectSocketNull() 
	{
		if (!socketingInspector.gameObject.activeSelf)
			socketingInspector.gameObject.SetActive(true);
		s_icon.spriteName = string.Empty;
		s_nameL.text = "select equipment";

		s_iconA.spriteName = string.Empty;
		s_slotA.text = string.Empty;
		s_iconB.spriteName = string.Empty;
		s_slotB.text = string.Empty;
	}

	/// <summary>
	/// Shows each socket's jewel icon and option, or a grey "empty socket slot" when the option is
	/// None.
	/// </summary>
	void InspectSocket(Equipment e) 
	{
		InspectSocketNull();

		if (e.rarity == Rarity.rare)
		{
			s_nameL.color = new Color(0, 1, 1); // cyan
		}
		else if (e.rarity == Rarity.epic)
		{
			s_nameL.color = new Color(1, 0.5f, 0); // orange
		}
		else
		{
			s_nameL.color = Color.white;
		}

		s_icon.spriteName = e.id;
		s_nameL.text = e.m_name + " +" + e.enhanceLevel;

		s_iconA.spriteName = inventoryReference.JewelIcon(e.socket1.option);

		if (e.socket1.option != Options.None)
		{
			s_slotA.text = inventoryReference.OptionLabel(e.socket1.option,e.socket1.value);
		}
		else
		{
			s_slotA.text = "[888888]empty socket slot";
		}

		s_iconB.spriteName = inventoryReference.JewelIcon(e.socket2.option);
		if (e.socket2.option != Options.None)
		{
			s_slotB.text = inventoryReference.OptionLabel (e.socket2.option, e.socket2.value);
		}
		else
		{
			s_slotB.text = "[888888]empty socket slot";
		}
	}

	public void SelectSlotA() 
	{
		OpenJewelSelector(true);
	}

	public void SelectSlotB() 
	{
		OpenJewelSelector(false);
	}

	void OpenJewelSelector(bool slotA)
	{
		// Ignored while an appraisal or socketing effect runs.
		if (isAppraising) return;
		
		for (int k = 0; k < jewels.Length; k++)
		{
			jewels[k].Refresh();
		}
		// Remembers which socket the chosen jewel will go into, then re-clicks the last chosen
		// jewel (the first one initially) to fill the info panel.
		isSlotA = slotA;
		socketingWindow.gameObject.SetActive(true);
		jewels[jewelIndex].OnClick();
		trail1.ResetToBeginning();
		trail2.ResetToBeginning();
	}
	
	bool isSlotA;
	
	public void SelectJewel(string id, int amount, Vector3 pos, int indx)
	{
		// indx is the 1-based jewel number, stored 0-based for use with the jewels array.
		jewelIndex = indx-1;
		if (!jewelHighlight.gameObject.activeSelf) jewelHighlight.gameObject.SetActive(true);
		jewelHighlight.position = pos;
		// A jewel with no stock can be viewed but the socket button is hidden.
		if (amount <= 0) 
		{
			socketBtn.SetActive(false);
		} 
		else 
		{
			socketBtn.SetActive(true);
		}

		string name = string.Empty;

		// The last character of the id sets the name colour and the rarity passed to the reroll: c
		// common, r rare, e epic. Any other character leaves jewelR as it was.
		char type = id[id.Length - 1];
		
		switch (type)
		{
		case 'c':
			name += "[ffffff]";
			jewelR = Rarity.common;
			break;
		case 'r':
			name += "[00ffff]";
			jewelR = Rarity.rare;
			break;
		case 'e':
			name += "[ff7700]";
			jewelR = Rarity.epic;
			break;
		}
		name += im.materialDatabase.GetItem(id).m_name;
		
		s_jewelName.text = name;
		
		HideJewelInfo();
		
		// The id's keyword picks jewelType 0, 1 or 2 and the matching option panel; an id with
		// none of the three keywords keeps the previous jewelType and shows no panel.
		if (id.Contains ("courage"))
		{
			s_jewelInfo.text = "grants the power to enhance skills";
			jewelOptionsInfo[0].SetActive (true);
			jewelType = 0;
		}
		else if (id.Contains("protection"))
		{
			s_jewelInfo.text = "grants the power to enhance fury";
			jewelOptionsInfo[1].SetActive (true);
			jewelType = 1;
		}
		else if (id.Contains ("endurance")) 
		{
			s_jewelInfo.text = "grants the power to enhance durability";
			jewelOptionsInfo[2].SetActive (true);
			jewelType = 2;
		}
		
		jewelId = id;
	}
	
	/// <summary>
	/// State of the jewel picked in SelectJewel, read by ConfirmSocket and SocketingDone.
	/// </summary>
	string jewelId;
	int jewelType;
	Rarity jewelR;
	int jewelIndex;
	
	/// <summary>
	/// Hides all three option panels before SelectJewel shows the one that matches.
	/// </summary>
	void HideJewelInfo() 
	{
		for (int k = 0; k < jewelOptionsInfo.Length; k++)
		{
			jewelOptionsInfo[k].SetActive(false);
		}
	}

	public void ConfirmSocket()
	{
		// Closes the picker, consumes one jewel and removes its material entry at zero stock, then
		// refreshes that jewel button.
		CancelSocket();
		if (socketStart)
		{
			m_audio.PlayOneShot(socketStart);
		}

		im.ReduceMaterial(jewelId, 1);
		if (im.materialDatabase.GetItem(jewelId).amount == 0)
		{
			inventoryReference.DeleteMaterialByKey(jewelId);
		}
		jewels[jewelIndex].Refresh();

		// Reuses the appraisal flag to block input; SetDone clears it after the fade-out.
		isAppraising = true;

		// Flashes the chosen slot over 0.5 seconds; iTween calls UpdateFlash and WaitForSocketing
		// by name.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f,
		                                            "onupdate", "UpdateFlash", "oncomplete", "WaitForSocketing"));
	}

	void WaitForSocketing() 
	{
		Invoke("SocketingDone", 0.3f);
	}

	void SocketingDone() 
	{
		if (socketDone)
		{
			m_audio.PlayOneShot (socketDone);
		}
		if (inspectingEquipped)
		{
			// Rerolls the chosen socket from the jewel's type and rarity.
			playerEquipReference.RerollSocketOption(selected.type, jewelType, jewelR, isSlotA);

			prevSelected = selected;
			
			InspectSocket (selected);
		}
		else 
		{
			InventoryManager im = InventoryManager.instance;
			// Same reload as in AppraiseDone: the stored item is rerolled by index, then eq gets a
			// fresh copy deserialized from InventoryManager's data.
			im.RerollSocketOption(selectedIndex, jewelType, jewelR, isSlotA);
			
			Equipment currEq = ScriptableObject.CreateInstance<Equipment> ();
			JsonUtility.FromJsonOverwrite (im.equipmentData[selectedIndex], currEq);
			eq[selectedIndex] = currEq;
			
			prevSelected = eq [selectedIndex];
			
			InspectSocket (eq [selectedIndex]);
		}
		
		// Fades the flash out over 0.3 seconds and plays the trail of the socket that changed.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.3f,
		                                            "onupdate", "UpdateFlash", "oncomplete", "SetDone"));
		if (isSlotA) trail1.PlayForward ();
		else trail2.PlayForward ();
	}

	/// <summary>
	/// Clears the input block only once the fade-out has finished.
	/// </summary>
	void SetDone() 
	{
		isAppraising = false;
	}

	public void CancelSocket() 
	{
		// Closes the picker and hides the jewel highlight.
		socketingWindow.gameObject.SetActive(false);
		jewelHighlight.gameObject.SetActive(false);
	}

	void UpdateFlash(float val) 
	{
		// Drives the flash of whichever socket was chosen, sharing transparency with
		// UpdateTransparency.
		if (val == transparency) return;

		transparency = val;
		if (isSlotA) flash1.color = new Color(1, 1, 1, transparency);
		else flash2.color = new Color(1, 1, 1, transparency);
	}
	#endregion

	#region Crafting
	/// <summary>
	/// Called with a recipe. Equipment blueprints come from equipDatabase and other items from
	/// materialDatabase; the fee becomes cost and craftingItem selects the branch in Craft.
	/// </summary>
	public void BlueprintSelect(string id, CraftingGUIButton.MaterialNeed[] materials, float fee, bool isItem)
	{
		if (!isItem)
		{
			craftingItem = false;
			Equipment e = ScriptableObject.CreateInstance<Equipment>();
			e = im.equipDatabase.GetItem(id);

			inspectedBlueprint = e;
			c_materials = materials;
			cost = fee;
			inspectCraftId = id;

			InspectCrafting(e);
		}
		else
		{
			craftingItem = true;
			Item i = ScriptableObject.CreateInstance<Item>();
			i = im.materialDatabase.GetItem(id);
			inspectedBlueprintItem = i;
			c_materials = materials;
			cost = fee;
			inspectCraftId = id;

			InspectCraftingItem(i);
		}
    }

	/// <summary>
	/// Blanks the crafting panel and all four material slots.
	/// </summary>
	void InspectCraftingNull()
	{
		if (!craftingInspector.gameObject.activeSelf)
			craftingInspector.gameObject.SetActive(true);
		c_icon.spriteName = string.Empty;
		c_nameL.text = "select equipment";
		c_price.text = "-";
		c_mainA.text = string.Empty;
		c_mainB.text = string.Empty;
		c_setA.text = string.Empty;
		c_setB.text = string.Empty;
		for (int i = 0; i < 4; i++)
		{
			c_mat[i].spriteName = string.Empty;
			c_amount[i].text = string.Empty;
		}
	}

	/// <summary>
	/// Checks the four recipe slots and shows the craft button only when every slot passes. A
	/// common or rare slot needs an owned equipment item with this blueprint's id ending in c or r,
	/// counted as 1; none always passes; other materials compare stack size with the amount
	/// required.
	/// </summary>
	void InspectCrafting(Equipment e)
	{
		if (e.rarity == Rarity.rare)
		{
			c_nameL.color = new Color(0, 1, 1); // cyan
		}
		else if (e.rarity == Rarity.epic)
		{
			c_nameL.color = new Color(1, 0.5f, 0); // orange
		}
		else
		{
			c_nameL.color = Color.white;
		}

		c_icon.spriteName = e.id;
        c_nameL.text = e.m_name;

        c_mainA.text = inventoryReference.OptionLabel(e.mainOption1.option, e.mainOption1.value);
        c_mainB.text = inventoryReference.OptionLabel(e.mainOption2.option, e.mainOption2.value);

        c_price.text = string.Format("{0:#,0}", cost);
		

		c_setA.text = string.Empty;
		c_setB.text = string.Empty;

        passedMaterial = 0;

        for (int i = 0; i < 4; i++)
        {
            switch (c_materials[i].material)
            {
                case CraftMaterials.common:
                    matId = ForceToCommon(e.id);
                    break;
                case CraftMaterials.rare:
                    matId = ForceToRare(e.id);
                    break;
                case CraftMaterials.none:
                    matId = string.Empty;
                    c_amount[i].text = string.Empty;
                    break;
                default:
                    matId = c_materials[i].material.ToString();
                    break;
            }
            c_mat[i].spriteName = matId;

            if (!string.IsNullOrEmpty(matId))
            {
                int count;
                int req = c_materials[i].amount;
                if (c_materials[i].material == CraftMaterials.common
                    || c_materials[i].material == CraftMaterials.rare)
                {
                    // look for this equipment
                    Equipment eq = inventoryReference.returnEquipById(matId);
                    // This eq is the local lookup result, not the inventory list field.
                    if (eq != null)
                    {
                        count = 1;
                    }
                    else
                    {
                        count = 0;
                    }
                }
                else
                {
                    // look for the resources
                    Item res = inventoryReference.returnMaterialById(c_materials[i].material.ToString());
                    if (res != null)
                    {
                        count = res.amount;
                    }
                    else
                    {
                        count = 0;
                    }
                }

                c_amount[i].text = count + "/" + req;

                if (count < req)
                {
                    c_amount[i].color = Color.red; // insuffucient
                }
                else
                {
                    c_amount[i].color = Color.white;
                    ++passedMaterial;
                }
            }
            else
            {
                ++passedMaterial;
            }
        }

        // For example, with ingot 5/3, a common piece 1/1 and two none slots, all four pass and
        // the button shows.
        if (passedMaterial == c_materials.Length)
        {
            btnCraft.SetActive(true);
        }
        else
        {
            btnCraft.SetActive(false);
        }
	}

	/// <summary>
	/// Same slot check for a non-equipment recipe; the item's description goes into the first set
	/// line and there are no main options.
	/// </summary>
	void InspectCraftingItem(Item e)
	{
		c_nameL.color = Color.white;
		
		c_icon.spriteName = e.id;
		c_nameL.text = e.m_name;
		
		c_mainA.text = string.Empty;
		c_mainB.text = string.Empty;
		
		c_price.text = string.Format("{0:#,0}", cost);
		
		c_setA.text = e.description;
		c_setB.text = string.Empty;
		
		passedMaterial = 0;
		
		for (int i = 0; i < 4; i++)
		{
			switch (c_materials[i].material)
			{
			case CraftMaterials.common:
				matId = ForceToCommon(e.id);
				break;
			case CraftMaterials.rare:
				matId = ForceToRare(e.id);
				break;
			case CraftMaterials.none:
				matId = string.Empty;
				c_amount[i].text = string.Empty;
				break;
			default:
				matId = c_materials[i].material.ToString();
				break;
			}
			c_mat[i].spriteName = matId;
			
			if (!string.IsNullOrEmpty(matId))
			{
				int count;
				int req = c_materials[i].amount;
				if (c_materials[i].material == CraftMaterials.common
				    || c_materials[i].material == CraftMaterials.rare)
				{
					// look for this equipment
					Equipment eq = inventoryReference.returnEquipById(matId); // check material amount
					if (eq != null)
					{
						count = 1;
					}
					else
					{
						count = 0;
					}
				}
				else
				{
					// look for the resources
					Item res = inventoryReference.returnMaterialById(c_materials[i].material.ToString());
					if (res != null)
					{
						count = res.amount;
					}
					else
					{
						count = 0;
					}
				}
				
				c_amount[i].text = count + "/" + req;
				
				if (count < req)
				{
					c_amount[i].color = Color.red; // insuffucient
				}
				else
				{
					c_amount[i].color = Color.white;
					++passedMaterial;
				}
			}
			else
			{
				++passedMaterial;
			}
		}
		
		if (passedMaterial == c_materials.Length)
		{
			btnCraft.SetActive(true);
		}
		else
		{
			btnCraft.SetActive(false);
		}
	}
	
	/// <summary>
	/// Replaces the id's last character, for example "abcr" becomes "abcc"; an empty id would
	/// throw. ForceToRare below does the same with "r".
	/// </summary>
	private string ForceToCommon(string src)
    {
        return src.Substring(0, src.Length - 1) + "c";
    }

	private string ForceToRare(string src)
    {
		return src.Substring(0, src.Length - 1) + "r";
    }

    public void Craft()
    {
		// Equipment crafts stop when the equipment inventory is full. Material sufficiency is not
		// checked here; only the visibility of the craft button enforces it.
		if (!craftingItem)
		{
			if (im.equipmentFull)
			{
				MainMenu.instance.InventoryFull ();
				return;
			}
			if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
			{
				// The new item is added before the anvil animation and material consumption.
				im.AddItem(inspectCraftId, ItemCategory.equip, -1);

				anvil.StartAnvil(true, false, 0, inspectedBlueprint.id, inspectedBlueprint.m_name, GetRarityColor(inspectedBlueprint.rarity), this);
				GameDataManager.instance.Craft();

				for (int i = 0; i < 4; i++)
				{
					if (c_materials[i].material != CraftMaterials.none)
					{
						if (c_materials[i].material == CraftMaterials.common
						    || c_materials[i].material == CraftMaterials.rare)
						{
							string eqId = string.Empty;
							switch (c_materials[i].material)
							{
							    case CraftMaterials.common:
                                    eqId = ForceToCommon(inspectedBlueprint.id);
                                    break;
							    case CraftMaterials.rare:
                                    eqId = ForceToRare(inspectedBlueprint.id);
                                    break;
							}
							// A common or rare ingredient is consumed by deleting the first
							// inventory equipment found with that id.
							int eqIdx = inventoryReference.FindIndexById(eqId,
																		  ItemCategory.equip);
							inventoryReference.DeleteByIndex(eqIdx, ItemCategory.equip);
						}
						else
						{
							// Stackable ingredients are reduced by the required amount, and the
							// material entry is removed once the stack reaches 0 or below.
							InventoryManager.instance.ReduceMaterial(c_materials[i].material.ToString(),
																		c_materials[i].amount);
							Item material = im.materialDatabase.GetItem(c_materials[i].material.ToString());
							if (material.amount <= 0)
							{
								inventoryReference.DeleteMaterialByKey(c_materials[i].material.ToString());
							}
							RefreshMaterial();
						}
					}
				}
			}
		}
		else
		{
			// Item recipes add one material and consume every non-none slot as a stack, including
			// common or rare slots.
			if (MainMenu.instance.CanSpendGold(Mathf.FloorToInt(cost)))
			{
				im.AddItem(inspectCraftId, ItemCategory.material, 1);

				anvil.StartAnvil(true, false, 0, inspectedBlueprintItem.id, inspectedBlueprintItem.m_name, Color.white, this);
				GameDataManager.instance.Craft();
				
				for (int i = 0; i < 4; i++)
				{
					if (c_materials[i].material != CraftMaterials.none)
					{
						InventoryManager.instance.ReduceMaterial(c_materials[i].material.ToString(),
						                                         c_materials[i].amount);
						Item material = im.materialDatabase.GetItem(c_materials[i].material.ToString());
						if (material.amount <= 0)
						{
							inventoryReference.DeleteMaterialByKey(c_materials[i].material.ToString());
						}
						RefreshMaterial();
					}
				}
			}
		}
    }

    /// <summary>
    /// Reloads equipment and materials and clears the crafting inspector after a craft.
    /// </summary>
    public void CraftingDone()
    {
        inventoryReference.RefreshEquipment();
        inventoryReference.RefreshMaterial();
        RefreshInventory();
        InspectCraftingNull();
        btnCraft.gameObject.SetActive(false);
    }
    #endregion

    #region Gem Booster
    /// <summary>
    /// Called by the item selector button. Item not limited to gem booster. But method
    /// name remain the same.
    /// </summary>
    public void BrowseBooster()
    {
        // Cycles through no booster and the three gems, skipping gems with zero stock by
        // recursing. For example, with no dull gems but some shining gems, 0 moves on to 2. Slot 0
        // needs no stock, so the recursion stops there at the latest.
        boosterId++;
        if (boosterId >= 4)
        {
            boosterId = 0;
        }

        switch (boosterId)
        {
            case 0:
                gemId = string.Empty;
                break;
            case 1:
                gemId = "dull_gem";
                break;
            case 2:
                gemId = "shining_gem";
                break;
            case 3:
                gemId = "radiant_gem";
                break;
        }

        if (boosterId != 0)
        {
            int amount = GetGemAmount(gemId);
            if (amount == 0)
            {
                BrowseBooster();
            }
        }

        SetSelectedBooster(boosterId);
    }

    /// <summary>
    /// Slot 0 shows the "select" label with no bonus; any other slot shows the gem sprite and
    /// count, and the bonus comes from the gem's value. For example, base 50 with a bonus of 10
    /// reads "50(+10)%" with the bonus in green.
    /// </summary>
    private void SetSelectedBooster(int id)
    {
        selectBooster.SetActive(false);
        boosterImg.gameObject.SetActive(true);

        switch (id)
        {
            case 0:
                selectBooster.SetActive(true);
                boosterImg.gameObject.SetActive(false);
                rateBoost = 0;
                break;
            default:
                boosterImg.spriteName = gemId;
                boosterAmount.text = "x" + GetGemAmount(gemId).ToString();
                rateBoost = GetGemRate(gemId);
                break;
        }

        string pos = rateBoost > 0 ? "[00ff00](+" + rateBoost.ToString("f0") + ")[-]" : string.Empty;
        rate.text = baseRate + pos + "%";
    }

    /// <summary>
    /// Stock of a material, read from the material database.
    /// </summary>
    private int GetGemAmount(string key)
    {
        return im.materialDatabase.GetItem(key).amount;
    }

    /// <summary>
    /// Success bonus of a gem, taken from its database value.
    /// </summary>
    private float GetGemRate(string key)
    {
        return im.materialDatabase.GetItem(key).value;
    }
    #endregion

    /// <summary>
    /// The booster button shows only if any of the three gems is owned. Setting boosterId to 4
    /// makes BrowseBooster wrap to 0, which means no booster; without a reset, a gem whose stock
    /// has run out is dropped the same way.
    /// </summary>
    private void SetBoosterGui(bool resetSelected)
    {
		int amount = GetGemAmount("dull_gem") + GetGemAmount("shining_gem") + GetGemAmount("radiant_gem");
		if (amount == 0)
        {
            boosterBtn.gameObject.SetActive(false);
        }
        else
        {
            boosterBtn.gameObject.SetActive(true);
        }

        if (resetSelected)
        {
			boosterId = 4;
			BrowseBooster ();
        }
        else if (!string.IsNullOrEmpty(gemId))
        {
            if (GetGemAmount(gemId) == 0)
            {
                boosterId = 4;
                BrowseBooster();
            }
        }
    }

    #region GUI Navigation
    public void OpenUpgrade()
    {
        // Ignored while an effect runs. From closed it builds the window, pressing the current
        // mode's button again closes it, and any other mode switches to upgrade.
        if (isDismantling) return;
        if (isAppraising) return;

        if (selectedMenu == Blacksmith.closed) OpenBlacksmith();
        else if (selectedMenu == Blacksmith.upgrade)
        {
            CloseBlacksmith();
            return;
        }
        selectedMenu = Blacksmith.upgrade;
        ResetAllWindow();
        InspectUpgradeNull();

        scrollView.ResetPosition();

        // The booster stays hidden until an item is inspected.
        selectBooster.SetActive(true);
        boosterImg.gameObject.SetActive(false);
        boosterBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same open, toggle and switch pattern as OpenUpgrade, for appraisal.
    /// </summary>
    public void OpenAppraisal()
    {
        if (isDismantling) return;
        if (isAppraising) return;

        if (selectedMenu == Blacksmith.closed) OpenBlacksmith();
        else if (selectedMenu == Blacksmith.appraise)
        {
            CloseBlacksmith();
            return;
        }
        selectedMenu = Blacksmith.appraise;
        ResetAllWindow();
        InspectUpgradeNull();

        scrollView.ResetPosition();
    }

    /// <summary>
    /// Same pattern for dismantle, with the dismantle inspector blanked.
    /// </summary>
    public void OpenDismantle()
    {
        if (isDismantling) return;
        if (isAppraising) return;

        if (selectedMenu == Blacksmith.closed) OpenBlacksmith();
        else if (selectedMenu == Blacksmith.dismantle)
        {
            CloseBlacksmith();
            return;
        }
        selectedMenu = Blacksmith.dismantle;
        ResetAllWindow();
        InspectDismantleNull();

        scrollView.ResetPosition();
    }

    /// <summary>
    /// Same pattern for crafting; the blueprint list replaces the equipment lists.
    /// </summary>
    public void OpenCrafting()
    {
        if (isDismantling) return;
        if (isAppraising) return;

        if (selectedMenu == Blacksmith.closed) OpenBlacksmith();
        else if (selectedMenu == Blacksmith.craft)
        {
            CloseBlacksmith();
            return;
        }
        selectedMenu = Blacksmith.craft;
        ResetAllWindow();
        InspectCraftingNull();

        scrollView.ResetPosition();
    }

    /// <summary>
    /// Deselects the highlighted button, hides every list, button and inspector, then re-shows the
    /// lists for the new mode and retitles the window.
    /// </summary>
    void ResetAllWindow()
    {
        if (currentBtn)
        {
            currentBtn.Deselect();
        }
        equip.SetActive(false);
        invetory.SetActive(false);
        blueprint.SetActive(false);

        btnUpgrade.SetActive(false);
        maxUpgrade.SetActive(false);
        btnDismantle.SetActive(false);
        btnCraft.SetActive(false);

        upgradeInspector.gameObject.SetActive(false);
        dismantleInspector.gameObject.SetActive(false);
        craftingInspector.gameObject.SetActive(false);
        socketingInspector.gameObject.SetActive(false);

        boosterBtn.gameObject.SetActive(false);

        windowTitle.text = GetTitle();
        SetItemViewer();
    }
    /// <summary>
    /// Crafting shows the blueprint list; every other mode shows the equipped and inventory lists.
    /// </summary>
    void SetItemViewer()
    {
        if (selectedMenu == Blacksmith.craft)
        {
            blueprint.SetActive(true);
        }
        else
        {
            equip.SetActive(true);
            invetory.SetActive(true);
        }
    }
    /// <summary>
    /// Same pattern for socketing; both the open and the close branch also activate the socketing
    /// inspector.
    /// </summary>
    public void OpenSocketing()
    {
        if (isDismantling) return;
        if (isAppraising) return;

        if (selectedMenu == Blacksmith.closed) 
        {
            OpenBlacksmith();
            socketingInspector.gameObject.SetActive(true);
        }
        else if (selectedMenu == Blacksmith.socket)
        {
            CloseBlacksmith();
            socketingInspector.gameObject.SetActive(true);
            return;
        }
        selectedMenu = Blacksmith.socket;
        ResetAllWindow();
        InspectSocketNull();

        scrollView.ResetPosition();
    }
    #endregion

    /// <summary>
    /// Set by BlueprintSelect; true sends Craft down the item-recipe branch.
    /// </summary>
    private bool craftingItem = false;

    // Booster
    private int boosterId = 0;
    /// <summary>
    /// Material key of the selected booster gem, empty for none; Upgrade consumes one of it.
    /// </summary>
    private string gemId = string.Empty;
    /// <summary>
    /// Bonus added to baseRate in Upgrade's roll.
    /// </summary>
    private float rateBoost = 0;

	#region Socketing Run time

	[Header("Socketing")]
	public Transform socketingWindow;
	public GameObject socketBtn;

	/// <summary>
	/// Marker that SelectJewel moves to the clicked jewel's position.
	/// </summary>
	private Transform jewelHighlight;

	// socketing
	private UISprite s_icon;
	
	private UISprite s_iconA;
	private UISprite s_iconB;
	
	private UILabel s_nameL;
	private UILabel s_slotA;
	private UILabel s_slotB;
	
	private UILabel s_jewelInfo;

    // Jewel options

    private GameObject[] jewelOptionsInfo = new GameObject[3];

    /// <summary>
    /// Optional clips; null clips are skipped.
    /// </summary>
    public AudioClip socketStart;
    public AudioClip socketDone;

	/// <summary>
	/// Name label of the jewel picker, coloured by the jewel's rarity.
	/// </summary>
	private UILabel s_jewelName;
	
	/// <summary>
	/// Per-socket flash sprites faded by UpdateFlash.
	/// </summary>
	private UISprite flash1;
	private UISprite flash2;

    /// <summary>
    /// Nine jewel buttons filled in InitSocketViewer; jewelIndex indexes into this array.
    /// </summary>
    private BsJewels[] jewels = new BsJewels[9];
	
	/// <summary>
	/// Trail tweens reset when the picker opens and played forward for the socket that changed.
	/// </summary>
	private TweenPosition trail1;
	private TweenPosition trail2;
	#endregion
}
