// Stand-in for the Pixel Crushers Dialogue System's UI contract (not available here): our own code, written from the game's calls.
// The game's ECDialogueUI implements IDialogueUI; DialogueManager calls it and listens to SelectedResponseHandler.
using System;
using UnityEngine;

namespace PixelCrushers.DialogueSystem {

	public interface IDialogueUI {
		event EventHandler<SelectedResponseEventArgs> SelectedResponseHandler;
		void Open();
		void Close();
		void ShowSubtitle(Subtitle subtitle);
		void HideSubtitle(Subtitle subtitle);
		void ShowResponses(Subtitle subtitle, Response[] responses, float timeout);
		void HideResponses();
		void ShowQTEIndicator(int index);
		void HideQTEIndicator(int index);
		void ShowAlert(string message, float duration);
		void HideAlert();
	}

	public class FormattedText {
		public string text;

		public FormattedText(string text) {
			this.text = text ?? "";
		}
	}

	public class CharacterInfo {
		public string nameInDatabase;
		public Texture2D portrait;

		public CharacterInfo(Actor actor) {
			nameInDatabase = actor != null ? actor.Name : "";
			portrait = actor?.portrait;
		}
	}

	public class Subtitle {
		public CharacterInfo speakerInfo;
		public FormattedText formattedText;
		public string sequence;
		public DialogueEntry dialogueEntry;

		public Subtitle(DialogueEntry entry) {
			dialogueEntry = entry;
			speakerInfo = new CharacterInfo(entry.actor);
			formattedText = new FormattedText(entry.text);
			sequence = entry.sequence;
		}

		public Texture2D GetSpeakerPortrait() {
			return speakerInfo.portrait;
		}
	}

	public class Response {
		public FormattedText formattedText;
		public DialogueEntry destinationEntry;

		public Response(DialogueEntry destination) {
			destinationEntry = destination;
			formattedText = new FormattedText(destination.text);
		}
	}

	public class SelectedResponseEventArgs : EventArgs {
		public Response response;

		public SelectedResponseEventArgs(Response response) {
			this.response = response;
		}
	}
}
