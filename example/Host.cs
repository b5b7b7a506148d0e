// The host's commands: runs frames, presses controls by handler name, feeds touches and keys, prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Host
	{
		public const float Frame = 1f / 60f;

		/// <summary>Registers the scenes and opens the lobby, as the player's start does.</summary>
		public static void Boot()
		{
			RegisterScenes();
			EngineHost.LoadScene("S0_Lobby");
		}

		public static string Run(string line)
		{
			string[] p = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length == 0 || p[0].StartsWith("#"))
				return null;
			switch (p[0])
			{
				case "wait": Wait(Num(p[1])); return null;
				case "click": return Click(p[1], p.Length > 2 ? string.Join(" ", p, 2, p.Length - 2) : null);
				case "swipe": Swipe(Num(p[1]), Num(p[2]), Num(p[3]), Num(p[4]), Num(p[5]), p.Length > 6 && p[6] == "hold"); return null;
				case "release": Release(); return null;
				case "key": Key(p[1]); return null;
				case "screen": return Screen();
				default: return "unknown command " + p[0] + "\n";
			}
		}

		static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		public static void Wait(float seconds)
		{
			for (int i = 0, n = Math.Max(1, (int)Math.Round(seconds / Frame)); i < n; i++)
				EngineHost.Step(Frame);
		}

		/// <summary>Toggles wired by the scenes to their handler, by handler name, with the other toggles of their group.</summary>
		static readonly Dictionary<string, Toggle[]> toggles = new Dictionary<string, Toggle[]>();

		/// <summary>A toggle whose change calls handler; pressing one of a group switches the others off, as a ToggleGroup does.</summary>
		public static void WireToggle(Toggle toggle, string name, UnityEngine.Events.UnityAction<bool> handler, params Toggle[] others)
		{
			toggle.onValueChanged.AddListener(handler);
			toggles[name] = new[] { toggle }.Concat(others).ToArray();
		}

		/// <summary>Presses the control wired to handler NAME, inside a frame: a wired toggle is switched on (or to ARG), otherwise the active component declaring that public handler (ON_…, or the host's PICK) gets the call.</summary>
		public static string Click(string name, string arg = null)
		{
			Toggle[] group;
			if (toggles.TryGetValue(name, out group) && group[0] && group[0].isActiveAndEnabled)
			{
				bool on = arg == null || bool.Parse(arg);
				EngineHost.Step(Frame, () =>
				{
					foreach (Toggle other in group.Skip(1))
						if (on && other) other.isOn = false;
					group[0].isOn = on;
				});
				return null;
			}
			if (!name.StartsWith("ON_") && name != "PICK")
				return "no control " + name + "\n";
			foreach (MonoBehaviour mb in Components<MonoBehaviour>())
			{
				if (!mb.isActiveAndEnabled)
					continue;
				MethodInfo m = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1));
				if (m == null)
					continue;
				if (arg == null && !Pressable(mb, name))
					return "control " + name + " is disabled\n";
				ParameterInfo[] ps = m.GetParameters();
				object[] values = ps.Length == 0 ? null : new object[] { Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
				EngineHost.Step(Frame, () => m.Invoke(mb, values));
				return null;
			}
			return "no control " + name + "\n";
		}

		/// <summary>The buttons whose handler the game enables and disables, by handler name.</summary>
		static readonly Dictionary<string, string[]> buttons = new Dictionary<string, string[]>
		{
			{ "ON_CLICK_STORE_GEM_FREE", new[] { "buttonStoreGemWatchAd", "buttonStoreGoldWatchAd" } }, { "ON_CLICK_SETTING_LOGOUT", new[] { "buttonLogout" } },
			{ "ON_CLICK_LEADERBOARD", new[] { "buttonLeaderboardResult", "buttonLeaderboard" } }, { "ON_CLICK_ACHIEVEMENT", new[] { "buttonAchievement" } },
			{ "ON_CLICK_KNIGHT_DELETE", new[] { "buttonKnightManageDelete" } }, { "ON_CLICK_CLEAR_GEM_FREE", new[] { "buttonClearWatchAd" } },
			{ "ON_CLICK_Skill1", new[] { "buttonSkill1" } }, { "ON_CLICK_Skill2", new[] { "buttonSkill2" } }, { "ON_CLICK_Skill3", new[] { "buttonSkill3" } },
			{ "ON_CLICK_SETTING_CLOSE", new[] { "buttonSettingClose" } }, { "ON_CLICK_SETTING_BACKUP", new[] { "buttonDatabakcup" } },
			{ "ON_CLICK_SETTING_RESTORE", new[] { "buttonDataRestore" } }, { "ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM", new[] { "buttonCloseUpgradeDone" } },
			{ "ON_CLICK_STORE_GEM", new[] { "buttonShopGem" } }, { "ON_CLICK_KNIGHT_MANAGE", new[] { "buttonKnightManage" } },
		};

		/// <summary>False when the handler's buttons that are on screen are all disabled: a player can't press them.</summary>
		static bool Pressable(MonoBehaviour mb, string name)
		{
			string[] fields;
			if (!buttons.TryGetValue(name, out fields))
				return true;
			List<Button> shown = fields.Select(f => mb.GetType().GetField(f)).Where(f => f != null).Select(f => f.GetValue(mb) as Button)
				.Where(b => b && b.gameObject.activeInHierarchy).ToList();
			return shown.Count == 0 || shown.Any(b => b.interactable);
		}

		/// <summary>Where a swipe with hold left the finger down, until Release.</summary>
		static Vector2? held;

		/// <summary>A touch from (x1,y1) to (x2,y2) in screen pixels over the given seconds, then lifted (or held down until Release).</summary>
		public static void Swipe(float x1, float y1, float x2, float y2, float seconds, bool hold = false)
		{
			int steps = Math.Max(1, (int)Math.Round(seconds / Frame));
			Vector2 last = new Vector2(x1, y1);
			Touch(last, Vector2.zero, TouchPhase.Began);
			for (int i = 1; i <= steps; i++)
			{
				Vector2 at = Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), i / (float)steps);
				Touch(at, at - last, at == last ? TouchPhase.Stationary : TouchPhase.Moved);
				last = at;
			}
			held = last;
			if (!hold)
				Release();
		}

		/// <summary>Lifts the finger a swipe held down.</summary>
		public static void Release()
		{
			if (held.HasValue)
				Touch(held.Value, Vector2.zero, TouchPhase.Ended);
			held = null;
		}

		static void Touch(Vector2 at, Vector2 delta, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = 0;
			t.position = at;
			t.deltaPosition = delta;
			t.phase = phase;
			t.tapCount = 1;
			EngineHost.SetTouches(t);
			EngineHost.Step(Frame);
		}

		public static void Key(string name)
		{
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
			EngineHost.SetKey(key, true);
			EngineHost.Step(Frame);
			EngineHost.SetKey(key, false);
			EngineHost.Step(Frame);
		}

		/// <summary>Every active Text as "path: text", then every other active Image, RawImage or Button as "path", then "--".</summary>
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Text t in Components<Text>())
				if (t.enabled && !string.IsNullOrEmpty(t.text))
					sb.Append(Path(t.transform)).Append(": ").Append(t.text.Replace("\n", " / ")).Append('\n');
			foreach (Graphic g in Components<Graphic>())
				if (g.enabled && (g is Image || g is RawImage) && g.GetComponent<Text>() == null && g.GetComponent<Button>() == null)
					sb.Append(Path(g.transform)).Append('\n');
			foreach (Button b in Components<Button>())
				sb.Append(Path(b.transform)).Append(b.interactable ? "" : " (disabled)").Append('\n');
			return sb.Append("--\n").ToString();
		}

		/// <summary>Live components of T on active objects, in hierarchy order.</summary>
		public static List<T> Components<T>() where T : Component
		{
			List<T> all = new List<T>();
			foreach (GameObject root in EngineHost.RootObjects())
				if (root && root.activeSelf)
					foreach (T c in root.GetComponentsInChildren<T>(false))
						all.Add(c);
			return all;
		}

		public static string Path(Transform t)
		{
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}
	}
}
