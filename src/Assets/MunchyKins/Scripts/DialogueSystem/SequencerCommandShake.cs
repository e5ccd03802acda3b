/*
 * Sequencer command Shake(duration) shakes the main camera by 0.2 on x and y for duration seconds,
 * defaulting to two. When the shake completes, it restores the camera's starting position and ends
 * the command.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandShake : SequencerCommand {

		Vector3 originalPos;
		Vector3 magnitude = new Vector3(0.2f, 0.2f, 0);
		double duration;

		public SequencerCommandShake() {
		}

		public void Start() {
			originalPos = Camera.main.transform.position;
			duration = GetParameterAs<double>(0, 2);
			iTween.ShakePosition(Camera.main.gameObject, iTween.Hash(
				"amount", magnitude, "time", duration, "oncomplete", "StopShake", "oncompletetarget", gameObject
			));
		}

		void StopShake(){
			Camera.main.transform.position = originalPos;
			Stop();
		}

    }

}
