using UnityEngine;

// EXP needed per level: table[i] is what level i+1 needs to reach level i+2; the last level is table.Length+1.
public class EXPDataTable : ScriptableObject {

	public EXPData[] table;

	[System.Serializable]
	public class EXPData {
		public float nextLevelExp;
	}
}
