// Stand-in for the Pixel Crushers Dialogue System's database (not available here): our own code, written from the game's calls.
// Plain data the host or a test writes and hands over with `DialogueManager.databaseToUse = db;`:
//   new Conversation { title = "edna/1-0-1/0", entries = {
//     new DialogueEntry { actor = edna, text = "Ready?", sequence = "Show(); AddResponse(Yes,No); DisableContinue()", links = new[] { 1, 2 } },
//     new DialogueEntry { actor = edna, text = "Go!", conditions = "Variable[\"yes\"] == true", links = new int[0] },
//     new DialogueEntry { actor = edna, text = "Later.", conditions = "Variable[\"yes\"] == false", script = "MaxFury()" } } }
// The conversation starts at entries[0]. An entry's links are indexes into entries; null links mean "the next entry in the
// list", an empty array ends the conversation. Of the linked entries whose conditions hold (see Lua.IsTrue), the first plain one
// is played; if any of them is marked isResponse, they are offered as a response menu instead.
using System.Collections.Generic;
using UnityEngine;

namespace PixelCrushers.DialogueSystem {

	public class Actor {
		public string Name;
		public Texture2D portrait;
	}

	public class DialogueEntry {
		public Actor actor;
		public string text = "";
		public string sequence = "";
		public string conditions = "";
		public string script = "";
		public bool isResponse;
		public int[] links;
	}

	public class Conversation {
		public string title;
		public List<DialogueEntry> entries = new List<DialogueEntry>();
	}

	public class DialogueDatabase {
		public List<Conversation> conversations = new List<Conversation>();

		public Conversation GetConversation(string title) {
			return conversations.Find(c => c.title == title);
		}
	}
}
