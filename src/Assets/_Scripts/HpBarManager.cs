/*
 * Singleton that puts enemy overlays under one UI container: health bars and curse markers are
 * added as NGUI children, and pooled damage numbers are placed over the enemy in UI space and
 * returned to the pool after popTime.
 */
using UnityEngine;
using System.Collections;
using EZ_Pooling;

public class HpBarManager : MonoBehaviour {
	public static HpBarManager instance;

	// container under the UI root and the overlays shown on enemies
	public GameObject container;
	public GameObject hpBar;		// HpBarFollow
	public GameObject curseBar;		// SoulCurse
	public Transform damagePop;		// DamageHUD, pooled
	public Vector3 popOffset = Vector3.up * 3;
	public float popTime = 1f;

	void Awake () {
		// Other scripts reach it only through instance, so it can be used only after this Awake.
		instance = this;
	}

	public void CreateMyHpBar (Transform enemy) {
		GameObject temp = NGUITools.AddChild(container, hpBar);
		temp.GetComponent<HpBarFollow>().SetTarget(enemy);
	}

	public SoulCurse CreateCurse (Transform enemy) {
		SoulCurse temp = NGUITools.AddChild(container, curseBar).GetComponent<SoulCurse>();
		temp.DrawCurse(enemy, 0);
		return temp;
	}

	public void PopDamage (Transform enemy, float damage, bool critical) {
		Transform pop = EZ_PoolManager.Spawn(damagePop, Vector3.zero, Quaternion.identity);
		pop.SetParent(container.transform, false);
		// The enemy's world position, raised by popOffset, is converted from the game camera into
		// the UI camera's space.
		NGUIMath.OverlayPosition(pop, enemy.position + popOffset, Camera.main, UICamera.mainCamera);
		// z is zeroed so the number sits on the UI plane.
		pop.localPosition = new Vector3(pop.localPosition.x, pop.localPosition.y, 0);
		pop.GetComponent<DamageHUD>().Pop(damage, critical);
		// The coroutine runs on this manager, so the number is still despawned after the enemy is
		// destroyed.
		StartCoroutine(Despawn(pop));
	}

	IEnumerator Despawn (Transform pop) {
		yield return new WaitForSeconds(popTime);
		EZ_PoolManager.Despawn(pop);
	}
}
