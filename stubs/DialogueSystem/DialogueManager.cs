// Stand-in for the Pixel Crushers Dialogue System's DialogueManager (not available here): our own code, written from the game's calls.
// The host fills `DialogueManager.databaseToUse` (an asset: static, it outlives Host.Reset; see Database.cs) and the game sets
// `DialogueManager.DialogueUI` (its ECDialogueUI). StartConversation(title): UI.Open(), then each entry runs its script (Lua.Run)
// and its sequence (Sequencer) and is shown with UI.ShowSubtitle. The message "OnConversationContinue" sent to Instance moves on:
// HideSubtitle, the entry's sequence stops, then the next entry, a response menu (UI.ShowResponses, answered through the UI's
// SelectedResponseHandler) or the end: UI.Close(), IsConversationActive false. StopConversation ends it the same way.
// Instance is made on first use on a GameObject kept with DontDestroyOnLoad (and made again after Host.Reset destroyed it).
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem {

	public class DialogueManager : MonoBehaviour {
		public static DialogueDatabase databaseToUse = new DialogueDatabase();
		static DialogueManager instance;

		IDialogueUI chosenUI, view;
		bool active, choosing;
		Conversation conversation;
		DialogueEntry entry;
		Subtitle subtitle;
		Sequencer sequencer;

		public static DialogueManager Instance {
			get {
				if (instance == null)
					new GameObject("Dialogue Manager").AddComponent<DialogueManager>();
				return instance;
			}
		}

		public static IDialogueUI DialogueUI {
			get { return Alive(Instance.chosenUI); }
			set { Instance.chosenUI = value; }
		}

		public static bool IsConversationActive {
			get { return instance != null && instance.active; }
		}

		static IDialogueUI Alive(IDialogueUI ui) {
			return ui is Object o && o == null ? null : ui;
		}

		void Awake() {
			if (instance != null && instance != this) {
				Destroy(this);
				return;
			}
			instance = this;
			DontDestroyOnLoad(gameObject);
		}

		void Update() {
			sequencer?.Tick();
		}

		void OnDestroy() {
			sequencer?.Stop();
		}

		public static void StartConversation(string title) {
			Instance.Begin(title);
		}

		public static void StopConversation() {
			if (IsConversationActive)
				instance.End();
		}

		void Begin(string title) {
			Conversation c = databaseToUse?.GetConversation(title);
			if (c == null || c.entries.Count == 0) {
				Debug.LogWarning("Dialogue System: no conversation titled '" + title + "'");
				return;
			}
			if (active) {
				Debug.LogWarning("Dialogue System: '" + title + "' not started: a conversation is already active");
				return;
			}
			view = Alive(chosenUI);
			if (view == null) {
				Debug.LogWarning("Dialogue System: no dialogue UI for '" + title + "'");
				return;
			}
			conversation = c;
			active = true;
			choosing = false;
			view.SelectedResponseHandler += OnSelectedResponse;
			view.Open();
			if (active)
				Play(c.entries[0]);
		}

		void Play(DialogueEntry next) {
			sequencer?.Stop();
			entry = next;
			subtitle = new Subtitle(next);
			if (!string.IsNullOrEmpty(next.script))
				Lua.Run(next.script);
			if (active && entry == next)
				sequencer = Sequencer.Play(gameObject, next.sequence);
			if (active && entry == next)
				Alive(view)?.ShowSubtitle(subtitle);
		}

		void OnConversationContinue() {
			if (!active || choosing)
				return;
			Alive(view)?.HideSubtitle(subtitle);
			sequencer?.Stop();
			sequencer = null;
			int here = conversation.entries.IndexOf(entry);
			int[] links = entry.links ?? (here + 1 < conversation.entries.Count ? new[] { here + 1 } : new int[0]);
			var next = new List<DialogueEntry>();
			foreach (int i in links)
				if (i >= 0 && i < conversation.entries.Count && Lua.IsTrue(conversation.entries[i].conditions))
					next.Add(conversation.entries[i]);
			List<DialogueEntry> menu = next.FindAll(e => e.isResponse);
			if (menu.Count > 0) {
				choosing = true;
				Alive(view)?.ShowResponses(subtitle, menu.ConvertAll(e => new Response(e)).ToArray(), 0f);
			} else if (next.Count > 0)
				Play(next[0]);
			else
				End();
		}

		void OnSelectedResponse(object sender, SelectedResponseEventArgs e) {
			if (!active || !choosing)
				return;
			choosing = false;
			Alive(view)?.HideResponses();
			Play(e.response.destinationEntry);
		}

		void End() {
			active = false;
			choosing = false;
			sequencer?.Stop();
			sequencer = null;
			conversation = null;
			entry = null;
			IDialogueUI ui = Alive(view);
			view = null;
			if (ui != null) {
				ui.SelectedResponseHandler -= OnSelectedResponse;
				ui.Close();
			}
		}
	}
}
