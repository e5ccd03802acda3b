// Stand-in for UnityEngine.JsonUtility (the Unity engine is not available here): our own code following Unity's rules:
// public and [SerializeField] fields of serializable types, arrays and List<T>, nested [Serializable] classes and structs,
// enums as numbers, UnityEngine.Object references as {"instanceID":n}; no properties, dictionaries or null classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {

	public static class JsonUtility {
		public static string ToJson(object obj) {
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint) {
			// prettyPrint is ignored, so the output is always compact; Unity indents the JSON when
			// the flag is true.
			if (obj == null)
				return "";
			var sb = new StringBuilder();
			WriteObject(sb, obj);
			return sb.ToString();
		}

		public static T FromJson<T>(string json) {
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type) {
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object obj = Activator.CreateInstance(type, true);
			if (!string.IsNullOrEmpty(json))
				obj = Read(JsonDocument.Parse(json).RootElement, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite) {
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
				return;
			using (JsonDocument doc = JsonDocument.Parse(json))
				Read(doc.RootElement, objectToOverwrite);
		}

		static IEnumerable<FieldInfo> Fields(Type type) {
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialization.IsSerialized(f))
						yield return f;
		}

		// ---- writing ----

		static void WriteObject(StringBuilder sb, object obj) {
			sb.Append('{');
			bool first = true;
			foreach (FieldInfo f in Fields(obj.GetType())) {
				if (!first)
					sb.Append(',');
				first = false;
				WriteString(sb, f.Name);
				sb.Append(':');
				WriteValue(sb, f.GetValue(obj), f.FieldType);
			}
			sb.Append('}');
		}

		static void WriteValue(StringBuilder sb, object value, Type type) {
			if (typeof(Object).IsAssignableFrom(type)) {
				var o = value as Object;
				sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
			} else if (type == typeof(string)) {
				WriteString(sb, (string)value ?? "");
			} else if (type == typeof(bool)) {
				sb.Append((bool)value ? "true" : "false");
			} else if (type.IsEnum) {
				sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
			} else if (type == typeof(float)) {
				sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (type == typeof(double)) {
				sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (type.IsPrimitive) {
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			} else if (type.IsArray || type.IsGenericType) {
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				sb.Append('[');
				bool first = true;
				foreach (object e in (IEnumerable)value ?? new object[0]) {
					if (!first)
						sb.Append(',');
					first = false;
					WriteValue(sb, e, et);
				}
				sb.Append(']');
			} else {
				WriteObject(sb, value ?? Activator.CreateInstance(type, true));
			}
		}

		static void WriteString(StringBuilder sb, string s) {
			sb.Append(JsonSerializer.Serialize(s));
		}

		// ---- reading ----

		static object Read(JsonElement e, object target) {
			if (e.ValueKind != JsonValueKind.Object)
				return target;
			foreach (FieldInfo f in Fields(target.GetType()))
				if (e.TryGetProperty(f.Name, out JsonElement v))
					f.SetValue(target, ReadValue(v, f.FieldType, f.GetValue(target)));
			return target;
		}

		static object ReadValue(JsonElement v, Type type, object current) {
			if (typeof(Object).IsAssignableFrom(type)) {
				if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("instanceID", out JsonElement id)) {
					Object o = Object.FromInstanceID(id.GetInt32());
					return type.IsInstanceOfType(o) ? o : null;
				}
				return null;
			}
			if (type == typeof(string))
				return v.ValueKind == JsonValueKind.String ? v.GetString() : current;
			if (type == typeof(bool))
				return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			if (type.IsEnum)
				return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : current;
			if (type.IsPrimitive)
				return v.ValueKind == JsonValueKind.Number ? System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture) : current;
			if (type.IsArray || type.IsGenericType) {
				if (v.ValueKind != JsonValueKind.Array)
					return current;
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = new List<object>();
				foreach (JsonElement item in v.EnumerateArray())
					items.Add(ReadValue(item, et, Serialization.IsSerializableClass(et) ? Activator.CreateInstance(et, true) : (et.IsValueType ? Activator.CreateInstance(et) : null)));
				if (type.IsArray) {
					Array arr = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++)
						arr.SetValue(items[i], i);
					return arr;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in items)
					list.Add(item);
				return list;
			}
			object target = current ?? Activator.CreateInstance(type, true);
			return Read(v, target);
		}
	}
}
