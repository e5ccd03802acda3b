// Stand-in for the Pixel Crushers Dialogue System's sequencer (not available here): our own code, written from the game's calls.
// A sequence is "Show(); AddItem(medred,2,3)@1.5; OnContinue()@Message(Arrived)": commands split by ';' (or new lines), a leading
// "required" is ignored. Each command runs as the component SequencerCommand<Name> (found by name in the loaded assemblies) added
// to the sequencer's GameObject: at once, after @seconds (game time), or when Sequencer.Message(name) arrives. It reads its
// parameters in Start and ends with Stop(), which destroys it. Built in: None(), and SendMessage(method, arg, gameObjectName)
// (no name: the sequencer's GameObject). Stopping a sequence drops its waiting commands and destroys its running ones.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PixelCrushers.DialogueSystem {

	public class Sequencer {
		class Waiting {
			public string name;
			public string[] args;
			public float due;
			public string message;
		}

		static readonly List<Sequencer> playing = new List<Sequencer>();
		static readonly Dictionary<string, Type> commandTypes = new Dictionary<string, Type>();
		static readonly Regex form = new Regex(@"^(?:required\s+)?(\w+)\s*\(([^)]*)\)\s*(?:@\s*(?:Message\s*\(\s*(\w+)\s*\)|([\d.]+)))?$");
		readonly GameObject host;
		readonly List<Waiting> waiting = new List<Waiting>();
		readonly List<SequencerCommand> running = new List<SequencerCommand>();

		Sequencer(GameObject host) {
			this.host = host;
		}

		internal static Sequencer Play(GameObject host, string sequence) {
			var s = new Sequencer(host);
			foreach (string text in Lua.Split(sequence, ';')) {
				if (text.Length == 0)
					continue;
				Match m = form.Match(text);
				if (!m.Success) {
					Debug.LogWarning("Sequencer: can't read '" + text + "'");
					continue;
				}
				float.TryParse(m.Groups[4].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float delay);
				string args = m.Groups[2].Value.Trim();
				s.waiting.Add(new Waiting {
					name = m.Groups[1].Value,
					args = args.Length == 0 ? new string[0] : Lua.Split(args, ',').ConvertAll(a => a.Trim('"')).ToArray(),
					due = Time.time + delay,
					message = m.Groups[3].Success ? m.Groups[3].Value : null
				});
			}
			playing.Add(s);
			s.Tick();
			return s;
		}

		public static void Message(string message) {
			foreach (Sequencer s in playing.ToArray())
				foreach (Waiting w in s.waiting.ToArray())
					if (w.message == message)
						s.Run(w);
		}

		internal void Tick() {
			foreach (Waiting w in waiting.ToArray())
				if (w.message == null && w.due <= Time.time)
					Run(w);
		}

		internal void Stop() {
			playing.Remove(this);
			waiting.Clear();
			foreach (SequencerCommand c in running)
				if (c) {
					c.enabled = false;
					UnityEngine.Object.Destroy(c);
				}
			running.Clear();
		}

		void Run(Waiting w) {
			waiting.Remove(w);
			if (!host) {
				Stop();
				return;
			}
			if (w.name == "None")
				return;
			if (w.name == "SendMessage" && w.args.Length > 0) {
				GameObject target = w.args.Length > 2 ? GameObject.Find(w.args[2]) : host;
				if (target)
					target.SendMessage(w.args[0], w.args.Length > 1 && w.args[1].Length > 0 ? w.args[1] : null, SendMessageOptions.DontRequireReceiver);
				return;
			}
			Type type = CommandType(w.name);
			if (type == null) {
				Debug.LogWarning("Sequencer: no command " + w.name + "()");
				return;
			}
			var command = (SequencerCommand)host.AddComponent(type);
			command.parameters = w.args;
			running.Add(command);
		}

		static Type CommandType(string name) {
			if (commandTypes.TryGetValue(name, out Type found))
				return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] types;
				try {
					types = a.GetTypes();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type t in types)
					if (t != null && t.Name == "SequencerCommand" + name && !t.IsAbstract && typeof(SequencerCommand).IsAssignableFrom(t)
						&& (found == null || t.Namespace == "PixelCrushers.DialogueSystem.SequencerCommands"))
						found = t;
			}
			if (found != null)
				commandTypes[name] = found;
			return found;
		}
	}

	public class SequencerCommand : MonoBehaviour {
		internal string[] parameters = new string[0];

		protected string GetParameter(int i, string defaultValue = null) {
			return i >= 0 && i < parameters.Length && parameters[i].Length > 0 ? parameters[i] : defaultValue;
		}

		protected T GetParameterAs<T>(int i, T defaultValue = default(T)) {
			string p = GetParameter(i);
			if (p == null)
				return defaultValue;
			if (typeof(T) == typeof(bool))
				return (T)(object)(string.Equals(p, "true", StringComparison.OrdinalIgnoreCase) || p == "1");
			try {
				return (T)Convert.ChangeType(p, typeof(T), CultureInfo.InvariantCulture);
			} catch (Exception) {
				return defaultValue;
			}
		}

		protected bool GetParameterAsBool(int i, bool defaultValue = false) {
			return GetParameterAs(i, defaultValue);
		}

		protected float GetParameterAsFloat(int i, float defaultValue = 0f) {
			return GetParameterAs(i, defaultValue);
		}

		protected void Stop() {
			Destroy(this);
		}
	}
}
