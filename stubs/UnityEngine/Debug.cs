// Stand-in of Unity's Debug (console lines go to Engine.Output) and the inspector attributes the scripts use (engine stand-in; see README)
using System;

namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
		/// <summary>
		/// LogError prints exactly as Log does here, with no error level or stack trace, unlike
		/// Unity's console.
		/// </summary>
		public static void LogError(object message) => Log(message);
		public static void LogException(Exception exception) => Engine.LogException(exception);
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute {
		internal Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
