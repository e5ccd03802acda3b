// Stand-in for the Pixel Crushers Dialogue System's Lua layer (not available here): our own code, written from the game's calls.
// No Lua interpreter: variables and registered C# functions, and the few forms a dialogue database needs.
// Lua.Run("Variable[\"x\"] = 2; MaxFury(); SetHighlight(3)") runs assignments and registered calls;
// Lua.IsTrue("Variable[\"yes\"] == true and Variable[\"n\"] >= 2") compares literals, Variable["name"] and calls
// (==, ~=, !=, <, >, <=, >=; parts joined by "and"). Variables and functions are static: they outlive Host.Reset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace PixelCrushers.DialogueSystem {

	public static class Lua {
		public struct Result {
			public object value;

			public Result(object value) {
				this.value = value;
			}

			public bool AsBool { get { return IsTruthy(value); } }
			public string AsString { get { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); } }
			public int AsInt { get { return (int)AsFloat; } }

			public float AsFloat {
				get {
					try { return value is bool b ? (b ? 1f : 0f) : Convert.ToSingle(value, CultureInfo.InvariantCulture); } catch (Exception) { return 0f; }
				}
			}
		}

		internal static readonly Dictionary<string, object> variables = new Dictionary<string, object>();
		static readonly Dictionary<string, (object target, MethodInfo method)> functions = new Dictionary<string, (object, MethodInfo)>();
		static readonly Regex assignment = new Regex(@"^Variable\[\s*[""'](.+?)[""']\s*\]\s*=(?!=)(.+)$");
		static readonly Regex variable = new Regex(@"^Variable\[\s*[""'](.+?)[""']\s*\]$");
		static readonly Regex call = new Regex(@"^(\w+)\s*\((.*)\)$");
		/// <summary>
		/// != is accepted here as well as ~=, while Lua itself has only ~=.
		/// </summary>
		static readonly Regex comparison = new Regex(@"^(.+?)\s*(==|~=|!=|<=|>=|<|>)\s*(.+)$");

		public static void RegisterFunction(string name, object target, MethodInfo method) {
			if (method == null)
				Debug.LogWarning("Lua: no method to register as " + name + "()");
			else
				functions[name] = (target, method);
		}

		public static Result Run(string code) {
			object last = null;
			foreach (string statement in Split(code, ';')) {
				if (statement.Length == 0)
					continue;
				Match m = assignment.Match(statement);
				if (m.Success)
					DialogueLua.SetVariable(m.Groups[1].Value, Value(m.Groups[2].Value));
				else
					last = Value(statement);
			}
			return new Result(last);
		}

		public static bool IsTrue(string condition) {
			if (string.IsNullOrWhiteSpace(condition))
				return true;
			foreach (string part in condition.Split(new[] { " and " }, StringSplitOptions.None)) {
				Match m = comparison.Match(part.Trim());
				if (!(m.Success ? Compare(Value(m.Groups[1].Value), m.Groups[2].Value, Value(m.Groups[3].Value)) : IsTruthy(Value(part))))
					return false;
			}
			return true;
		}

		static bool IsTruthy(object v) {
			return v != null && !(v is bool b && !b);
		}

		static bool IsNumber(object v) {
			return v is double || v is float || v is int || v is long || v is short || v is byte || v is decimal;
		}

		static bool Same(object a, object b) {
			if (a == null || b == null)
				return a == b;
			return IsNumber(a) && IsNumber(b) ? Convert.ToDouble(a) == Convert.ToDouble(b) : a.Equals(b);
		}

		static bool Compare(object a, string op, object b) {
			if (op == "==")
				return Same(a, b);
			if (op == "~=" || op == "!=")
				return !Same(a, b);
			// Ordering anything but two numbers gives false here; Lua orders two strings and
			// raises an error for mixed types.
			if (!IsNumber(a) || !IsNumber(b))
				return false;
			double x = Convert.ToDouble(a), y = Convert.ToDouble(b);
			return op == "<" ? x < y : op == ">" ? x > y : op == "<=" ? x <= y : x >= y;
		}

		static object Value(string s) {
			s = s.Trim();
			if (s == "true" || s == "false")
				return s == "true";
			if (s == "nil" || s.Length == 0)
				return null;
			if (s.Length >= 2 && (s[0] == '"' || s[0] == '\'') && s[s.Length - 1] == s[0])
				return s.Substring(1, s.Length - 2);
			if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
				return d;
			Match m = variable.Match(s);
			if (m.Success)
				return variables.TryGetValue(m.Groups[1].Value, out object v) ? v : null;
			m = call.Match(s);
			if (m.Success)
				return Call(m.Groups[1].Value, m.Groups[2].Value);
			// Anything else, such as arithmetic, concatenation, or, not, gives null with a warning
			// here, where Lua would evaluate it.
			Debug.LogWarning("Lua (stand-in) can't read: " + s);
			return null;
		}

		static object Call(string name, string argText) {
			if (!functions.TryGetValue(name, out var f)) {
				Debug.LogWarning("Lua: no function " + name + "()");
				return null;
			}
			if (f.target is UnityEngine.Object o && o == null) {
				Debug.LogWarning("Lua: the object behind " + name + "() was destroyed");
				return null;
			}
			List<string> texts = argText.Trim().Length == 0 ? new List<string>() : Split(argText, ',');
			ParameterInfo[] ps = f.method.GetParameters();
			var args = new object[ps.Length];
			try {
				for (int i = 0; i < ps.Length; i++) {
					object v = i < texts.Count ? Value(texts[i]) : null;
					Type t = ps[i].ParameterType;
					args[i] = v != null ? Convert.ChangeType(v, t, CultureInfo.InvariantCulture) : ps[i].HasDefaultValue ? ps[i].DefaultValue : t.IsValueType ? Activator.CreateInstance(t) : null;
				}
				return f.method.Invoke(f.method.IsStatic ? null : f.target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			} catch (Exception e) {
				Debug.LogException(e);
			}
			return null;
		}

		// Splits at sep (and at new lines) outside double quotes and brackets; pieces are trimmed, empty ones kept.
		internal static List<string> Split(string s, char sep) {
			var parts = new List<string>();
			if (string.IsNullOrEmpty(s))
				return parts;
			int depth = 0, start = 0;
			bool quoted = false;
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				// Only double quotes are tracked, so a separator inside single quotes still splits
				// the text, unlike Lua.
				if (c == '"')
					quoted = !quoted;
				else if (quoted)
					continue;
				else if (c == '(' || c == '[')
					depth++;
				else if (c == ')' || c == ']')
					depth--;
				else if (depth == 0 && (c == sep || c == '\n')) {
					parts.Add(s.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			parts.Add(s.Substring(start).Trim());
			return parts;
		}
	}

	public static class DialogueLua {
		public static void SetVariable(string name, object value) {
			if (value == null)
				Lua.variables.Remove(name);
			else
				Lua.variables[name] = value;
		}

		public static Lua.Result GetVariable(string name) {
			return new Lua.Result(Lua.variables.TryGetValue(name, out object v) ? v : null);
		}
	}
}
