// Stand-in for the Unity engine (UnityEngine.SceneManagement, AsyncOperation): scenes are the builders the host registered; loads activate at the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal float m_Progress;
		internal string m_Scene;
		public bool isDone { get { return m_Done; } }
		public float progress { get { return m_Progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;
		internal void Complete() { m_Done = true; m_Progress = 1f; var c = completed; if (c != null) c(this); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string m_Name; internal int m_Handle;
		public string name { get { return m_Name; } }
		/// <summary>
		/// The path is always built as Assets/Scenes/&lt;name&gt;.unity, not taken from a real
		/// scene file as in Unity.
		/// </summary>
		public string path { get { return "Assets/Scenes/" + m_Name + ".unity"; } }
		public int handle { get { return m_Handle; } }
		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public static class SceneManager
	{
		internal static Scene s_Active;
		internal static List<AsyncOperation> s_Pending = new List<AsyncOperation>();
		internal static void ResetAll() { s_Active = new Scene(); s_Pending.Clear(); }

		static string NameOf(int index) { return index >= 0 && index < EngineHost.s_SceneOrder.Count ? EngineHost.s_SceneOrder[index] : "#" + index; }
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		/// <summary>
		/// The mode is ignored, so an Additive request is loaded the same way as any other.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(NameOf(sceneBuildIndex)); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadSceneAsync(NameOf(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!EngineHost.s_Scenes.ContainsKey(sceneName ?? ""))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation { m_Scene = sceneName };
			s_Pending.Add(op);
			return op;
		}
		/// <summary>Frame phase: pending loads report 0.9 while held back, and activate when allowed.</summary>
		internal static void RunPending()
		{
			foreach (var op in s_Pending.ToArray())
			{
				if (!op.allowSceneActivation) { op.m_Progress = 0.9f; continue; }
				s_Pending.Remove(op);
				EngineHost.LoadScene(op.m_Scene);
				op.Complete();
			}
		}
	}
}
