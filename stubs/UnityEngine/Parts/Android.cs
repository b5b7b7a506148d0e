// Stand-in for the Unity engine (AndroidJavaObject, AndroidJavaClass): no Java here; each call logs one line and returns a default (an AndroidJavaObject named after the call when one is asked for).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_Name;
		internal AndroidJavaObject(string name, bool silent) { m_Name = name; }
		public AndroidJavaObject(string className, params object[] args) { m_Name = className; Debug.Log("AndroidJava: new " + className + "(" + Args(args) + ")"); }

		static string Args(object[] args)
		{
			if (args == null) return "";
			var s = new string[args.Length];
			for (int i = 0; i < args.Length; i++) s[i] = args[i] is AndroidJavaObject o ? o.m_Name : args[i] == null ? "null" : args[i].ToString();
			return string.Join(", ", s);
		}
		T Result<T>(string method, object[] args)
		{
			string call = m_Name + "." + method;
			Debug.Log("AndroidJava: " + call + "(" + Args(args) + ")");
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
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public IntPtr GetRawClass() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
