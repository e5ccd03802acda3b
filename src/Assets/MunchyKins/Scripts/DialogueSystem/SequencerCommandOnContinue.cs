/*
 * Sequencer command that calls OnContinue on the ECDialogueUI instance and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandOnContinue : SequencerCommand {

		public SequencerCommandOnContinue() {
		}

		public void Start() {
			ECDialogueUI.instance.OnContinue();
			Stop();
		}

    }

}
