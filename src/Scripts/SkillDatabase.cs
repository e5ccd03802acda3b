/*
 * Inspector-editable tuning data for four skills and four passives, with experience thresholds.
 * The structs are marked serializable so Unity shows and saves them. Each value is stored as a
 * base, delta and final triple; nothing here derives final from base and delta, so other code
 * reads these fields directly.
 */
using UnityEngine;

public class SkillDatabase : MonoBehaviour
{
	[System.Serializable]
	public struct Passive{
		public string name;
		public float baseAttributeA;
		public float deltaAttributeA;
		public float finalAttributeA;
		public float baseAttributeB;
		public float deltaAttributeB;
		public float finalAttributeB;
	}
	
	[System.Serializable]
	public struct Skill{
		public string name;
		public float baseDamageModifier;
		public float deltaDamagModifier;
		public float finalDamageModifier;
		public float baseCooldown;
		public float deltaCooldown;
		public float finalCooldown;
		public float baseCustomAttribute;
		public float deltaCustomAttribute;
		public float finalCustomAttribute;
		public float mpUsage;
	}

	public Skill tier1;	//Slash
	public Skill tier2;	//ArcLight
	public Skill tier3;	//Ethos of the Abyss
	public Skill tier4;
	
	/// <summary>
	/// Read by other code; this class only stores the thresholds.
	/// </summary>
	public int[] nextExp;

	public Passive p1;	//Critical damage chance for Melee
	public Passive p2;	//Range and MP control
	public Passive p3;	//Damage && stun/ knockback & lifesteal
	public Passive p4;

}
