/*
 * Sequencer command that calls ShakeH on the ECDialogueUI instance and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandShakeH : SequencerCommand {

		public SequencerCommandShakeH() {
		}

		public void Start() {
			ECDialogueUI.instance.ShakeH();
			Stop();
		}

    }

}
