// Stand-in for the Xft weapon-trail plug-in (not available here): our own code, written from the game's calls.
// It keeps whether the trail is showing and draws nothing; StopSmoothly turns it off once the fade time has passed.
using UnityEngine;

namespace XftWeapon {

	public class XWeaponTrail : MonoBehaviour {
		public bool initialized { get; private set; }
		public bool active { get; private set; }

		public void Init() {
			initialized = true;
		}

		public void Activate() {
			CancelInvoke("Deactivate");
			active = true;
		}

		public void Deactivate() {
			CancelInvoke("Deactivate");
			active = false;
		}

		public void StopSmoothly(float fadeTime) {
			CancelInvoke("Deactivate");
			Invoke("Deactivate", fadeTime);
		}
	}
}
