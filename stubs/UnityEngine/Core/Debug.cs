// Stand-in for the Unity engine (UnityEngine.Debug): every log call prints one line and is kept in EngineHost.LogLines.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) { Emit(LogType.Log, Str(message)); }
		/// <summary>
		/// The context object is ignored here and in every context overload below; in Unity it
		/// links the console entry to that object.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Emit(LogType.Warning, Str(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Emit(LogType.Error, Str(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Engine.LogException(exception); }
		public static void LogException(Exception exception, Object context) { Engine.LogException(exception); }
		public static void Assert(bool condition) { if (!condition) Emit(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Emit(LogType.Assert, Str(message)); }
		/// <summary>
		/// DrawLine and DrawRay draw nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

		static string Str(object o) { return o == null ? "Null" : o.ToString(); }
		internal static void Emit(LogType type, string msg)
		{
			string prefix = type == LogType.Log ? "Log: " : type == LogType.Warning ? "Warning: " : "Error: ";
			string line = prefix + (msg ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
			Console.Out.WriteLine(line);
			EngineHost.LogLines.Add(line);
		}
	}
}
