// Stand-in for the Unity engine (AndroidJavaObject, AndroidJavaClass): no Java here; each call logs one line and returns a default (an AndroidJavaObject named after the call when one is asked for).
// Intent's ACTION_/EXTRA_ constants give their Android values; java.io.File is real: Environment.getExternalStorageDirectory() is a folder beside the PlayerPrefs file, a File's toString() is its path and exists() checks it.
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_Name;
		string m_Path;
		internal AndroidJavaObject(string name, bool silent) { m_Name = name; }
		public AndroidJavaObject(string className, params object[] args)
		{
			m_Name = className;
			if (className == "java.io.File" && args != null && args.Length == 1) m_Path = args[0] as string;
			Debug.Log("AndroidJava: new " + className + "(" + Args(args) + ")");
		}

		static string Args(object[] args)
		{
			if (args == null) return "";
			var s = new string[args.Length];
			for (int i = 0; i < args.Length; i++) s[i] = args[i] is AndroidJavaObject o ? o.m_Name : args[i] == null ? "null" : args[i].ToString();
			return string.Join(", ", s);
		}
		/// <summary>
		/// Any method or field name is accepted, and an unknown one gives default(T); Unity throws
		/// an AndroidJavaException when the Java member doesn't exist.
		/// </summary>
		T Result<T>(string method, object[] args)
		{
			string call = m_Name + "." + method;
			Debug.Log("AndroidJava: " + call + "(" + Args(args) + ")");
			if (call == "android.os.Environment.getExternalStorageDirectory" && typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(call, true) { m_Path = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "external")).FullName };
			if (m_Path != null && method == "toString" && typeof(T) == typeof(string)) return (T)(object)m_Path;
			if (m_Name == "android.content.Intent" && method.StartsWith("ACTION_") && typeof(T) == typeof(string)) return (T)(object)("android.intent.action." + method.Substring(7));
			if (m_Name == "android.content.Intent" && method.StartsWith("EXTRA_") && typeof(T) == typeof(string)) return (T)(object)("android.intent.extra." + method.Substring(6));
			if (m_Path != null && method == "exists" && typeof(T) == typeof(bool)) return (T)(object)File.Exists(m_Path);
			if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(call);
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(call, true);
			return default(T);
		}
		public void Call(string methodName, params object[] args) { Result<object>(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Result<T>(methodName, args); }
		public void CallStatic(string methodName, params object[] args) { Result<object>(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(methodName, args); }
		public T Get<T>(string fieldName) { return Result<T>(fieldName, null); }
		public void Set<T>(string fieldName, T val) { Result<object>(fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName) { return Result<T>(fieldName, null); }
		public void SetStatic<T>(string fieldName, T val) { Result<object>(fieldName, new object[] { val }); }
		/// <summary>
		/// This does nothing here; Unity's Dispose releases the JNI reference to the Java object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
