// Stand-in for the Unity engine (the player that hosts the game): scenes, prefabs, placeholders, frames and input, driven by the host program and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		internal static List<string> s_SceneOrder = new List<string>();
		static int s_SceneHandle;

		/// <summary>Every Debug line, in order.</summary>
		public static List<string> LogLines = new List<string>();
		/// <summary>Set by Close (Application.Quit, or the player's window closing).</summary>
		public static bool QuitRequested;

		/// <summary>The player closes: every object is destroyed (OnDisable, OnDestroy), and the host stops.</summary>
		public static void Close()
		{
			QuitRequested = true;
			foreach (var r in Engine.Roots()) Engine.DestroyNow(r);
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
			s_Scenes[name] = build;
		}

		/// <summary>Now: destroys the roots not kept by DontDestroyOnLoad, builds the scene, fills placeholders, then Awake/OnEnable all of it. Starts run at the next Step.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			foreach (var r in Engine.Roots()) if (!r.m_DontDestroy) Engine.DestroyNow(r);
			SceneManager.s_Active = new Scene { m_Name = name, m_Handle = ++s_SceneHandle };
			Time.s_LevelLoadTime = Time.s_Time;
			var before = new HashSet<GameObject>(Engine.Roots());
			Engine.s_Building++;
			try { build(); }
			finally { Engine.s_Building--; }
			var roots = Engine.Roots().FindAll(g => !before.Contains(g));
			Engine.s_Building++;
			try { foreach (var r in roots) FillPlaceholders(r); }
			finally { Engine.s_Building--; }
			if (Engine.s_Building == 0) foreach (var r in roots) if (r.Live && r.activeInHierarchy) Engine.Activate(r);
		}

		/// <summary>A GameObject outside the scene (an asset): it and its children get no messages and are not found by Find.</summary>
		public static GameObject CreatePrefab(string name)
		{
			Engine.s_NextIsAsset = true;
			try { return new GameObject(name); }
			finally { Engine.s_NextIsAsset = false; }
		}


		/// <summary>Gives every empty serialized Object field of the game's components under root a blank placeholder of its type.</summary>
		public static void FillPlaceholders(GameObject root)
		{
			if (root == null) return;
			bool asset = root.IsAsset;
			var work = new List<KeyValuePair<Component, int>>();
			foreach (var g in Engine.Subtree(root)) foreach (var c in g.m_Components) work.Add(new KeyValuePair<Component, int>(c, 0));
			for (int i = 0; i < work.Count; i++)
			{
				var c = work[i].Key; int depth = work[i].Value;
				if (c.m_Destroyed) continue;
				for (var t = c.GetType(); t != null && t.Assembly != Engine.StubAssembly; t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || ((int)f.Attributes & 0x80) != 0 || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), true)) continue;
						var ft = f.FieldType;
						if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
						{
							if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
							continue;
						}
						if (!typeof(Object).IsAssignableFrom(ft)) continue;
						var cur = f.GetValue(c) as Object;
						if ((object)cur != null) continue;
						var v = MakePlaceholder(ft, f.Name, c.m_GameObject, asset);
						if (v == null) continue;
						f.SetValue(c, v);
						// a placeholder of a game component gets its own placeholders too (two levels deep)
						var pc = v as Component;
						if (pc != null && depth < 2 && pc.GetType().Assembly != Engine.StubAssembly) work.Add(new KeyValuePair<Component, int>(pc, depth + 1));
					}
			}
		}
		static Object MakePlaceholder(Type ft, string name, GameObject owner, bool asset)
		{
			if (ft == typeof(GameObject) || ft == typeof(Object))
			{
				var g = NewChild(name, owner, asset);
				g.m_ActiveSelf = false;
				return g;
			}
			if (typeof(Component).IsAssignableFrom(ft))
			{
				var ct = Engine.Concrete(ft);
				if (ct == null) return null;
				var g = NewChild(name, owner, asset);
				if (ct == typeof(RectTransform)) return g.EnsureRectTransform();
				if (ct == typeof(Transform)) return g.m_Transform;
				if (owner.m_Transform is RectTransform) g.EnsureRectTransform();
				return g.AddComponent(ct);
			}
			return Resources.Placeholder(ft, name);
		}
		static GameObject NewChild(string name, GameObject owner, bool asset)
		{
			Engine.s_NextIsAsset = asset;
			GameObject g;
			try { g = new GameObject(name); }
			finally { Engine.s_NextIsAsset = false; }
			g.m_Transform.m_Parent = owner.m_Transform;
			owner.m_Transform.m_Children.Add(g.m_Transform);
			g.layer = owner.layer;
			return g;
		}

		/// <summary>One frame of unscaledDeltaTime seconds; input (a pressed control) runs in it after Update, as the UI event system does.</summary>
		public static void Step(float unscaledDeltaTime, Action input = null)
		{
			Time.Advance(unscaledDeltaTime);
			Input.BeginFrame();
			try
			{
				Engine.RunStarts();
				Engine.RunUpdates("Update");
				if (input != null)
					try { input(); } catch (Exception e) { Engine.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
				Engine.RunCoroutines();
				Engine.RunInvokes();
				Physics.Simulate(Time.deltaTime);
				Engine.RunUpdates("LateUpdate");
				Engine.RunEndOfFrame();
				SceneManager.RunPending();
				Engine.RunDestroyQueue();
			}
			finally { Input.EndFrame(); }
		}

		/// <summary>The touches Input reports during the next Step only.</summary>
		public static void SetTouches(params Touch[] touches) { Input.s_PendingTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
		/// <summary>Held state of a key from the next Step on.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) Input.s_HostKeys.Add(key); else Input.s_HostKeys.Remove(key); }

		/// <summary>The live scene roots (DontDestroyOnLoad ones included), in creation order.</summary>
		public static List<GameObject> RootObjects() { return Engine.Roots(); }

		/// <summary>Live components of type T on objects active in the scene hierarchy, in hierarchy order.</summary>
		public static List<T> LiveComponents<T>() where T : class
		{
			var l = new List<T>();
			foreach (var go in Engine.SceneObjects(false))
				foreach (var c in go.m_Components) { var t = c as T; if (t != null && !c.m_Destroyed) l.Add(t); }
			return l;
		}

		/// <summary>Calls method (with arg if it takes one) on every MonoBehaviour of go that declares it, enabled or not.</summary>
		public static void SendMessageToAll(GameObject go, string method, object arg) { Engine.SendMessage(go, method, arg, true); }

		/// <summary>For tests: destroys everything at once and resets time, input, random, logs, scenes and prefabs.</summary>
		public static void ResetAll()
		{
			foreach (var r in Engine.Roots()) Engine.DestroyNow(r);
			foreach (var r in Engine.Roots(true)) foreach (var g in Engine.Subtree(r)) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
			Engine.ClearAll();
			Physics.ResetState();
			s_Scenes.Clear(); s_SceneOrder.Clear();
			Resources.ResetAll();
			SceneManager.ResetAll();
			Time.ResetAll();
			Input.ResetAll();
			Screen.ResetAll();
			Random.InitState(Random.DefaultSeed);
			LogLines.Clear();
			QuitRequested = false;
			Application.systemLanguage = SystemLanguage.English;
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			PlayerPrefs.Reload();
		}
	}
}
