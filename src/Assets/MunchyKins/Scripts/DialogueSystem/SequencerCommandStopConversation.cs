/*
 * Sequencer command that calls StopConversation on the ECDialogueUI instance and finishes
 * immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandStopConversation : SequencerCommand {

		public SequencerCommandStopConversation() {
		}

		public void Start() {
			ECDialogueUI.instance.StopConversation();
			Stop();
		}

    }

}
