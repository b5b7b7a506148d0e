/*
 * Keeps the progress and guide counters and moves the player's progress between N5Inven.Static,
 * PlayerPrefs and a JSON backup text. VisitCounters is the one list of counters that save, load
 * and backup all walk, so each counter's name is both its PlayerPrefs key suffix and its JSON key.
 * GetPart turns an inventory list into a JSON array, and PreparePart checks such an array and
 * returns an action that writes it back. StringToData prepares every part before running any
 * action, so a text that fails to parse or check leaves the inventory as it was. The small JSON
 * writer and parser handle only whole numbers, arrays, objects and strings without escapes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// 세이브 데이터. Holds the progress and guide counters, and saves and loads N5Inven's state:
/// currency, princess level and experience through EncryptedPlayerPrefs, counters through
/// PlayerPrefs. The "recent game" (continue wave, knights, knight levels, cannons) is the part
/// SaveGameRecent/LoadGameRecent handle; the full save covers it too. DataToString/StringToData give
/// the cloud backup as a JSON text.
/// </summary>
public class GameSaveData
{
	public int maxWave;
	public int doneTip;
	public int doneReview;
	public int clearWaveTimes;
	public int prevReviewPopup;
	public int prevSharePopup;
	public int playTime;
	public int tipKnightManageDisplay;
	public int tipSkillDisplay1;
	public int tipSkillDisplay2;
	public int tipSkillDisplay3;
	public int guideUseSpearDisplay;
	public int guideUseMethoDisplay;
	public int guideUseKnightManageDisplay;
	public int guideKnightManageRemoveDisplay;
	public int guideKnightUpgrade;
	public int guideKnightManageCannon;
	public int guideKnightManageCannonUpgrade;
	public int guideKnightManageCannonPurchase;

	// 무료 광고를 마지막으로 본 시각 (벽시계)
	DateTime timeAdDisplay = DateTime.MinValue;

	/// <summary>
	/// The other keys spell this prefix out in full; the counters and the recent parts build their
	/// keys from it.
	/// </summary>
	const string KEY_PREFIX = "SAVE_";
	const string KEY_LEVEL = "SAVE_PRINCESS_LEVEL";
	const string KEY_EXP = "SAVE_PRINCESS_EXP";
	const string KEY_GOLD = "SAVE_GOLD";
	const string KEY_GEM = "SAVE_GEM";
	const string KEY_WAVE_RECENT = "SAVE_WAVE_RECENT";
	const string KEY_AD_DISPLAY_TIME = "SAVE_AD_DISPLAY_TIME";
	/// <summary>
	/// A backup text whose "version" differs from this value is refused by StringToData.
	/// </summary>
	const int BACKUP_VERSION = 1;

	// Parts of the recent game, each saved as one JSON array under "SAVE_" + upper-case name.
	static readonly string[] arrayRecentPart = { "units", "reserve", "had", "exclude", "levels", "cannons" };

	/// <summary>
	/// The value is passed by ref so one visitor can read a counter (save, backup) or assign it
	/// (load, restore).
	/// </summary>
	delegate void CounterVisitor(string name, ref int value);

	/// <summary>
	/// The visit order is fixed, and StringToData relies on it: it collects values in this order
	/// and assigns them back in the same order. Renaming a counter changes its key, so an older
	/// save then reads 0 for it.
	/// </summary>
	void VisitCounters(CounterVisitor visit)
	{
		visit("maxWave", ref maxWave);
		visit("doneTip", ref doneTip);
		visit("doneReview", ref doneReview);
		visit("clearWaveTimes", ref clearWaveTimes);
		visit("prevReviewPopup", ref prevReviewPopup);
		visit("prevSharePopup", ref prevSharePopup);
		visit("playTime", ref playTime);
		visit("tipKnightManageDisplay", ref tipKnightManageDisplay);
		visit("tipSkillDisplay1", ref tipSkillDisplay1);
		visit("tipSkillDisplay2", ref tipSkillDisplay2);
		visit("tipSkillDisplay3", ref tipSkillDisplay3);
		visit("guideUseSpearDisplay", ref guideUseSpearDisplay);
		visit("guideUseMethoDisplay", ref guideUseMethoDisplay);
		visit("guideUseKnightManageDisplay", ref guideUseKnightManageDisplay);
		visit("guideKnightManageRemoveDisplay", ref guideKnightManageRemoveDisplay);
		visit("guideKnightUpgrade", ref guideKnightUpgrade);
		visit("guideKnightManageCannon", ref guideKnightManageCannon);
		visit("guideKnightManageCannonUpgrade", ref guideKnightManageCannonUpgrade);
		visit("guideKnightManageCannonPurchase", ref guideKnightManageCannonPurchase);
	}

	//----------------------------------------------------------------------------------
	public void SaveToPlayerPrefs()
	{
		// The counters are always written; the inventory part below is skipped when N5Inven.Static
		// is null.
		VisitCounters((string name, ref int value) => PlayerPrefs.SetInt(KEY_PREFIX + name, value));

		N5Inven inven = N5Inven.Static;
		if (inven != null)
		{
			EncryptedPlayerPrefs.SetInt(KEY_LEVEL, inven.princessLevel);
			// Experience and gold are longs, so they are stored as invariant-culture strings and
			// read back through ReadLong.
			EncryptedPlayerPrefs.SetString(KEY_EXP, inven.princessExp.ToString(CultureInfo.InvariantCulture));
			EncryptedPlayerPrefs.SetString(KEY_GOLD, inven.haveGold.ToString(CultureInfo.InvariantCulture));
			EncryptedPlayerPrefs.SetInt(KEY_GEM, inven.haveGem);
			WriteRecent(inven);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Missing keys give the new-game values (goldDefault, gemDefault, the default knight).
	/// </summary>
	public void LoadFromPlayerPrefs()
	{
		// A counter with no stored key reads 0.
		VisitCounters((string name, ref int value) => value = PlayerPrefs.GetInt(KEY_PREFIX + name, 0));
		// The ad time is loaded before the null check below, so it is restored even when there is
		// no inventory.
		LoadAdDisplayTime();

		N5Inven inven = N5Inven.Static;
		if (inven == null)
		{
			return;
		}
		// A missing level key gives level 1.
		inven.princessLevel = EncryptedPlayerPrefs.GetInt(KEY_LEVEL, 1);
		inven.princessExp = ReadLong(KEY_EXP, 0);
		inven.haveGold = ReadLong(KEY_GOLD, inven.goldDefault);
		inven.haveGem = EncryptedPlayerPrefs.GetInt(KEY_GEM, inven.gemDefault);
		ReadRecent(inven);
	}

	public void SaveGameRecent()
	{
		if (N5Inven.Static != null)
		{
			WriteRecent(N5Inven.Static);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Restores the continue wave, knights, knight levels and cannons; parts equal to the live state
	/// are left untouched, so the live objects stay.
	/// </summary>
	public void LoadGameRecent()
	{
		if (N5Inven.Static != null)
		{
			ReadRecent(N5Inven.Static);
		}
	}

	/// <summary>
	/// Writes the continue wave and then one JSON array per part; the same encoding is what
	/// ReadRecent compares against.
	/// </summary>
	void WriteRecent(N5Inven inven)
	{
		EncryptedPlayerPrefs.SetInt(KEY_WAVE_RECENT, inven.waveRecent);
		foreach (string part in arrayRecentPart)
		{
			EncryptedPlayerPrefs.SetString(PartKey(part), ToJson(GetPart(inven, part)));
		}
	}

	void ReadRecent(N5Inven inven)
	{
		// A missing wave key gives wave 1.
		inven.waveRecent = EncryptedPlayerPrefs.GetInt(KEY_WAVE_RECENT, 1);
		foreach (string part in arrayRecentPart)
		{
			string text = EncryptedPlayerPrefs.GetString(PartKey(part), "");
			// A part whose stored text matches the live state serialized the same way is skipped,
			// so its existing objects are not rebuilt. A missing part also keeps the live state.
			if (string.IsNullOrEmpty(text) || text == ToJson(GetPart(inven, part)))
			{
				continue;
			}
			try
			{
				// Parses, checks and applies one part at a time. A broken part is only logged, and
				// the other parts still load.
				PreparePart(inven, part, ParseJson(text))();
			}
			catch (Exception)
			{
				Debug.LogWarning("GameSaveData: broken save " + PartKey(part));
			}
		}

		// 새 게임: 기본 기사
		if (!EncryptedPlayerPrefs.HasKey(PartKey("units")))
		{
			// Runs only when no units key exists, even if other parts were stored. AddUnitDefault
			// comes first, then the loop adds haveUnitDefault - 1 knights of defaultKnightId; for
			// example, 3 gives two AddUnitDirect calls.
			inven.AddUnitDefault();
			for (int i = 1; i < inven.haveUnitDefault; ++i)
			{
				inven.AddUnitDirect(N5Config.Static.defaultKnightId);
			}
		}
	}

	static string PartKey(string part)
	{
		// For example, "units" gives "SAVE_UNITS" and "cannons" gives "SAVE_CANNONS".
		return KEY_PREFIX + part.ToUpperInvariant();
	}

	static long ReadLong(string key, long defaultValue)
	{
		long result;
		// A missing key reads as "", which fails TryParse and gives defaultValue; so does any text
		// that is not a whole number in long range.
		return long.TryParse(EncryptedPlayerPrefs.GetString(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
	}

	//----------------------------------------------------------------------------------
	// 클라우드 백업

	public string DataToString()
	{
		// Every number is boxed as long, because WriteJson writes only long, List<object> and
		// Dictionary<string, object>; a boxed int would fail its cast.
		N5Inven inven = N5Inven.Static;
		var data = new Dictionary<string, object>();
		data["version"] = (long)BACKUP_VERSION;
		VisitCounters((string name, ref int value) => data[name] = (long)value);
		data["princessLevel"] = (long)inven.princessLevel;
		data["princessExp"] = inven.princessExp;
		data["gold"] = inven.haveGold;
		data["gem"] = (long)inven.haveGem;
		data["waveRecent"] = (long)inven.waveRecent;
		foreach (string part in arrayRecentPart)
		{
			data[part] = GetPart(inven, part);
		}
		return ToJson(data);
	}

	/// <summary>
	/// Applies a DataToString text in place and saves it; empty or broken text gives false and
	/// changes nothing.
	/// </summary>
	public bool StringToData(string inText)
	{
		N5Inven inven = N5Inven.Static;
		if (string.IsNullOrEmpty(inText) || inven == null)
		{
			return false;
		}

		var apply = new List<Action>();
		try
		{
			// A missing key throws KeyNotFoundException, and a value of the wrong type throws
			// InvalidCastException; both are caught below and give false.
			var data = (Dictionary<string, object>)ParseJson(inText);
			if (ToInt(data["version"]) != BACKUP_VERSION)
			{
				return false;
			}
			var counters = new List<int>();
			// Values are only collected here, in visit order, and are assigned later by the last
			// action.
			VisitCounters((string name, ref int value) => counters.Add(ToInt(data[name])));
			int level = ToInt(data["princessLevel"]);
			long exp = (long)data["princessExp"];
			long gold = (long)data["gold"];
			int gem = ToInt(data["gem"]);
			int wave = ToInt(data["waveRecent"]);
			foreach (string part in arrayRecentPart)
			{
				// Each part is checked now, and only its apply action is kept; nothing in the
				// inventory has changed yet.
				apply.Add(PreparePart(inven, part, data[part]));
			}
			apply.Add(() =>
			{
				int index = 0;
				// Replays the collected values in the same visit order: index 0 goes to maxWave, 1
				// to doneTip, and so on.
				VisitCounters((string name, ref int value) => value = counters[index++]);
				inven.princessLevel = level;
				inven.princessExp = exp;
				inven.haveGold = gold;
				inven.haveGem = gem;
				inven.waveRecent = wave;
			});
		}
		catch (Exception)
		{
			return false;
		}

		// This point is reached only after every part and value has been read and checked. The
		// actions run in part order and the counters come last, then everything is saved.
		foreach (Action action in apply)
		{
			action();
		}
		SaveToPlayerPrefs();
		return true;
	}

	//----------------------------------------------------------------------------------
	// 무료 광고 대기 시간

	public void LoadAdDisplayTime()
	{
		long ticks;
		// The tick range check keeps new DateTime from throwing on an out-of-range stored number;
		// a missing, broken or out-of-range value reads as MinValue, meaning no ad has been seen
		// yet.
		timeAdDisplay = long.TryParse(PlayerPrefs.GetString(KEY_AD_DISPLAY_TIME, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)
			&& ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks ? new DateTime(ticks) : DateTime.MinValue;
	}

	public void SaveADDisplayTime()
	{
		// Stored as local DateTime.Now ticks, in the same clock GetRemainAdDisplayTime compares
		// with.
		timeAdDisplay = DateTime.Now;
		PlayerPrefs.SetString(KEY_AD_DISPLAY_TIME, timeAdDisplay.Ticks.ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// null when the free ad can be watched, else the wait left as "mm:ss"
	/// (N5Config.adDisplayInterval seconds after the last one).
	/// </summary>
	public string GetRemainAdDisplayTime()
	{
		if (timeAdDisplay == DateTime.MinValue)
		{
			return null;
		}
		double interval = N5Config.Static.adDisplayInterval;
		// For example, with an interval of 300 and 70 seconds passed, remain is 230, which prints
		// as "03:50".
		double remain = interval - (DateTime.Now - timeAdDisplay).TotalSeconds;
		if (remain <= 0)
		{
			return null;
		}
		// Min limits the wait to the interval when the clock has moved back since the last ad.
		// Ceiling makes 229.4 seconds show as 230.
		int seconds = (int)Math.Ceiling(Math.Min(remain, interval));
		return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
	}

	//----------------------------------------------------------------------------------
	// N5Inven 의 기사, 기사 레벨, 대포 상태 <-> JSON 배열

	static List<object> GetPart(N5Inven inven, string part)
	{
		var result = new List<object>();
		// An unknown part name gives an empty list.
		switch (part)
		{
		case "units":
			inven.GetUnitList().ForEach(each => result.Add((long)each.tableID));
			break;
		case "reserve":
			inven.GetUnitListReserve().ForEach(each => result.Add((long)each.tableID));
			break;
		case "had":
			inven.GetUnitIdListHad().ForEach(each => result.Add((long)each));
			break;
		case "exclude":
			inven.GetUnitIdListExclude().ForEach(each => result.Add((long)each));
			break;
		case "levels":
			foreach (var pair in inven.GetUnitLevelDictionary())
			{
				// Each level entry is a two-element array [knight id, level].
				result.Add(new List<object> { (long)pair.Key, (long)pair.Value });
			}
			break;
		case "cannons":
			foreach (N5Inven.Cannon cannon in inven.GetCannonList())
			{
				// Each cannon is [slot, ball level, ball level, ...]; a cannon with no balls is
				// just [slot].
				var entry = new List<object> { (long)cannon.cannonSlot };
				cannon.GetBallList().ForEach(each => entry.Add((long)each.level));
				result.Add(entry);
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Checks and converts the array first (throws when it is broken); the returned action applies it.
	/// </summary>
	static Action PreparePart(N5Inven inven, string part, object inValue)
	{
		// units/reserve/had/exclude: ids; levels: [id, level]; cannons: [slot, ball level...]
		bool isRow = part == "levels" || part == "cannons";
		// Everything is converted into rows of ints before any action exists, so a bad value
		// throws here instead of while applying.
		var rows = new List<List<int>>();
		foreach (object item in (List<object>)inValue)
		{
			var row = new List<int>();
			if (isRow)
			{
				((List<object>)item).ForEach(each => row.Add(ToInt(each)));
			}
			else
			{
				// In the id parts, an array item fails ToInt's cast and throws.
				row.Add(ToInt(item));
			}
			// A row is refused when it is empty or, in "levels", when it does not have exactly two
			// values; a cannon row needs at least its slot.
			if (row.Count == 0 || (part == "levels" && row.Count != 2))
			{
				throw new FormatException(part);
			}
			rows.Add(row);
		}

		switch (part)
		{
		case "units":
		case "reserve":
			return () =>
			{
				var list = part == "units" ? inven.GetUnitList() : inven.GetUnitListReserve();
				list.Clear();
				rows.ForEach(each => list.Add(new N5Inven.Unit(each[0])));
			};
		case "had":
		case "exclude":
			return () =>
			{
				var list = part == "had" ? inven.GetUnitIdListHad() : inven.GetUnitIdListExclude();
				list.Clear();
				rows.ForEach(each => list.Add(each[0]));
			};
		case "levels":
			return () =>
			{
				inven.GetUnitLevelDictionary().Clear();
				// Levels are set through SetKnightLevel after clearing the dictionary, so a
				// duplicate id in the array ends with the last level given.
				rows.ForEach(each => inven.SetKnightLevel(each[0], each[1]));
			};
		default:
			return () =>
			{
				var list = inven.GetCannonList();
				list.Clear();
				foreach (var row in rows)
				{
					// For example, the row [2, 1, 3] gives a cannon in slot 2 with balls of level
					// 1 and 3.
					var cannon = new N5Inven.Cannon(row[0]);
					for (int i = 1; i < row.Count; ++i)
					{
						cannon.GetBallList().Add(new N5Inven.CannonBall(row[i]));
					}
					list.Add(cannon);
				}
			};
		}
	}

	static int ToInt(object inValue)
	{
		// Unboxing accepts only a boxed long, which is what ParseValue gives for numbers. checked
		// makes a value outside int range throw OverflowException instead of wrapping.
		return checked((int)(long)inValue);
	}

	//----------------------------------------------------------------------------------
	// 작은 JSON: 정수(long), 문자열(이스케이프 없음), 배열(List<object>), 객체(Dictionary<string, object>)

	static string ToJson(object inValue)
	{
		var sb = new StringBuilder();
		WriteJson(sb, inValue);
		return sb.ToString();
	}

	static void WriteJson(StringBuilder sb, object inValue)
	{
		if (inValue is Dictionary<string, object>)
		{
			sb.Append('{');
			string separator = "";
			foreach (var pair in (Dictionary<string, object>)inValue)
			{
				// Keys are written without escaping; this is enough only because the keys used
				// here are plain names.
				sb.Append(separator).Append('"').Append(pair.Key).Append("\":");
				WriteJson(sb, pair.Value);
				separator = ",";
			}
			sb.Append('}');
		}
		else if (inValue is List<object>)
		{
			sb.Append('[');
			string separator = "";
			foreach (object item in (List<object>)inValue)
			{
				sb.Append(separator);
				WriteJson(sb, item);
				separator = ",";
			}
			sb.Append(']');
		}
		else
		{
			// Any other value fails this unboxing, so strings and boxed ints cannot be written.
			sb.Append(((long)inValue).ToString(CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Throws on anything that is not one whole value of the form above.
	/// </summary>
	static object ParseJson(string inText)
	{
		int pos = 0;
		object result = ParseValue(inText, ref pos);
		SkipSpace(inText, ref pos);
		// The whole text must be one value, so "1 2" fails with "trailing text".
		if (pos != inText.Length)
		{
			throw new FormatException("trailing text");
		}
		return result;
	}

	static void SkipSpace(string s, ref int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos]))
		{
			++pos;
		}
	}

	static void Expect(string s, ref int pos, char c)
	{
		SkipSpace(s, ref pos);
		if (pos >= s.Length || s[pos] != c)
		{
			throw new FormatException("expected " + c);
		}
		++pos;
	}

	static object ParseValue(string s, ref int pos)
	{
		SkipSpace(s, ref pos);
		if (pos >= s.Length)
		{
			throw new FormatException("end of text");
		}
		char c = s[pos];
		if (c == '{' || c == '[')
		{
			bool isObject = c == '{';
			char close = isObject ? '}' : ']';
			var obj = new Dictionary<string, object>();
			var arr = new List<object>();
			++pos;
			SkipSpace(s, ref pos);
			// Handles the empty forms "{}" and "[]".
			if (pos < s.Length && s[pos] == close)
			{
				++pos;
			}
			else
			{
				while (true)
				{
					if (isObject)
					{
						SkipSpace(s, ref pos);
						// A key is parsed as a value and must come out as a string, so {1:2}
						// fails. A repeated key keeps its last value.
						string key = ParseValue(s, ref pos) as string;
						if (key == null)
						{
							throw new FormatException("key");
						}
						Expect(s, ref pos, ':');
						obj[key] = ParseValue(s, ref pos);
					}
					else
					{
						arr.Add(ParseValue(s, ref pos));
					}
					SkipSpace(s, ref pos);
					if (pos < s.Length && s[pos] == ',')
					{
						++pos;
						continue;
					}
					Expect(s, ref pos, close);
					break;
				}
			}
			return isObject ? (object)obj : arr;
		}
		if (c == '"')
		{
			// The string runs to the next quote; a backslash anywhere in it is refused, since
			// escapes are not supported.
			int end = s.IndexOf('"', pos + 1);
			if (end < 0 || s.IndexOf('\\', pos + 1, end - pos - 1) >= 0)
			{
				throw new FormatException("string");
			}
			string text = s.Substring(pos + 1, end - pos - 1);
			pos = end + 1;
			return text;
		}
		int start = pos;
		if (s[pos] == '-')
		{
			++pos;
		}
		while (pos < s.Length && s[pos] >= '0' && s[pos] <= '9')
		{
			++pos;
		}
		// Any other character leaves an empty or "-" span, which long.Parse refuses; the same
		// happens for a trailing comma such as "[1,]". Too many digits overflow and throw.
		return long.Parse(s.Substring(start, pos - start), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
	}
}
