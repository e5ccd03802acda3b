// Stand-in for the EZ Pooling plug-in (not available here): our own code, written from the game's calls.
// Spawn reuses a despawned copy of the prefab (else instantiates one), places and activates it and sends "OnSpawned";
// Despawn sends "OnDespawned" and deactivates the copy until a later Spawn. Destroyed copies are forgotten.
using System.Collections.Generic;
using UnityEngine;

namespace EZ_Pooling {

	public static class EZ_PoolManager {
		static readonly Dictionary<Transform, List<Transform>> pools = new Dictionary<Transform, List<Transform>>();
		static readonly HashSet<Transform> idle = new HashSet<Transform>();

		public static Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation) {
			if (prefab == null) {
				Debug.LogError("EZ_PoolManager.Spawn: the prefab is null");
				return null;
			}
			foreach (Transform dead in new List<Transform>(pools.Keys))
				if (dead == null)
					pools.Remove(dead);
			idle.RemoveWhere(t => t == null);
			if (!pools.TryGetValue(prefab, out List<Transform> pool))
				pools[prefab] = pool = new List<Transform>();
			pool.RemoveAll(t => t == null);
			Transform copy = pool.Find(t => idle.Contains(t) && !t.gameObject.activeSelf);
			if (copy == null) {
				copy = Object.Instantiate(prefab, position, rotation);
				pool.Add(copy);
			} else {
				idle.Remove(copy);
				copy.position = position;
				copy.rotation = rotation;
			}
			copy.gameObject.SetActive(true);
			copy.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		// A transform that the pool did not make is deactivated all the same, and never handed out again.
		public static void Despawn(Transform copy) {
			if (copy == null || idle.Contains(copy))
				return;
			copy.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
			copy.gameObject.SetActive(false);
			idle.Add(copy);
		}
	}
}
