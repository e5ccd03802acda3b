/*
 * Sequencer command that opens the URL in parameter 0 when it is non-empty, then finishes
 * immediately.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandOpenUrl : SequencerCommand {

		string url;

		public SequencerCommandOpenUrl() {
		}

		public void Start() {
			url = GetParameterAs<string>(0);
			if (!string.IsNullOrEmpty(url)){
				Application.OpenURL(url);
			}
			Stop();
		}

    }

}
