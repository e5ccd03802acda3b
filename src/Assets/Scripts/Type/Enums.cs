// Enums shared across the game's scripts. Numbers are saved and cast: keep the order.

public enum Character { Alaster, Edna, Louisa, Soul }

public enum Difficulty { normal, hard, hell, abyss }

public enum ItemCategory { equip, material, consume }

public enum ItemType { hpPotion, mpPotion, cleanser }

public enum Rarity { common, rare, epic }

public enum EquipmentType { armor, glove, shoes, weapon }

// None, the 17 sub-stats an item can roll (InventoryManager.RandomizeSubOpt picks 1 to 17), then the socket options.
public enum Options {
	None,
	ATK, DEF, CRIT, ASPD, HP, MP, HP_regen, MP_regen, STR, AGI, INT, VIT,
	CooldownReduce, StunResist, FlameResist, IceResist, PoisonResist,
	Burst, Conserve, Recharge, Frenzy, Focus, Temper, LifeSteal, ManaSteal, Resistance
}

// Names are the material item ids; common and rare stand for the lower versions of the crafted item.
public enum CraftMaterials {
	none, common, rare, dull_gem,
	ironbar, silverbar, goldbar, titaniumbar, cloth, fabric, hide, leather,
	voids, wind, water, fire
}

public enum ConsumeSlot { A, B }

public enum SceneState { menu, game }

public enum Blacksmith { closed, upgrade, appraise, dismantle, craft, socket }

public enum DropItemType { gold, ruby, item, lifeorb }

public enum Debuff { burn }

public enum DebuffType { none, burn, freeze, silence }

public enum AttackType { slash, blow }

public enum ShurikenEnd { destroy, ezPooling }

public enum WandererType { healer, blademail, undefiend }

public enum RadarType { enemy, portal }

public enum MenuNPC { blacksmith, merchant, prizebox }

public enum MenuSkillList {
	Als_Counter, Als_Rend, Als_Rush, Als_Break, Als_A, Als_B, Als_C, Als_D,
	Ed_Strike, Ed_Wave, Ed_Pillar, Ed_Field, Ed_A, Ed_B, Ed_C, Ed_D,
	Lu_Trap, Lu_Siege, Lu_Rapid, Lu_Ult, Lu_A, Lu_B, Lu_C, Lu_D,
	So_Snatch, So_Reap, So_Chasm, So_Erupt, So_A, So_B, So_C, So_D
}

// In the order of IAPManager's products.
public enum IAP_Products {
	ruby1, ruby2, ruby3, ruby4, ruby5, ruby6, premium, starter, archer, xmasPack, bravePack, lnyPack,
	doubleLoot, jewelRed, jewelOrange, jewelPurple, expBoost, souru, dateFemale, dateMale
}

public enum ECConversationEvent { OnSceneStart, OnTrigger }
