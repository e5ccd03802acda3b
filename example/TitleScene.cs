/*
 * Sets up the title scene's objects in code and returns the StartScreen for the caller to drive.
 * Build runs BuildManagers first, so the data, inventory and other manager singletons exist before
 * the StartScreen object is switched on. Each object gets its references while its GameObject is
 * inactive, and a single SetActive(true) then lets its Awake run with every field already in
 * place.
 */
using UnityEngine;

// The objects the title scene ("start", build index 0) holds, as its scene file would: the persistent managers
// and the StartScreen. Each object is built inactive and switched on once its fields are set, so its Awake
// sees them, as Unity's scene loading does.
public static class TitleScene {
	public static void BuildManagers() {
		var data = new GameObject("GameDataManager");
		data.SetActive(false);
		// AttributeModifiers is added and filled before GameDataManager, so it is already on the
		// object when GameDataManager wakes.
		GameAssets.SetModifiers(data.AddComponent<AttributeModifiers>());
		var gdm = data.AddComponent<GameDataManager>();
		gdm.mainData = data.AddComponent<PlayerAttributes>();
		gdm.tempData = data.AddComponent<PlayerAttributes>();
		gdm.expTable = GameAssets.ExpTable();
		gdm.consume = data.AddComponent<PlayerConsumable>();
		gdm.conversation = data.AddComponent<ECConversationManager>();
		data.SetActive(true);

		var inventory = new GameObject("InventoryManager");
		inventory.SetActive(false);
		var im = inventory.AddComponent<InventoryManager>();
		im.equipmentSheet = GameAssets.Sheet();
		im.equipDatabase = inventory.AddComponent<EquipmentDatabase>();
		im.equipDatabase.database = GameAssets.Equipment();
		im.materialDatabase = inventory.AddComponent<ItemDatabase>();
		im.materialDatabase.database = GameAssets.Materials();
		im.consumeDatabase = inventory.AddComponent<ItemDatabase>();
		im.consumeDatabase.database = GameAssets.Consumables();
		inventory.SetActive(true);

		// These five are created active, so each one's Awake runs inside AddComponent; none of
		// them has fields to set first.
		new GameObject("DifficultyManager").AddComponent<DifficultyManager>();
		new GameObject("PlayTimeCounter").AddComponent<PlayTimeCounter>();
		new GameObject("GoogleServiceManager").AddComponent<GoogleServiceManager>();
		new GameObject("TimedBuff").AddComponent<TimedBuff>();
		new GameObject("AdManager").AddComponent<AdManager>();
	}

	public static StartScreen Build() {
		BuildManagers();
		var root = new GameObject("StartScreen");
		root.SetActive(false);
		root.AddComponent<AudioSource>();
		var screen = root.AddComponent<StartScreen>();
		var fader = new GameObject("fader");
		fader.transform.SetParent(root.transform);
		fader.AddComponent<UIWidget>();
		screen.fader = fader.AddComponent<TweenAlpha>();
		// The fader tween starts disabled, and the blink and credits children start inactive, so
		// nothing animates or shows until StartScreen turns them on.
		screen.fader.enabled = false;
		var blink = new GameObject("blink");
		blink.transform.SetParent(root.transform);
		blink.SetActive(false);
		screen.blink = blink.AddComponent<Animator>();
		screen.credits = new GameObject("credits");
		screen.credits.transform.SetParent(root.transform);
		screen.credits.SetActive(false);
		// Activated last, so StartScreen.Awake finds fader, blink and credits already assigned.
		root.SetActive(true);
		return screen;
	}
}
