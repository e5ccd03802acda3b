/*
 * Sequencer command that calls ShowDialogue on the ECDialogueUI instance and finishes immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandShow : SequencerCommand {

		public SequencerCommandShow() {
		}

		public void Start() {
			ECDialogueUI.instance.ShowDialogue();
			Stop();
		}

    }

}
