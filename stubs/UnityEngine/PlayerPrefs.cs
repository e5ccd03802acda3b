// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not available here): the values are kept in a file
// in the working folder, written on Save, on Application.Quit and when the program ends, so that the next run sees them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine {

	public static class PlayerPrefs {
		public static string file = Path.Combine(Environment.CurrentDirectory, "PlayerPrefs.txt");
		static Dictionary<string, object> values;
		static bool dirty;

		static Dictionary<string, object> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, object>();
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file)) {
							string[] p = line.Split('\t');
							if (p.Length != 3)
								continue;
							string key = JsonSerializer.Deserialize<string>(p[1]);
							if (p[0] == "i")
								values[key] = int.Parse(p[2], CultureInfo.InvariantCulture);
							else if (p[0] == "f")
								values[key] = float.Parse(p[2], CultureInfo.InvariantCulture);
							else
								values[key] = JsonSerializer.Deserialize<string>(p[2]);
						}
					AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
				}
				return values;
			}
		}

		static void Set(string key, object value) {
			Values[key] = value;
			dirty = true;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key, int defaultValue = 0) {
			return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f) {
			return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") {
			return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key) {
			dirty |= Values.Remove(key);
		}

		public static void DeleteAll() {
			Values.Clear();
			dirty = true;
		}

		public static void Save() {
			if (!dirty || values == null)
				return;
			var sb = new StringBuilder();
			foreach (var kv in values) {
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is string s ? JsonSerializer.Serialize(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(JsonSerializer.Serialize(kv.Key)).Append('\t').Append(value).Append('\n');
			}
			File.WriteAllText(file, sb.ToString());
			dirty = false;
		}
	}
}
