// Stand-in for the Unity engine (Resources, TextAsset): text assets from the output's Resources folder, host-registered prefabs, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] s_Ext = { ".csv", ".txt", ".xml", ".bytes", ".json" };
		internal static Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		internal static void ResetAll() { s_Prefabs.Clear(); s_Cache.Clear(); }

		static TextAsset LoadText(string path)
		{
			foreach (var ext in s_Ext)
			{
				string f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (!File.Exists(f)) continue;
				var t = new TextAsset { m_Bytes = File.ReadAllBytes(f) };
				t.m_Name = Path.GetFileName(path);
				return t;
			}
			return null;
		}
		public static Object Load(string path)
		{
			GameObject go;
			if (s_Prefabs.TryGetValue(path, out go) && go) return go;
			return LoadText(path);
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var t = systemTypeInstance ?? typeof(Object);
			if (t == typeof(GameObject)) { GameObject go; return s_Prefabs.TryGetValue(path, out go) && go ? go : null; }
			if (t == typeof(TextAsset) || t == typeof(Object)) return Load(path);
			string key = t.FullName + ":" + path;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && o) return o;
			// A missing asset of any other type yields a blank placeholder named after the last
			// part of the path, where Unity's Resources.Load returns null.
			o = Placeholder(t, Path.GetFileName(path));
			if (o != null) s_Cache[key] = o;
			return o;
		}
		/// <summary>A blank, non-scene instance of an asset type (an abstract type gets its first concrete stub subclass).</summary>
		internal static Object Placeholder(Type t, string name)
		{
			t = Engine.Concrete(t);
			if (t == null || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject)) return null;
			Object o;
			try { o = (Object)Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(t); }
			o.m_Name = name;
			return o;
		}
		/// <summary>
		/// Completes at once and unloads nothing, unlike Unity, which frees unused assets.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { var r = new AsyncOperation(); r.Complete(); return r; }
	}
}
