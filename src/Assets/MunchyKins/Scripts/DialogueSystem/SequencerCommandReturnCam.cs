/*
 * Sequencer command that calls ReturnTarget on the CombatCamera instance and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandReturnCam : SequencerCommand {

		Transform target;
		Vector3 targetPoint;

		public SequencerCommandReturnCam() {
		}

		public void Start() {
			CombatCamera.instance.ReturnTarget();
			Stop();
		}

    }

}
