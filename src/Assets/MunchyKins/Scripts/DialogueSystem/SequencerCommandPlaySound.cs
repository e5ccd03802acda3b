/*
 * Sequencer command that plays clip number parameter 0 (default 2) through GameDataManager's
 * conversation object, then stops.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandPlaySound : SequencerCommand {

		double index;

		public SequencerCommandPlaySound() {
		}

		public void Start() {
			index = GetParameterAs<double>(0, 2);
			GameDataManager.instance.conversation.PlaySound((int) index);
			Stop();
		}

    }

}
