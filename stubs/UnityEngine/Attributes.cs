// Stand-in for the Unity attributes the game's scripts carry (the Unity engine is not available here): they only mark fields.
using System;

namespace UnityEngine {

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute {
		/// <summary>
		/// The header is dropped; Unity's Inspector shows it.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute {
		public TextAreaAttribute() { }
		public TextAreaAttribute(int minLines, int maxLines) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute {
		public string fileName;
		public string menuName;
		public int order;
	}
}
