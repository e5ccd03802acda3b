/*
 * Drives a three-tab inventory screen for equipment, materials and consumables. Each Refresh
 * method reads one category's JSON strings from the InventoryManager singleton, deserializes each
 * into a fresh ScriptableObject, and writes its id and label into a pre-built grid of
 * InventoryGUIButton slots. Selecting a slot goes through Inspect, which fills a viewer from the
 * shared idx and selectedCategory fields and records the price and amount that the sell path reads
 * later. Selling, equipping, deleting and sorting write back through InventoryManager and then
 * rerun a Refresh method so the cached lists and slots follow the stored data. Init must run
 * before any UI field is used; Start, OpenInventory and OpenWithoutGUI each call it first.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryGUI : MonoBehaviour {

    /// <summary>
    /// Parents of the slot buttons. Init sizes each button array from its table's child count, so
    /// slot capacity equals the number of children in the scene, in sibling order.
    /// </summary>
    public Transform equipTable, materialTable, consumeTable;
    /// <summary>
    /// Detail panels: equipViewer shows equipment and itemViewer is shared by materials and
    /// consumables. Init resolves their labels and sprites by child path.
    /// </summary>
    public Transform equipViewer, itemViewer;
    /// <summary>
    /// Holds the PlayerEquip component for the worn gear, which Inspect compares against and
    /// EquipItem swaps into.
    /// </summary>
    public Transform equip;
    /// <summary>
    /// Marker that Inspect shows and moves onto a slot position; CloseViewer hides it.
    /// </summary>
    public Transform highlight;
    public UIScrollView scrollView;
    public GameObject sellWarning;
    public GameObject bulkSellWarning;
    public GameObject bulkSellBtn;
    /// <summary>
    /// Receives the stock and unit price of a material or consumable sale; the chosen amount comes
    /// back through InvSellerConfirm.
    /// </summary>
    public InventorySeller invSeller;

    [Header("Sound Clips")]
    public AudioClip inspectClip;
    public AudioClip equipClip;

    /// <summary>
    /// The open tab. Refresh, Inspect, EquipItem, SellItem, SellConfirm and SellProceed all branch
    /// on it, and only the three Open methods set it.
    /// </summary>
    ItemCategory selectedCategory;

    /// <summary>
    /// Slot i of each array shows entry i of the matching cached list and stored data list.
    /// </summary>
    private InventoryGUIButton[] equipItems;
    private InventoryGUIButton[] materialItems;
    private InventoryGUIButton[] consumeItems;

    private InventoryManager inventory;
    private PlayerEquip playerEq;
    private UILabel inspectLabel;

    /// <summary>
    /// Equipment rebuilt as a new list on each non-empty RefreshEquipment; it stays null until the
    /// first time there is equipment to load.
    /// </summary>
    public List<Equipment> eq;
    private List<Item> material;
    private List<Item> consumable;

    /// <summary>
    /// Guards Init, so reopening the screen does not add a second AudioSource or repeat the
    /// lookups.
    /// </summary>
    bool isInited;
    /// <summary>
    /// Once a sort flag is set, the matching Sort method returns at once until SetSortFalse clears
    /// it.
    /// </summary>
    bool equipSorted;
    bool materialSorted;
    bool consumeSorted;

    AudioSource m_audio;

    private UISprite icon;
    private UILabel nameL, level, desc;
    private UILabel mainA, mainB;
    private UILabel subA, subB, subC;
    private UILabel socketA, socketB;
    private UILabel price;

    private UISprite itemIcon;
    private UISprite socketIconA, socketIconB;
    private UILabel itemName;
    private UILabel itemDesc;
    private UILabel itemPrice;
    private GameObject consumAssign;
    private GameObject itemSellBtn;
    private GameObject itemPricetag;
    private GameObject consumRemove;
    private ConsumableGUIButton consumeA, consumeB;

    /// <summary>
    /// The entry on show. Inspect sets one of these and nulls the other; CloseViewer clears only
    /// inspectI, so inspectE keeps the last equipment piece.
    /// </summary>
    private Equipment inspectE;
    private Item inspectI;

    private bool inspectItem;

    /// <summary>
    /// Index of the inspected entry in the selected category's list; Refresh(true), Reinspect,
    /// Delete, EquipItem, ReRollSubOption and SellProceed all reuse it.
    /// </summary>
    private int idx;
    /// <summary>
    /// Entry count from the most recent Refresh method.
    /// </summary>
    private int count;
    /// <summary>
    /// Result of the last FindIndexById. ChangeFoundConsumableData, ChangeFoundMaterialData and
    /// DeleteByFoundId read it, so a search must come first.
    /// </summary>
    private int foundIdx;
    /// <summary>
    /// Unit sell price set by Inspect and read by SellItem and SellProceed.
    /// </summary>
    private int inspectedPrice;
    /// <summary>
    /// Stock of the inspected entry; equipment is always 1 because each piece sells singly.
    /// </summary>
    private int inspectedAmount;

    /// <summary>
    /// Slot last shown by InspectBringConsume, so RemoveConsumable knows which button to clear.
    /// </summary>
    ConsumeSlot inspectedSlot;

    /// <summary>
    /// Quantity chosen through invSeller; SellProceed compares it with inspectedAmount to choose a
    /// full or partial sale.
    /// </summary>
    int amountToSell;
    /// <summary>
    /// Common-equipment total worked out by BulkSell and paid out by BulkSellConfirm.
    /// </summary>
    int priceSum;

    /// <summary>
    /// Indexes of common equipment gathered by BulkSellConfirm.
    /// </summary>
    List<int> gearIndexes = new List<int>();


    /// <summary>
    /// Init comes first because the Refresh methods write into button arrays that Init builds.
    /// </summary>
    private void Start() {
        Init();
        RefreshAll();
    }

    /// <summary>
    /// Caches component lookups once. Each Transform.Find path must match the prefab hierarchy; a
    /// missing child returns null and the chained GetComponent then throws NullReferenceException.
    /// </summary>
    private void Init() {
        if (isInited) {
            return;
        }

        // The AudioSource is added at runtime; inspect and equip sounds play through it.
        m_audio = gameObject.AddComponent<AudioSource>();
        inventory = InventoryManager.instance;
        playerEq = equip.GetComponent<PlayerEquip>();

        playerEq.Init(false);
        // One button per child of the table, taken in sibling order.
        equipItems = new InventoryGUIButton[equipTable.childCount];
        for (int i = 0; i < equipItems.Length; i++) {
            equipItems[i] = equipTable.GetChild(i).GetComponent<InventoryGUIButton>();
        }

        materialItems = new InventoryGUIButton[materialTable.childCount];
        for (int i = 0; i < materialItems.Length; i++) {
            materialItems[i] = materialTable.GetChild(i).GetComponent<InventoryGUIButton>();
        }

        consumeItems = new InventoryGUIButton[consumeTable.childCount];
        for (int i = 0; i < consumeItems.Length; i++) {
            consumeItems[i] = consumeTable.GetChild(i).GetComponent<InventoryGUIButton>();
        }

        inspectLabel = transform.Find("Label").GetComponent<UILabel>();

        icon = equipViewer.Find("icon").GetComponent<UISprite>();
        nameL = equipViewer.Find("name").GetComponent<UILabel>();
        level = equipViewer.Find("level/val").GetComponent<UILabel>();
        desc = equipViewer.Find("desc").GetComponent<UILabel>();
        mainA = equipViewer.Find("mainA").GetComponent<UILabel>();
        mainB = equipViewer.Find("mainB").GetComponent<UILabel>();
        subA = equipViewer.Find("subA").GetComponent<UILabel>();
        subB = equipViewer.Find("subB").GetComponent<UILabel>();
        subC = equipViewer.Find("subC").GetComponent<UILabel>();
        socketA = equipViewer.Find("socketA/Label").GetComponent<UILabel>();
        socketB = equipViewer.Find("socketB/Label").GetComponent<UILabel>();
        socketIconA = equipViewer.Find("socketA/isi").GetComponent<UISprite>();
        socketIconB = equipViewer.Find("socketB/isi").GetComponent<UISprite>();
        price = equipViewer.Find("price/Label").GetComponent<UILabel>();

        itemIcon = itemViewer.Find("icon").GetComponent<UISprite>();
        itemName = itemViewer.Find("name").GetComponent<UILabel>();
        itemDesc = itemViewer.Find("desc").GetComponent<UILabel>();
        itemPricetag = itemViewer.Find("price").gameObject;
        itemPrice = itemViewer.Find("price/val").GetComponent<UILabel>();

        itemSellBtn = itemViewer.Find("Sell").gameObject;
        consumRemove = itemViewer.Find("Remove").gameObject;

        consumAssign = transform.Find("BringConsume").gameObject;
        consumeA = consumAssign.transform.Find("A").GetComponent<ConsumableGUIButton>();
        consumeB = consumAssign.transform.Find("B").GetComponent<ConsumableGUIButton>();

        isInited = true;
    }

    /// <summary>
    /// Shows the panel by setting sprite alpha rather than activating the object, reloads all three
    /// lists, merges duplicate materials, then reopens whichever table is active. Equipment is
    /// checked first, so it wins if several tables are active, and it is also the fallback when
    /// none is.
    /// </summary>
    public void OpenInventory() {
        GetComponent<UISprite>().alpha = 1;
        Init();
        RefreshAll();

        // Runs after RefreshAll so the material list reflects the stored data before the duplicate
        // scan.
        CheckMaterialDuplication();

        if (equipTable.gameObject.activeSelf) {
            OpenEquipments();
        }
        else if (materialTable.gameObject.activeSelf) {
            OpenMaterials();
        }
        else if (consumeTable.gameObject.activeSelf) {
            OpenConsumes();
        }
        else if (!equipTable.gameObject.activeSelf && !materialTable.gameObject.activeSelf && !consumeTable.gameObject.activeSelf) {
            OpenEquipments();
        }
    }

    /// <summary>
    /// Hides by alpha 0, closes any viewer and turns off touch on both consume slots.
    /// </summary>
    public void CloseInventory() {
        GetComponent<UISprite>().alpha = 0;
        CloseViewer();
        SetConsumeFx(false, false);
    }

    /// <summary>
    /// Rebuilds only the selected category. With autoInspect it reopens the viewer at idx, which
    /// Inspect pulls back into range if the list has shrunk.
    /// </summary>
    private void Refresh(bool autoInspect) // selected equip, material or consume
	{
        switch (selectedCategory) {
            case ItemCategory.equip:
                RefreshEquipment();
                break;
            case ItemCategory.material:
                RefreshMaterial();
                break;
            case ItemCategory.consume:
                RefreshConsume();
                break;
        }

        if (autoInspect) {
            Inspect(idx);
        }

    } // Refresh() end

    /// <summary>
    /// Blanks the first 60 equipment slots and clears eq, then rebuilds from stored data, so slots
    /// past the new count show nothing. The table needs at least 60 children, otherwise indexing
    /// throws IndexOutOfRangeException.
    /// </summary>
    public void HardResetEquipBox() {
        for (int i = 0; i < 60; i++) {
            equipItems[i].AssignValue(string.Empty, string.Empty);

            if (eq != null) {
                eq.Clear();
            }
        }

        RefreshEquipment();
    }

    /// <summary>
    /// Loads equipment JSON into eq and labels each slot with its id and enhance level. Stored
    /// equipment is capped at 60 entries.
    /// </summary>
    public void RefreshEquipment() {

        count = inventory.equipmentData.Count;

        if (count > 60) // SEWAJARNYA ga mungkin terjadi, kecuali dari kemaren dikasih begitu.
		{
            // Removes from the highest index down, so the indexes still to remove keep their
            // meaning. For example, 63 entries removes 62, 61 and 60.
            for (int i = count - 1; i >= 60; i--) {
                inventory.RemoveAt(i, ItemCategory.equip);
            }
            // Rebuilds whichever category is selected, not necessarily equipment, and returns
            // without building eq here.
            Refresh(false);
            return;
        }
        else if (count == 0) {
            if (eq != null) {
                eq.Clear();
            }
        }
        else {
            // Each entry gets a new Equipment instance overwritten from its JSON. A piece at
            // enhance level 3 shows "+3" on its slot.
            eq = new List<Equipment>();

            for (int i = 0; i < count; i++) {
                eq.Add(ScriptableObject.CreateInstance<Equipment>());
                JsonUtility.FromJsonOverwrite(inventory.equipmentData[i], eq[i]);
                equipItems[i].AssignValue(eq[i].id, "+" + eq[i].enhanceLevel);
            }
        }
    }

    /// <summary>
    /// Loads material JSON into a new list, labels each slot with its amount, then hands the list
    /// to InventoryManager.RefactorMaterial.
    /// </summary>
    public void RefreshMaterial() {

        count = inventory.materialData.Count;

        if (count == 0) {
            if (material != null) {
                material.Clear();
            }
        }
        else {
            material = new List<Item>();

            for (int i = 0; i < count; i++) {
                material.Add(ScriptableObject.CreateInstance<Item>());
                JsonUtility.FromJsonOverwrite(inventory.materialData[i], material[i]);
                materialItems[i].AssignValue(material[i].id, material[i].amount.ToString());
            }

            inventory.RefactorMaterial(material);
        }
    }

    /// <summary>
    /// Same pattern as RefreshMaterial, for consumables. It always closes the viewer, even when the
    /// list is empty.
    /// </summary>
    public void RefreshConsume() {
        count = inventory.consumeData.Count;

        if (count == 0) {
            if (consumable != null) {
                consumable.Clear();
            }
        }
        else {
            consumable = new List<Item>();

            for (int i = 0; i < count; i++) {
                consumable.Add(ScriptableObject.CreateInstance<Item>());
                JsonUtility.FromJsonOverwrite(inventory.consumeData[i], consumable[i]);
                consumeItems[i].AssignValue(consumable[i].id, consumable[i].amount.ToString());
            }

            inventory.RefactorConsumable(consumable);
        }
        CloseViewer();
    }

    private void RefreshAll() {

        RefreshEquipment();
        RefreshMaterial();
        RefreshConsume();
    }

    /// <summary>
    /// Finds the first pair of materials that share an id, sets that id's amount to the pair's sum,
    /// deletes the later entry, and recurses until no pair remains. For example, [ore 3, gem 1, ore
    /// 2] sets ore to 5 and removes index 2; the next pass finds no pair. Recursion depends on
    /// DeleteMaterialByIndex calling RefreshMaterial so the rescan sees the rebuilt list.
    /// </summary>
    private void CheckMaterialDuplication() {

        if (material == null) {
            return;
        }

        bool duplicate = false;
        // This local idx hides the field, so the inspected index is not touched.
        int idx = -1;
        string temp = string.Empty;

        for (int i = 0; i < material.Count; i++) {
            temp = material[i].id;
            for (int j = i + 1; j < material.Count; j++) {
                if (temp == material[j].id) {
                    duplicate = true;
                    idx = j;
                    inventory.ChangeMaterialAmount(temp, material[i].amount + material[j].amount);
                    // Stops at the first match for this i; the outer check below then ends the
                    // scan.
                    break;
                }
            }
            if (duplicate) break;

        }

        if (duplicate) {
            DeleteMaterialByIndex(idx);
            CheckMaterialDuplication();
        }

    }

    /// <summary>
    /// Returns the cached list itself, not a copy, so changes made by a caller show up here; it is
    /// null before any equipment has loaded.
    /// </summary>
    public List<Equipment> GetEquipList() {
        return eq;
    }

    /// <summary>
    /// Opens the viewer for the selected category at index. If the stored data or cached list is
    /// empty, it closes the viewer instead. An index at or past the end is pulled back by one, so
    /// deleting the last of 5 entries turns idx 5 into 4; a negative index becomes 0.
    /// </summary>
    public void Inspect(int index) {
        switch (selectedCategory)
        {
            case ItemCategory.equip:
                if (inventory.equipmentData.Count == 0)
                {
                    CloseViewer();
                    return;
                }
                if (eq == null)
                {
                    CloseViewer();
                    return;
                }
                else if (eq.Count == 0)
                {
                    CloseViewer();
                    return;
                }

                if (index >= eq.Count)
                {
                    index--;
                }
                if (index < 0)
                {
                    index = 0;
                }

                if (!equipViewer.gameObject.activeInHierarchy)
                {
                    equipViewer.gameObject.SetActive(true);
                }

                // The clamped index is stored so later equip, sell and delete calls act on the
                // entry shown.
                idx = index;
                inspectE = eq[idx];
                inspectI = null;

                icon.spriteName = inspectE.id;
                // Name colour follows rarity: rare is cyan, epic is orange, anything else is
                // white.
                if(inspectE.rarity == Rarity.rare)
                {
                    nameL.color = new Color(0, 1, 1); //Cyan
                }
                else if(inspectE.rarity == Rarity.epic)
                {
                    nameL.color = new Color(1f, 0.5f, 0); //Orange
                }
                else
                {
                    nameL.color = Color.white;
                }

                // The baseline is the worn piece of the same type, its main options scaled by its
                // own enhance level. calcOne and calcTwo are the inspected piece's own values
                // scaled the same way.
                float mainOne = InventoryManager.GetEnhancedValue(EquipMainOpt(inspectE.type, true), EquipEnhance(inspectE.type));
                float mainTwo = InventoryManager.GetEnhancedValue(EquipMainOpt(inspectE.type, false), EquipEnhance(inspectE.type));
                float calcOne = InventoryManager.GetEnhancedValue(inspectE.mainOption1.value, inspectE.enhanceLevel);
                float calcTwo = InventoryManager.GetEnhancedValue(inspectE.mainOption2.value, inspectE.enhanceLevel);
                float diffOne = 0;
                float diffTwo = 0;
                // A diff stays 0 when the worn value is 0, and MainStatDifference then adds
                // nothing. For example, worn ATK 100 against inspected 120 gives diff 20, shown as
                // a green "(+20)".
                if (mainOne != 0) {
                    diffOne = calcOne - mainOne;
                }
                if (mainTwo != 0){
                    diffTwo = calcTwo - mainTwo;
                }

                nameL.text = inspectE.m_name;
                if (inspectE.enhanceLevel > 0)
                {
                    nameL.text += " +" + inspectE.enhanceLevel;
                }

                level.text = inspectE.levelReq.ToString();
                // The level value turns red when MainMenu reports that the requirement is not met.
                if(MainMenu.instance.LevelRequirementPassed(inspectE.levelReq, false))
                {
                    level.color = Color.white;
                }
                else
                {
                    level.color = Color.red;
                }
                desc.text = inspectE.description;
                // The bracketed hex codes are NGUI colour markup, with "[-]" ending the colour, so
                // the main stat shows in yellow.
                mainA.text = "[ffff00]" + OptionLabel(inspectE.mainOption1.option, calcOne) + "[-]";
                if (diffOne > 0) {
                    mainA.text += MainStatDifference(inspectE.mainOption1.option, diffOne, true);
                }
                else {
                    mainA.text += MainStatDifference(inspectE.mainOption1.option, diffOne, false);
                }
                // The second main option is shown only when its raw value is positive; otherwise
                // the label is blanked.
                if (inspectE.mainOption2.value > 0)
                {
                    mainB.text = "[ffff00]" + OptionLabel(inspectE.mainOption2.option, calcTwo) + "[-]";
                    if (diffTwo > 0) {
                        mainB.text += MainStatDifference(inspectE.mainOption2.option, diffTwo, true);
                    }
                    else {
                        mainB.text += MainStatDifference(inspectE.mainOption2.option, diffTwo, false);
                    }
                }
                else
                {
                    mainB.text = string.Empty;
                }
                // The first sub option is always written; the second and third are blanked when
                // set to Options.None.
                subA.text = OptionLabel(inspectE.subOption1.option, inspectE.subOption1.value);
                if (inspectE.subOption2.option!=Options.None)
                {
                    subB.text = OptionLabel(inspectE.subOption2.option, inspectE.subOption2.value);
                }
                else
                {
                    subB.text = string.Empty;
                }
                if (inspectE.subOption3.option != Options.None)
                {
                    subC.text = OptionLabel(inspectE.subOption3.option, inspectE.subOption3.value);
                }
                else
                {
                    subC.text = string.Empty;
                }
                // A filled socket shows its option label and jewel sprite; an empty one shows
                // "empty socket" with no sprite.
                if (inspectE.socket1.option!=Options.None)
                {
                    socketA.text = OptionLabel(inspectE.socket1.option, inspectE.socket1.value);
                    socketIconA.spriteName = JewelIcon(inspectE.socket1.option);
                }
                else
                {
                    socketA.text = "empty socket";
                    socketIconA.spriteName = string.Empty;
                }
                if (inspectE.socket2.option!=Options.None)
                {
                    socketB.text = OptionLabel(inspectE.socket2.option, inspectE.socket2.value);
                    socketIconB.spriteName = JewelIcon(inspectE.socket2.option);
                }
                else
                {
                    socketB.text = "empty socket";
                    socketIconB.spriteName = string.Empty;
                }

                // "{0:#,0}" adds group separators with no decimals, so 12500 shows as "12,500"
                // under an English culture.
                price.text = string.Format("{0:#,0}", inspectE.sellPrice);
                inspectedPrice = inspectE.sellPrice;
                inspectedAmount = 1;
                break;

            case ItemCategory.material:
                if (inventory.materialData.Count == 0)
                {
                    CloseViewer();
                    return;
                }
                if (material == null)
                {
                    CloseViewer();
                    return;
                }
                else if(material.Count == 0)
                {
                    CloseViewer();
                    return;
                }

                if(index >= material.Count)
                {
                    index--;
                }
                if (index < 0)
                {
                    index = 0;
                }

                if (!itemViewer.gameObject.activeInHierarchy)
                {
                    itemViewer.gameObject.SetActive(true);
                }

                idx = index;
                inspectI = material[idx];
                inspectE = null;

                itemIcon.spriteName = inspectI.id;
                itemName.text = inspectI.m_name;
                itemDesc.text = inspectI.description;
                itemPrice.text = string.Format("{0:#,0}", inspectI.sellPrice);
                
                // A stack of zero or less hides the sell button.
                if(inspectI.amount <= 0)
                    itemSellBtn.SetActive(false);
                else
                    itemSellBtn.SetActive(true);

                inspectedPrice = inspectI.sellPrice;
                inspectedAmount = inspectI.amount;
                break;

            case ItemCategory.consume:
                
                if (inventory.consumeData.Count == 0)
                {
                    CloseViewer();
                    return;
                }
                if (consumable == null)
                {
                    CloseViewer();
                    return;
                }
                else if (consumable.Count == 0)
                {
                    CloseViewer();
                    return;
                }

                if (index >= consumable.Count)
                {
                    index--;
                }
                if (index < 0)
                {
                    index = 0;
                }

                if (!itemViewer.gameObject.activeInHierarchy)
                {
                    itemViewer.gameObject.SetActive(true);
                }

                // In the consumable view, sell is shown, remove is hidden, and both consume slots
                // become touchable with effects on.
                itemSellBtn.SetActive(true);
                consumRemove.SetActive(false);
                SetConsumeFx(true, true);

                idx = index;
                inspectI = consumable[idx];
                inspectE = null;

                itemIcon.spriteName = inspectI.id;
                itemName.text = inspectI.m_name;
                itemDesc.text = inspectI.description;
                itemPrice.text = string.Format("{0:#,0}", inspectI.sellPrice);

                if (inspectI.amount <= 0)
                    itemSellBtn.SetActive(false);
                else
                    itemSellBtn.SetActive(true);

                inspectedPrice = inspectI.sellPrice;
                inspectedAmount = inspectI.amount;

                break;
        }
        // The highlight is activated if hidden and moved onto the slot position in both branches.
        if (!highlight.gameObject.activeSelf)
        {
            highlight.position = equipItems[idx].transform.position;
            highlight.gameObject.SetActive(true);
        }
        else
        {
            highlight.position = equipItems[idx].transform.position;
        }

        // The inspect sound plays only when a clip is assigned.
        if (inspectClip)
        {
            m_audio.PlayOneShot(inspectClip);
        }

    } // Inspect() end

    /// <summary>
    /// Maps the nine jewel options, in groups of three, to a jewel sprite name; any other option
    /// gives an empty string. The mapping is the same as JewelIcon's.
    /// </summary>
    string GetSocketJewelName(Options opt) {
        string str = string.Empty;
        switch (opt) {
            case Options.Burst:
            case Options.Conserve:
            case Options.Recharge:
                str = "jewel_courage_r";
                break;

            case Options.Frenzy:
            case Options.Focus:
            case Options.Temper:
                str = "jewel_protection_r";
                break;

            case Options.LifeSteal:
            case Options.ManaSteal:
            case Options.Resistance:
                str = "jewel_endurance_r";
                break;
        }
        return str;
    }

    /// <summary>
    /// Shows a consumable held in a bring slot. Sell is hidden and remove is shown, and the slot is
    /// remembered for RemoveConsumable. idx and inspectI are left unchanged.
    /// </summary>
    public void InspectBringConsume(Item e, ConsumeSlot slot) {
        
        inspectedSlot = slot;
        if (!itemViewer.gameObject.activeInHierarchy) {
            itemViewer.gameObject.SetActive(true);
        }

        itemSellBtn.SetActive(false);
        consumRemove.SetActive(true);
        SetConsumeFx(true, false);

        itemIcon.spriteName = e.id;
        itemName.text = e.m_name;
        itemDesc.text = e.description;
        itemPrice.text = string.Format("{0:#,0}", e.sellPrice);
    }

    /// <summary>
    /// Any slot other than A is treated as B.
    /// </summary>
    public void RemoveConsumable() {
        if (inspectedSlot == ConsumeSlot.A) {
            consumeA.RemoveSelected();
        }
        else {
            consumeB.RemoveSelected();
        }
        CloseViewer();
    }

    /// <summary>
    /// Reads main option 1 or 2 from the worn piece matching type. Types not listed return 0, which
    /// Inspect treats as having nothing to compare.
    /// </summary>
    float EquipMainOpt(EquipmentType type, bool option1) {
        float val = 0;

        if(option1) {
            switch(type) {
                case EquipmentType.armor: val = playerEq.GetArmor().mainOption1.value; break;
                case EquipmentType.glove: val = playerEq.GetGlove().mainOption1.value; break;
                case EquipmentType.shoes: val = playerEq.GetShoes().mainOption1.value; break;
                case EquipmentType.weapon: val = playerEq.GetWeapon().mainOption1.value; break;
            }
        }
        else {
            switch (type) {
                case EquipmentType.armor: val = playerEq.GetArmor().mainOption2.value; break;
                case EquipmentType.glove: val = playerEq.GetGlove().mainOption2.value; break;
                case EquipmentType.shoes: val = playerEq.GetShoes().mainOption2.value; break;
                case EquipmentType.weapon: val = playerEq.GetWeapon().mainOption2.value; break;
            }
        }

        return val;
    }
    /// <summary>
    /// Enhance level of the worn piece of that type, or 0 for a type not listed.
    /// </summary>
    int EquipEnhance(EquipmentType type) {
        int lvl = 0;

        switch (type) {
            case EquipmentType.armor: lvl = playerEq.GetArmor().enhanceLevel; break;
            case EquipmentType.glove: lvl = playerEq.GetGlove().enhanceLevel; break;
            case EquipmentType.shoes: lvl = playerEq.GetShoes().enhanceLevel; break;
            case EquipmentType.weapon: lvl = playerEq.GetWeapon().enhanceLevel; break;
        }

        return lvl;
    }

    /// <summary>
    /// Builds the coloured comparison suffix. A zero value returns an empty string. plusVal picks
    /// green "(+" or red "("; a negative value carries its own minus sign. For example, CRIT -12.5
    /// gives " [ff0000](-12.50%)[-]", and ATK -12.5 floors to -13.
    /// </summary>
    string MainStatDifference(Options opt, float val, bool plusVal) {
        if (val == 0) {
            return string.Empty;
        }

        string str = " ";
        if(plusVal) {
            str += "[00ff00](+";
        } else {
            str += "[ff0000](";
        }

        switch (opt) {
            case Options.ATK:
                str += Mathf.FloorToInt(val);
                break;
            case Options.CRIT:
                str += val.ToString("F2") + "%";
                break;
            case Options.DEF:
                str += Mathf.FloorToInt(val);
                break;
            case Options.ASPD:
                str += val.ToString("F2") + "%";
                break;
            case Options.HP:
                str += Mathf.FloorToInt(val);
                break;
        }

        str += ")[-]";
        return str;
    }

    /// <summary>
    /// Builds the display text for one stat. Flat stats are floored to integers, and percentage or
    /// regen stats use two decimals, so ASPD 3.456 shows "Attack Speed + 3.46%". Jewel options get
    /// a colour tag per group of three, and options not listed give an empty string.
    /// </summary>
    public string OptionLabel(Options opt, float val) {
        string str = string.Empty;

        switch (opt) {
            case Options.ATK:
                str = "Damage + " + Mathf.FloorToInt(val);
                break;
            case Options.CRIT:
                str = "Critical + " + val.ToString("F2") + "%";
                break;
            case Options.DEF:
                str = "Defense + " + Mathf.FloorToInt(val);
                break;
            case Options.ASPD:
                str = "Attack Speed + " + val.ToString("F2") + "%";
                break;
            case Options.HP:
                str = "Max HP + " + Mathf.FloorToInt(val);
                break;
            case Options.HP_regen:
                str = "HP Regen + " + val.ToString("F2");
                break;
            case Options.MP:
                str = "Max MP + " + Mathf.FloorToInt(val);
                break;
            case Options.MP_regen:
                str = "MP Regen + " + val.ToString("F2");
                break;
            case Options.CooldownReduce:
                str = "Skill Cooldown - " + val.ToString("F2") + "%";
                break;
            case Options.StunResist:
                str = "Stun Resist + " + val.ToString("F2") + "%";
                break;
            case Options.FlameResist:
                str = "Burn Resist + " + val.ToString("F2") + "%";
                break;
            case Options.IceResist:
                str = "Freeze Resist + " + val.ToString("F2") + "%";
                break;
            case Options.PoisonResist:
                str = "Poison Resist + " + val.ToString("F2") + "%";
                break;
            case Options.STR:
                str = "Strength + " + Mathf.FloorToInt(val);
                break;
            case Options.AGI:
                str = "Agility + " + Mathf.FloorToInt(val);
                break;
            case Options.INT:
                str = "Intelligence + " + Mathf.FloorToInt(val);
                break;
            case Options.VIT:
                str = "Vitality + " + Mathf.FloorToInt(val);
                break;

            case Options.Burst:
                str = "[FF5555]Limit Break + " + val.ToString("F2") + "%";
                break;
            case Options.Conserve:
                str = "[FF5555]Conserve + " + val.ToString("F2") + "%";
                break;
            case Options.Recharge:
                str = "[FF5555]Recharge + " + val.ToString("F2") + "%";
                break;
            case Options.Frenzy:
                str = "[FFAE00]Frenzy + " + val.ToString("F2") + "%";
                break;
            case Options.Focus:
                str = "[FFAE00]Focus + " + val.ToString("F2") + "%";
                break;
            case Options.Temper:
                str = "[FFAE00]Temper + " + val.ToString("F2") + "%";
                break;
            case Options.LifeSteal:
                str = "[FF62FB]Life Steal + " + val.ToString("F2") + "%";
                break;
            case Options.ManaSteal:
                str = "[FF62FB]Mana Steal + " + val.ToString("F2") + "%";
                break;
            case Options.Resistance:
                str = "[FF62FB]Resistance + " + val.ToString("F2") + "%";
                break;
        }

        return str;
    }

    /// <summary>
    /// Sprite name for a socketed jewel, shared by each group of three options; other options give
    /// an empty string, which clears the socket icon.
    /// </summary>
    public string JewelIcon(Options opt) {
        string str = string.Empty;

        switch (opt) {
            case Options.Burst:
            case Options.Conserve:
            case Options.Recharge:
                str = "jewel_courage_r";
                break;
            case Options.Frenzy:
            case Options.Focus:
            case Options.Temper:
                str = "jewel_protection_r";
                break;
            case Options.LifeSteal:
            case Options.ManaSteal:
            case Options.Resistance:
                str = "jewel_endurance_r";
                break;
        }
        return str;
    }

    /// <summary>
    /// Asks the inventory to reroll sub options of the entry at idx, passing a new three-element
    /// flag array that is all false. Only that entry's JSON is then reloaded into the existing
    /// object before the data is marked updated and the viewer refreshed.
    /// </summary>
    public void ReRollSubOption() {
        inventory.RerollSubOption(idx, new bool[3]);
        JsonUtility.FromJsonOverwrite(inventory.equipmentData[idx], eq[idx]);
        inventory.DataUpdated();
        Inspect(idx);
    }

    /// <summary>
    /// Sorts eq in place, since listEq is assigned the same list object, by sell price and then
    /// enhance level, both descending. The sorted JSON is written back through CopyList and the
    /// selected category is rebuilt. It runs once until SetSortFalse clears the flag, and does
    /// nothing on empty data or an empty list.
    /// </summary>
    public void SortEquip() {
        if(equipSorted) {
            return;
        }

        if(inventory.equipmentData.Count == 0) {
            return;
        } else if(eq == null) {
            return;
        } else if(eq.Count == 0) {
            return;
        }

        List<Equipment> listEq = new List<Equipment>();
        listEq = eq;
        listEq.Sort(new eq_sortdescend());

        List<string> tempS = new List<string>();
        for (int i = 0; i < listEq.Count; i++) {
            tempS.Add(listEq[i].GetJsonData());
        }

        inventory.CopyList(tempS, ItemCategory.equip);
        equipSorted = true;
        Refresh(false);
    }

    /// <summary>
    /// Only sets the flag and refreshes the selected category; it runs once until SetSortFalse
    /// clears the flag.
    /// </summary>
    public void SortMaterial() {
        if (materialSorted) {
            return;
        }

        if (inventory.materialData.Count == 0) {
            return;
        } else if (material == null) {
            return;
        } else if (material.Count == 0) {
            return;
        }

        materialSorted = true;
        Refresh(false);
    }

    /// <summary>
    /// Same as SortMaterial, for consumables.
    /// </summary>
    public void SortConsume() {
        if (consumeSorted) {
            return;
        }

        if (inventory.consumeData.Count == 0) {
            return;
        } else if (consumable == null) {
            return;
        } else if (consumable.Count == 0) {
            return;
        }

        consumeSorted = true;
        Refresh(false);
    }

    void SortAll() {
        SortEquip();
        SortMaterial();
        SortConsume();
    }

    /// <summary>
    /// Linear search that returns the first index whose id equals key, or -1, and stores it in
    /// foundIdx. On an empty list the loop never runs and the previous foundIdx is returned, which
    /// is why the return-by-id wrappers check for empty first. A null list throws.
    /// </summary>
    public int FindIndexById(string key, ItemCategory cat) {

        switch(cat) {

            case ItemCategory.equip:
                for (int i = 0; i < eq.Count; i++) {
                    if (eq[i].id == key) {
                        foundIdx = i;
                        break;
                    }
                    else {
                        foundIdx = -1;
                    }
                }
                break;

            case ItemCategory.consume:
                for (int i = 0; i < consumable.Count; i++) {
                    if (consumable[i].id == key) {
                        foundIdx = i;
                        break;
                    }
                    else {
                        foundIdx = -1;
                    }
                }
                break;

            case ItemCategory.material:
                for (int i = 0; i < material.Count; i++) {
                    if (material[i].id == key) {
                        foundIdx = i;
                        break;
                    }
                    else {
                        foundIdx = -1;
                    }
                }
                break;

        }
        return foundIdx;
    }

    /// <summary>
    /// Checks for a null or empty list before searching, then maps -1 to null.
    /// </summary>
    public Equipment returnEquipById(string key) {
        if (eq == null || eq.Count == 0) {
            return null;
        }
        int idx = FindIndexById(key, ItemCategory.equip);
        if (idx == -1) {
            return null;
        }
        return eq[idx];
    }

    public Item returnItemById(string key) {
        if (consumable == null || consumable.Count == 0) {
            return null;
        }
        int idx = FindIndexById(key, ItemCategory.consume);
        if (idx == -1) {
            return null;
        }
        return consumable[idx];
    }

    public Item returnMaterialById(string key) {
        if (material == null || material.Count == 0) {
            return null;
        }
        int idx = FindIndexById(key, ItemCategory.material);
        if (idx == -1) {
            return null;
        }
        return material[idx];
    }

    /// <summary>
    /// Acts only in the equipment tab. A weapon must first pass the character check derived from
    /// its id, then any piece must pass the level check. The entry at idx is swapped with the worn
    /// piece: if the removed piece has level requirement 1 its slot is deleted, otherwise the slot
    /// is overwritten with the removed piece's JSON. Then it saves and reinspects the same idx.
    /// </summary>
    public void EquipItem() {
        switch (selectedCategory) {

            case ItemCategory.equip:

                if (inspectE.type == EquipmentType.weapon) {
                    if (!MainMenu.instance.CharacterRequirementPassed(GetCharacter(inspectE.id))) {
                        return;
                    }
                }

                if (MainMenu.instance.LevelRequirementPassed(inspectE.levelReq, true)) {

                    Equipment replaceEquip = playerEq.ChangeEquip(eq[idx].type, eq[idx]);
                    if (equipClip) {
                        m_audio.PlayOneShot(equipClip);
                    }

                    if (replaceEquip.levelReq == 1) {
                        Delete(idx, ItemCategory.equip);
                    }
                    else {
                        inventory.ChangeDataAt(idx, replaceEquip.GetJsonData(), selectedCategory);
                    }
                    CloseViewer();
                    playerEq.Save();
                    inventory.DataUpdated();
                    Refresh(true);
                }
                break;
        }
    }

    /// <summary>
    /// Picks the character from the id's first letter, defaulting to Alaster for any other letter.
    /// An empty key makes Substring throw ArgumentOutOfRangeException.
    /// </summary>
    Character GetCharacter(string key) {
        Character res = Character.Alaster;

        switch(key.Substring(0,1)) {
            case "a": res = Character.Alaster; break;
            case "e": res = Character.Edna; break;
            case "l": res = Character.Louisa; break;
            case "s": res = Character.Soul; break;
        }

        return res;
    }

    public void WarningSellCancel() {
        sellWarning.SetActive(false);
    }

    /// <summary>
    /// Writes at idx only while the consumable tab is open, so a stale idx from another tab is not
    /// used.
    /// </summary>
    public void ChangeConsumableData(string newData) {
        if (selectedCategory == ItemCategory.consume) {
            inventory.ChangeDataAt(idx, newData, selectedCategory);
        }
    }

    /// <summary>
    /// Uses foundIdx, so FindIndexById for the same consumable must run first.
    /// </summary>
    public void ChangeFoundConsumableData(string newData) {
        inventory.ChangeDataAt(foundIdx, newData, ItemCategory.consume);
    }

    public void AddMaterial(string key, int amount) {
        inventory.AddItem(key, ItemCategory.material, amount);
    }

    public void ChangeFoundMaterialData(string newData) {
        inventory.ChangeDataAt(foundIdx, newData, ItemCategory.material);
    }

    /// <summary>
    /// Equipment goes through the MainMenu sell window. Materials and consumables go to invSeller
    /// with the current stock and unit price, and the chosen quantity comes back through
    /// InvSellerConfirm.
    /// </summary>
    public void SellItem() {
        if(selectedCategory == ItemCategory.equip) {
            MainMenu.instance.OpenSellWindow();
        } else {
            invSeller.Sell(this, inspectedAmount, inspectedPrice);
        }
    }

    /// <summary>
    /// An epic piece or one at enhance level 5 or above shows the warning and cancels the MainMenu
    /// sale instead of selling. Other equipment and all items go straight to SellProceed.
    /// </summary>
    public void SellConfirm()
    {
        if (selectedCategory == ItemCategory.equip)
        {
            if (inspectE.rarity == Rarity.epic || inspectE.enhanceLevel >= 5)
            {
                sellWarning.SetActive(true);
                MainMenu.instance.CancelSell();
                return;
            }
            else
            {
                SellProceed();
            }
        }
        else
        {
            SellProceed();
        }
    }

    /// <summary>
    /// Pays price times amount. For example, a material priced 50 with stock 8 and amountToSell 3
    /// takes the partial branch: the stock drops by 3, 150 gold is added, inspectedAmount becomes 5
    /// and the viewer closes. With amountToSell 8 or more, 400 gold is paid and the entry is
    /// deleted. Equipment always sells whole and ignores amountToSell.
    /// </summary>
    public void SellProceed()
    {
        if (sellWarning.activeSelf)
        {
            WarningSellCancel();
        }

        if (selectedCategory == ItemCategory.equip)
        {
            MainMenu.instance.AddGold(inspectedPrice * inspectedAmount);
            // The price is zeroed after payout, so a second payout before the next Inspect adds 0
            // gold.
            inspectedPrice = 0;
            inspectedAmount = 0;
            DeleteByIndex(idx, selectedCategory);
        }
        else
        {
            if (amountToSell >= inspectedAmount)
            {
                MainMenu.instance.AddGold(inspectedPrice * inspectedAmount);
                inspectedPrice = 0;
                inspectedAmount = 0;
                DeleteByIndex(idx, selectedCategory);
            }
            else
            {
                if (selectedCategory == ItemCategory.material)
                {
                    InventoryManager.instance.ReduceMaterial(inspectI.id, amountToSell);
                    RefreshMaterial();
                }
                else
                {
                    InventoryManager.instance.ReduceConsume(inspectI.id, amountToSell);
                    RefreshConsume();
                }
                MainMenu.instance.AddGold(inspectedPrice * amountToSell);
                inspectedPrice = 0;
                inspectedAmount-= amountToSell;
                CloseViewer();
            }
        }
    }

    /// <summary>
    /// Callback from invSeller; the stored amount is what SellProceed compares with the stock.
    /// </summary>
    public void InvSellerConfirm(int amt) {
        amountToSell = amt;
        SellProceed();
    }

    /// <summary>
    /// Adds up the sell prices of every common piece and, if the total is above 0, shows the
    /// confirmation with that total. priceSum is kept for BulkSellConfirm.
    /// </summary>
    public void BulkSell() {
        priceSum = 0;
        foreach (Equipment e in eq) {
            if (e.rarity == Rarity.common) {
                priceSum += e.sellPrice;
            }
        }
        string prc = string.Format("{0:#,0}", priceSum);
        
        if (priceSum > 0) {
            bulkSellWarning.SetActive(true);
            bulkSellWarning.transform.Find("Sprite/Label").GetComponent<UILabel>().text = "Selling all Common gears\nfor [ffff00]" + prc + " G[-]?";
        }
        else {
            return;
        }
    }

    /// <summary>
    /// Removes every common piece, pays the priceSum worked out by BulkSell, and resets the
    /// equipment slots. The pieces are not rescanned for price at this step.
    /// </summary>
    public void BulkSellConfirm() {
        gearIndexes.Clear();
        gearIndexes = new List<int>();
        // i holds the count fixed at the start, and j walks every entry.
        for (int i = eq.Count, j = 0; j < i; j++) {
            Equipment e = eq[j];
            if (e.rarity == Rarity.common) {
                gearIndexes.Add(j);
            }
        }

        // Removal goes from the highest index down so earlier indexes do not shift. For example,
        // commons at 1, 4 and 7 are removed as 7, 4, 1.
        gearIndexes.Sort(new SortIntDescending());
        foreach (int idx in gearIndexes) {
            inventory.RemoveAt(idx, ItemCategory.equip);
        }
        // A full reset is needed because many slots can empty at once, while Delete blanks only
        // one.
        HardResetEquipBox();
        gearIndexes.Clear();
        MainMenu.instance.AddGold(priceSum);
        inspectedPrice = 0;
        inspectedAmount = 0;
        CloseViewer();
        BulkSellCancel();
    }

    public void BulkSellCancel() {
        bulkSellWarning.SetActive(false);
    } 

    /// <summary>
    /// Deletes the entry at the inspected idx.
    /// </summary>
    public void DeleteItem(ItemCategory category) { // delete AND refresh Inventory GUI
        Delete(idx, category);
    }

    public void DeleteByIndex(int index, ItemCategory cat) {
        Delete(index, cat);
    }

    public void DeleteByFoundId(ItemCategory cat) {
        Delete(foundIdx, cat);
    }

    /// <summary>
    /// Removes the entry from storage, then blanks the slot at the old last position. The cached
    /// list still has the old count, and the rebuilt list is one shorter, so that slot would keep
    /// stale content; deleting index 2 of 5 blanks slot 4 and the refresh rewrites slots 0 to 3.
    /// For items, DeleteMaterial and DeleteConsumable read inspectI.id, so they must run before
    /// CloseViewer clears it. For equipment the viewer ends closed, while for items it is reopened
    /// on the clamped idx.
    /// </summary>
    void Delete(int _idx, ItemCategory cat) {
        inventory.RemoveAt(_idx, cat);
        switch (cat) {
            case ItemCategory.equip:
                equipItems[eq.Count - 1].AssignValue(string.Empty, string.Empty);
                RefreshEquipment();
                Inspect(idx);
                CloseViewer();
                break;

            case ItemCategory.material:
                materialItems[material.Count - 1].AssignValue(string.Empty, string.Empty);
                inventory.DeleteMaterial(inspectI.id);
                CloseViewer();
                RefreshMaterial();
                Inspect(idx);
                break;

            case ItemCategory.consume:
                consumeItems[consumable.Count - 1].AssignValue(string.Empty, string.Empty);
                inventory.DeleteConsumable(inspectI.id);
                CloseViewer();
                RefreshConsume();
                Inspect(idx);
                break;
        }
    }

    /// <summary>
    /// Deletes a material by id. The local idx hides the field, and DeleteMaterial also gets the
    /// key after the entry is removed.
    /// </summary>
    public void DeleteMaterialByKey(string key) {

        int idx = FindIndexById(key, ItemCategory.material);

        inventory.RemoveAt(idx, ItemCategory.material);
        materialItems[material.Count - 1].AssignValue(string.Empty, string.Empty);
        inventory.DeleteMaterial(key);
        RefreshMaterial();
    }

    /// <summary>
    /// Removes only the indexed entry and skips DeleteMaterial, so the id kept by
    /// CheckMaterialDuplication's merge stays stored.
    /// </summary>
    public void DeleteMaterialByIndex(int _idx) {
        inventory.RemoveAt(_idx, ItemCategory.material);
        materialItems[material.Count - 1].AssignValue(string.Empty, string.Empty);
        RefreshMaterial();
    }

    /// <summary>
    /// Orders by sell price descending, then by enhance level descending. Two pieces priced 100 at
    /// +2 and +5 put the +5 first.
    /// </summary>
    private class eq_sortdescend : IComparer<Equipment>
    {
        public int Compare(Equipment x, Equipment y)
        {
            int compare = x.enhanceLevel.CompareTo(y.enhanceLevel);
            int compare1 = x.sellPrice.CompareTo(y.sellPrice);

            if (compare1 != 0)
            {
                return -compare1;
            }
            else
            {
                return -compare;
            }
        }
    }

    /// <summary>
    /// Orders items by sell price descending; equal prices compare as equal.
    /// </summary>
    private class item_sortdescend : IComparer<Item>
    {
        public int Compare(Item x, Item y)
        {
            int compare = x.sellPrice.CompareTo(y.sellPrice);

            if (compare != 0)
            {
                return -compare;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// The Unity null checks skip references that are unassigned or destroyed. Only inspectI is
    /// cleared; idx and inspectE remain, so Reinspect or Refresh(true) can reopen the same entry.
    /// </summary>
    public void CloseViewer() {
        if (equipViewer) {
            equipViewer.gameObject.SetActive(false);
        }
        if (itemViewer) {
            itemViewer.gameObject.SetActive(false);
        }
        if (highlight) {
            highlight.gameObject.SetActive(false);
        }

        SetConsumeFx(false, false);
        inspectI = null;
    }

    /// <summary>
    /// Reopens the viewer at the stored idx, which Inspect clamps.
    /// </summary>
    public void Reinspect() {
        Inspect(idx);
    }

    /// <summary>
    /// Resets the scroll, shows only the equipment table, hides the consumable assignment panel,
    /// shows bulk sell, then selects the category and applies the one-time sort.
    /// </summary>
    public void OpenEquipments() {
        scrollView.ResetPosition();

        equipTable.gameObject.SetActive(true);
        consumeTable.gameObject.SetActive(false);
        materialTable.gameObject.SetActive(false);

        ConsumableAssignState(false);

        bulkSellBtn.SetActive(true);

        inspectLabel.text = "Equipments";
        inspectItem = false;

        CloseViewer();

        ConsumableAssignState(false);

        selectedCategory = ItemCategory.equip;

        SortEquip();
    }

    /// <summary>
    /// Shows only the material table and resets the item viewer's price tag and sell button before
    /// selecting the category.
    /// </summary>
    public void OpenMaterials() {
        scrollView.ResetPosition();

        equipTable.gameObject.SetActive(false);
        consumeTable.gameObject.SetActive(false);
        materialTable.gameObject.SetActive(true);
        itemPricetag.SetActive(true);
        itemSellBtn.SetActive(true);

        ConsumableAssignState(false);

        bulkSellBtn.SetActive(false);

        inspectLabel.text = "Materials";
        inspectItem = true;

        CloseViewer();

        selectedCategory = ItemCategory.material;
        ConsumableAssignState(false);

        SortMaterial();
    }

    /// <summary>
    /// Unlike the other tabs, this one refreshes its own list before sorting, and it leaves both
    /// consume slots touchable with effects off.
    /// </summary>
    public void OpenConsumes() {
        scrollView.ResetPosition();

        equipTable.gameObject.SetActive(false);
        consumeTable.gameObject.SetActive(true);
        materialTable.gameObject.SetActive(false);
        itemPricetag.SetActive(true);
        itemSellBtn.SetActive(true);

        ConsumableAssignState(true);

        bulkSellBtn.SetActive(false);
        
        inspectLabel.text = "Consumables";
        inspectItem = true;

        CloseViewer();

        selectedCategory = ItemCategory.consume;
        RefreshConsume();

        SortConsume();

        SetConsumeFx(true, false);
    }

    public Item GetInspectedItem() {
        return inspectI;
    }


    /// <summary>
    /// Shows or hides the panel holding the two bring slots.
    /// </summary>
    void ConsumableAssignState(bool on) {
        consumAssign.SetActive(on);
    }

    /// <summary>
    /// Applies the same touch and effect state to both slots.
    /// </summary>
    void SetConsumeFx(bool on, bool fx) {
        consumeA.SetTouch(on, fx);
        consumeB.SetTouch(on, fx);
    }

    /// <summary>
    /// Clears one category's sort flag so its next Sort call runs again.
    /// </summary>
    public void SetSortFalse(ItemCategory cat) {
        switch(cat) {
            case ItemCategory.equip: equipSorted = false; break;
            case ItemCategory.material: materialSorted = false; break;
            case ItemCategory.consume: consumeSorted = false; break;
        }
    }

    /// <summary>
    /// Loads the data and applies the one-time sorts without touching the panel's alpha, so nothing
    /// becomes visible.
    /// </summary>
    public void OpenWithoutGUI() {
        Init();
        RefreshAll();
        SortAll();
    }

    /// <summary>
    /// Orders larger values first, so 7, 4, 1 comes out of 1, 7, 4.
    /// </summary>
    class SortIntDescending : IComparer<int> {
        public int Compare(int a, int b) {
            if(a > b) {
                return -1;
            }
            if(a < b) {
                return 1;
            }
            return 0;
        }
    }
}
