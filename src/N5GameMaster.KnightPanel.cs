/*
 * Drives the knight management panel: it opens the panel, rebuilds the knight list a few items per
 * frame, shows the cannon slots and cannonballs, and handles buying knights and cannons, the gem
 * draw and an Android share sheet. Tab toggles and button handlers write the shared fields
 * knightDisplay and cannonRecentSelected, then restart coroutines by their string names so that a
 * later StopCoroutine with the same name can cancel them. While a list build runs,
 * onArrangeKnightItem stays true; CoroutineSetRecentGCKnightSlot waits on that flag before it
 * scrolls to a newly gained knight. List items are stored in dicListItemKnight by knight ID, and
 * the highlight, tip and release code all reads that dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
	/// <summary>
	/// Builds an ACTION_SEND intent with a plain-text subject and the share link, wraps it in a
	/// system chooser, and starts it from Unity's current activity. It works through Unity's
	/// Android JNI bridge, so it does anything only in an Android player.
	/// </summary>
	public void ON_CLICK_SHARE_GAME_START()
	{
		string link = "https://www.social.example/game";
		string subject = N5Data.Static.GetString(10060);
		string desc = N5Data.Static.GetString(10061);
		
		AndroidJavaClass clsIntent = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
		intent.Call<AndroidJavaObject>("setAction", clsIntent.GetStatic<string>("ACTION_SEND"));
		intent.Call<AndroidJavaObject>("setType", "text/plain");
		intent.Call<AndroidJavaObject>("putExtra", clsIntent.GetStatic<string>("EXTRA_SUBJECT"), subject);
		intent.Call<AndroidJavaObject>("putExtra", clsIntent.GetStatic<string>("EXTRA_TEXT"), link);
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		// The chooser wraps the prepared intent; the activity starts the chooser rather than the
		// raw intent, so the user picks the target app.
		AndroidJavaObject chooser = intent.CallStatic<AndroidJavaObject>("createChooser", intent, "Share Game");
		activity.Call("startActivity", chooser);
	}

	/// <summary>
	/// Opens the knight panel, registers ON_CLICK_KNIGHT_CONFIRM as the scene manager's close
	/// handler, recalculates the inventory and starts a fresh list build with the current unit
	/// list. It also shows the first-use guide a set number of times.
	/// </summary>
	public void ON_CLICK_KNIGHT_MANAGE()
	{
		// A second call while the panel is visible does nothing, so the close handler is never
		// registered twice and no second build starts.
		if (knightObject.activeSelf == true)
		{
			return;
		}

		knightObject.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_CONFIRM);
		textKnightNew.gameObject.SetActive(false);

		// The recalculation runs before GetUnitList, so the list passed to the build reflects it.
		N5Inven.Static.RecalculateKnightInven();
		
		List<N5Inven.Unit> listInven = N5Inven.Static.GetUnitList();

		if (rootGuideKnightManageButton.activeSelf == true)
			rootGuideKnightManageButton.SetActive(false);

		// When the upgrade tip is active the tab is forced to SPECIAL. This comes before the build,
		// which reads knightDisplay before its first yield.
		if (tipKnightUpgrade.activeSelf == true)
			knightDisplay = KnightDisplay.SPECIAL;

		// Any list build still running from an earlier opening is stopped before the new one
		// starts. This works only because the build was started by name.
		StopCoroutine("CoroutineDelayKnightsPanel");
		StartCoroutine("CoroutineRefreshKnightManage", listInven);

		var gameData = N5Application.Static.saveData;
		// The guide shows on each opening while the saved counter is below the config limit, and
		// the counter is saved right away. With a limit of 3, the guide appears on the first three
		// openings and never again.
		if (gameData.guideKnightManageRemoveDisplay < N5Config.Static.displayKnightManageGuideCount)
		{
			rootGuideKnightManage.SetActive(true);
			gameData.guideKnightManageRemoveDisplay++;
			N5Application.Static.Save();
		}
		if (rootGuideCannonManage.activeSelf == true)
			rootGuideCannonManage.SetActive(false);
	}

	/// <summary>
	/// Scrolls the knight list before sharing so that the strongest knight's row is in view. With
	/// knightStrongestOnManage = 6, y = 108·5 − 400 = 140; with 3, y = −184, which is clamped to 0,
	/// the top of the list.
	/// </summary>
	public void ON_CLICK_SHARE_KNIHGT_MANAGE()
	{
		Vector3 position = scrollRectKnightManage.content.anchoredPosition;
		float positionY = 108f * (knightStrongestOnManage - 1) - 400f;
		position.y = Mathf.Clamp(positionY, 0, float.MaxValue);
		scrollRectKnightManage.content.anchoredPosition = position;
		ON_CLICK_SHARE();
	}

	public void ON_VALUE_CHANGED_KNIGHT_MANAGE()
	{
		if (tipKnightManageRemove.activeSelf == true)
		{
			// The removal tip hides only once the scroll moves faster than 0.1 units per second,
			// so a tap without a drag leaves it visible.
			if (scrollRectKnightManage.velocity.magnitude > 0.1f)
			{
				tipKnightManageRemove.SetActive(false);
			}
		}
	}

	/// <summary>
	/// A toggle group calls this for the toggle turning off as well as the one turning on. Only the
	/// toggle that ends up on rebuilds the list, so one tab switch causes one rebuild.
	/// </summary>
	public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT(bool isOn)
	{
		// The argument is replaced by the toggle's own state, so the branch follows the toggle and
		// not the value that was passed in.
		isOn = toggleKnightDisplayNormal.isOn;
		if (isOn == true)
		{
			knightDisplay = KnightDisplay.NORMAL;

			// Both coroutines that read the list items are stopped before the items are destroyed,
			// so neither keeps touching destroyed objects. The cannonball and knight items are
			// then destroyed before a new build starts for the NORMAL tab.
			StopCoroutine("CoroutineDelayKnightsPanel");
			StopCoroutine("CoroutineSetRecentGCKnightSlot");
			foreach (N5UIListItemCannonball item in listListItemCannonball)
			{
				Destroy(item.gameObject);
			}
			foreach (var e in dicListItemKnight.Values)
			{
				Destroy(e.gameObject);
			}

			List<N5Inven.Unit> listInven = N5Inven.Static.GetUnitList();
			
			StartCoroutine("CoroutineRefreshKnightManage", listInven);
		}
		Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT - " + isOn);
	}
	
	/// <summary>
	/// Same sequence as the NORMAL tab handler, but it sets knightDisplay to SPECIAL before the
	/// rebuild.
	/// </summary>
	public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL(bool isOn)
	{
		isOn = toggleKnightDisplaySpecial.isOn;
		if (isOn == true)
		{
			knightDisplay = KnightDisplay.SPECIAL;

			StopCoroutine("CoroutineDelayKnightsPanel");
			StopCoroutine("CoroutineSetRecentGCKnightSlot");
			foreach (N5UIListItemCannonball item in listListItemCannonball)
			{
				Destroy(item.gameObject);
			}
			foreach (var e in dicListItemKnight.Values)
			{
				Destroy(e.gameObject);
			}
			
			List<N5Inven.Unit> listInven = N5Inven.Static.GetUnitList();
			
			StartCoroutine("CoroutineRefreshKnightManage", listInven);
		}
		Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL - " + isOn);
	}
	
	/// <summary>
	/// Same sequence as the other tab handlers with knightDisplay set to CANNON. A build for this
	/// tab selects no units through IsDisplayByType, because that method matches only SPECIAL and
	/// NORMAL.
	/// </summary>
	public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON(bool isOn)
	{
		isOn = toggleKnightDisplayCannon.isOn;
		if (isOn == true)
		{
			knightDisplay = KnightDisplay.CANNON;

			StopCoroutine("CoroutineDelayKnightsPanel");
			StopCoroutine("CoroutineSetRecentGCKnightSlot");
			foreach (N5UIListItemCannonball item in listListItemCannonball)
			{
				Destroy(item.gameObject);
			}
			foreach (var e in dicListItemKnight.Values)
			{
				Destroy(e.gameObject);
			}

			List<N5Inven.Unit> listInven = N5Inven.Static.GetUnitList();
			
			StartCoroutine("CoroutineRefreshKnightManage", listInven);
		}
		Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON - " + isOn);
	}

	/// <summary>
	/// Splits units by the "sp" type flag: SPECIAL matches units that have it and NORMAL matches
	/// units that lack it. Any other display value, CANNON included, always returns false.
	/// </summary>
	bool IsDisplayByType(KnightDisplay inType, int unitId)
	{
		return (inType == KnightDisplay.SPECIAL && N5Data.Static.IsTypeFromKnightTable("sp", unitId) == true)
			|| (inType == KnightDisplay.NORMAL && N5Data.Static.IsTypeFromKnightTable("sp", unitId) == false);
	}

	/// <summary>
	/// Returns the table ID of the first unit, in inventory order, that has a skill type above 0
	/// and a knight level below 1. It returns -1 when no unit qualifies or the list is empty.
	/// </summary>
	int GetKnightLevelZeroForTutorial()
	{
		int result = -1;
		List<N5Inven.Unit> listInven = N5Inven.Static.GetUnitList();
		foreach (N5Inven.Unit unit in listInven)
		{
			int skillType = N5Data.Static.GetSkillType(unit.tableID);
			if (skillType > 0 && N5Inven.Static.GetKnightLevel(unit.tableID) < 1)
			{
				result = unit.tableID;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// The strongest special knight moved to the first inventory slot; the new order is saved.
	/// </summary>
	void SwapKnightCallback()
	{
		N5Application.Static.SaveGameRecent();
	}
	
	/// <summary>
	/// Builds the knight list items one by one across frames. Specials come first, then normals,
	/// with optional reordering so the strongest special appears first. Each item gets its layout,
	/// then rate and price labels, then power labels, each group on a separate frame. At the end it
	/// clears onArrangeKnightItem and broadcasts the refresh event.
	/// </summary>
	IEnumerator CoroutineDelayKnightsPanel(List<N5Inven.Unit> listInven)
	{
		List<N5Inven.Unit> listSpecialKnight = listInven.FindAll(findUnit => IsDisplayByType(KnightDisplay.SPECIAL, findUnit.tableID) == true);
		listSpecialKnight.ForEach(each => printf0("listSpecialKnight(" + each.tableID + "/" + each.level + ")"));
		List<N5Inven.Unit> listNormalKnight = listInven.FindAll(findUnit => IsDisplayByType(KnightDisplay.NORMAL, findUnit.tableID) == true);
		listNormalKnight.ForEach(each => printf0("listNormalKnight(" + each.tableID + "/" + each.level + ")"));
		
		// Every unit is either "sp" or not, so after AddRange the list holds all units, specials
		// first. newListInven is the same list object and is not a copy.
		listSpecialKnight.AddRange(listNormalKnight);
		List<N5Inven.Unit> newListInven = listSpecialKnight;
		newListInven.ForEach(each => printf0("newListInven(" + each.tableID + "/" + each.level + ")"));
		
		// listSpecialKnight now also holds the normals, so this holds exactly when at least one
		// special knight exists. For example, 2 specials and 5 normals give 7 > 5, while 0
		// specials give 5 > 5, which is false.
		if (listSpecialKnight.Count > listNormalKnight.Count)
		{
			LsEventListener.Broadcast("EVENT_SHOW_KNIGHT_MANAGED_TAP_SPECIAL");

			// Reordering happens only on the SPECIAL tab, when a strongest knight ID is set, a
			// special knight is owned, and the strongest special differs from strongestKnightID.
			if (knightDisplay == KnightDisplay.SPECIAL)
			{
				int leftKnightID = N5Data.Static.strongestKnightID;
				bool hasSpecialLeft = N5Inven.Static.HasSpecialKnight();
				if (leftKnightID > 0 && hasSpecialLeft == true)
				{
					int leftKnightIDStrong = N5Data.Static.GetStrongestKnightFromSpecial();
					if (leftKnightIDStrong != leftKnightID)
					{
						// The inventory swap is saved through SwapKnightCallback. The local list
						// then swaps position 0 with the entry holding strongestKnightID, so this
						// build shows that order without re-reading the inventory.
						N5Inven.Static.SwapKnightSlot(0, leftKnightIDStrong, SwapKnightCallback);
						int nextIndex = newListInven.FindIndex(each => each.tableID == leftKnightID);
						N5Inven.Unit temp = newListInven[0];
						N5Inven.Unit next = newListInven[nextIndex];
						newListInven[0] = next;
						newListInven[nextIndex] = temp;
						newListInven.ForEach(each => printf0("newListInven(" + each.tableID + "/" + each.level + ")"));
					}
				}
			}
		}
		else
		{
			LsEventListener.Broadcast("EVENT_SHOW_KNIGHT_MANAGED_TAP_KNIGHT");
		}

		// Both counters start at the per-frame config count N. The rate labels and the power
		// labels are filled only on items where their counter reaches 0, and the counter then
		// resets to N.
		int delayCountBeforeRate = N5Config.Static.displayKnightPrefabPerFrameCount;
		int delayCountBeforePower = N5Config.Static.displayKnightPrefabPerFrameCount;
		int strongestKnight = N5Data.Static.strongestKnightID;
		int delayCountBeforeWave = 0;

		// Stays true until the last item is built. CoroutineSetRecentGCKnightSlot polls this flag
		// to know when the list is complete.
		onArrangeKnightItem = true;
		
		// ReleaseOccupy runs before any item is spawned and ReleaseBackward runs after the last
		// one, bracketing every Spawn and OccupyElement call in this build.
		N5PoolManager.Static.ReleaseOccupy();
		
		// Each item takes at least five frames: one yield before spawning, one after the layout,
		// two before the power labels and one at the end. Every second item takes one frame more.
		foreach (N5Inven.Unit invenKnight in newListInven)
		{
			int unitID = invenKnight.tableID;


			// With N = 3 the counter goes 3→2, 2→1, 1→0, so the rate block runs on items 3, 6, 9
			// and so on. With N = 1 it runs on every item, and with N ≤ 0 the counter is never
			// above 0, so it also runs every time.
			if (delayCountBeforeRate > 0) delayCountBeforeRate--;
			yield return null;

			N5UIListItemKnight listItemKnight = N5PoolManager.Static.Spawn(N5PoolManager.Static.pooledItemKnight);
			listItemKnight.precachedData.SetActive(false);
			listItemKnight.mainContent.SetActive(true);
			listItemKnight.shadowContent.SetActive(false);
			
			ListItemUIData uiData = listItemKnight.GetComponent<ListItemUIData>();
			uiData.OccupyElement();

			// Indexing by assignment means a duplicate unit ID replaces the earlier item in the
			// dictionary instead of throwing.
			dicListItemKnight[unitID] = listItemKnight;
			// The handle of the item's delayed-GUI coroutine is kept on the item in coroutine2.
			listItemKnight.coroutine2 = StartCoroutine(listItemKnight.DoDelayedGUI());
			ListItemBase c = listItemKnight;
			c.parent = transform;
			c.knightID = unitID;
			c.shadowContent.SetActive(false);
			listItemKnight.DISABLED_ON_BUY();
			
			bool isSpKnight = N5Data.Static.IsTypeFromKnightTable("sp", unitID);
			int level = invenKnight.level;
			// Owned knights (level > 0) get either the upgrade layout (normal) or the strongest
			// layout (special). Unowned knights get the buy layout.
			if (level > 0)
			{
				if (isSpKnight == false)
				{
					listItemKnight.buyContent.SetActive(false);
					listItemKnight.strongestContent.SetActive(false);
					listItemKnight.upgradeContent.SetActive(true);
					listItemKnight.skillContent.SetActive(true);
					listItemKnight.bg_manage_unit_new.gameObject.SetActive(false);
					int inLevel = level;
					
					// level is above 0 in this branch, so this is level − 1; level 1 reads the
					// skill value at index 0.
					int levelForPower = level - 1 < 0 ? 0 : level - 1;
					int powerUpgrade = N5Data.Static.GetPower(unitID);
					
					// The power, skill icon, skill text and level labels are filled only when the
					// table power is positive.
					if (powerUpgrade > 0)
					{
						int upgradeFromSkill = N5Data.Static.GetSkillValue1(unitID, levelForPower);
						uiData.textUpgradePower.text = upgradeFromSkill.ToString();
						uiData.imageSkillIcon.spriteName = N5Data.Static.GetSkillIcon(unitID);
						uiData.textSkillDesc.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(unitID), inLevel + 1);
						uiData.textMaxLevel.text = "Lv " + (inLevel + 1);
					}
					// Upgradeable knights get white art with an outlined label; otherwise the art
					// is grey and the outline is removed.
					if (N5Inven.Static.CanUpgrade(unitID) == true)
					{
						listItemKnight.bg_manage_unit_upgrade.GetComponent<UISprite>().color = Color.white;
						listItemKnight.icon_manage_unit_upgrade_up_arrow.GetComponent<UISprite>().color = Color.white;
						listItemKnight.lblManageUpgradePower.effectStyle = UILabel.Effect.Outline;
					}
					else
					{
						listItemKnight.bg_manage_unit_upgrade.GetComponent<UISprite>().color = Color.gray;
						listItemKnight.icon_manage_unit_upgrade_up_arrow.GetComponent<UISprite>().color = Color.gray;
						listItemKnight.lblManageUpgradePower.effectStyle = UILabel.Effect.None;
					}
					if (powerUpgrade >= 10)
					{
						// Uses the next level followed by "0" as the sprite suffix, so level 2
						// gives "30". This applies only when the table power is at least 10.
						listItemKnight.icon_manage_unit_upgrade_10.GetComponent<UISprite>().spriteName = HYUtil.StringBuilder("ui_s_manage_unit_upgrade_", (inLevel + 1).ToString() + "0");
					}
					listItemKnight.lblManageUpgradeMaxLevel.text = "Lv " + (inLevel + 1);
				}
				else
				{
					listItemKnight.buyContent.SetActive(false);
					listItemKnight.strongestContent.SetActive(true);
					listItemKnight.upgradeContent.SetActive(false);
					listItemKnight.bg_manage_unit_upgrade.gameObject.SetActive(false);
					listItemKnight.bg_manage_unit_new.gameObject.SetActive(false);
					
					if (N5Inven.Static.CanUpgrade(unitID) == true)
					{
						listItemKnight.bg_manage_unit_strongest.GetComponent<UISprite>().color = Color.white;
						listItemKnight.textStrongestPower.effectStyle = UILabel.Effect.Outline;
					}
					else
					{
						listItemKnight.bg_manage_unit_strongest.GetComponent<UISprite>().color = Color.gray;
						listItemKnight.textStrongestPower.effectStyle = UILabel.Effect.None;
					}
					
					// Collects the primary skill and, if GetSkillType_2 is above 0, a second
					// skill. All values are read at level index 0.
					List<int> skillType = new List<int>();
					List<int> skillValue1 = new List<int>();
					List<int> skillValue2 = new List<int>();
					List<int> skillDescID = new List<int>();
					
					skillType.Add(N5Data.Static.GetSkillType(unitID));
					skillValue1.Add(N5Data.Static.GetSkillValue1(unitID, 0));
					skillValue2.Add(N5Data.Static.GetSkillValue2(unitID, 0));
					skillDescID.Add(N5Data.Static.GetSkillDescFromKnightTable(unitID));
					
					if (N5Data.Static.GetSkillType_2(unitID) > 0)
					{
						skillType.Add(N5Data.Static.GetSkillType_2(unitID));
						skillValue1.Add(N5Data.Static.GetSkillValue1_2(unitID, 0));
						skillValue2.Add(N5Data.Static.GetSkillValue2_2(unitID, 0));
						skillDescID.Add(N5Data.Static.GetSkillDescFromKnightTable2(unitID));
					}
					
					uiData.imageIcon2.enabled = true;
					uiData.textSkillDesc2.enabled = true;
					if (skillType.Count > 1)
					{
						uiData.imageIcon2.spriteName = N5Data.Static.GetSkillIcon(unitID);
						uiData.textSkillDesc2.text = N5Data.Static.GetString(skillDescID[1], skillValue1[1], skillValue2[1]);
					}
					else
					{
						uiData.imageIcon2.enabled = false;
						uiData.textSkillDesc2.enabled = false;
					}
					uiData.lblManageStrongestPower.text = invenKnight.knightPower.ToString("N0");
					
					// A primary skill type above 0 fills slot 0 with its numbered icon and text
					// and is then removed from skillType. The loop below fills slots 1 and up with
					// whatever remains.
					int resultSkillType = N5Data.Static.GetSkillType(unitID);
					if (resultSkillType > 0)
					{
						int enabledIndex = resultSkillType - 1;
						
						uiData.arraySelectedPuch[0].gameObject.SetActive(true);
						uiData.arraySelectedBg[0].enabled = true;
						uiData.arraySelectedIcon[0].enabled = true;
						uiData.arraySelectedText[0].enabled = true;
						
						uiData.arraySelectedBg[0].spriteName = HYUtil.StringBuilder("bg_arrange_unit_selected_", N5Data.Static.nationPostfix);
						uiData.arraySelectedIcon[0].spriteName = HYUtil.StringBuilder("icon_skill_number_", (enabledIndex + 1).ToString());
						uiData.arraySelectedText[0].text = N5Data.Static.GetSkillDesc(unitID);
						
						N5Content.ManageArtifact uiManageArtifact = listItemKnight.skillContent.GetComponent<N5Content.ManageArtifact>();
						// Skill type 1, 2 or 3 registers this item as creditKnight, speedKnight or
						// poisonKnight on the item's ManageArtifact; other types register nothing.
						if (enabledIndex == 0)
							uiManageArtifact.creditKnight = listItemKnight;
						if (enabledIndex == 1)
							uiManageArtifact.speedKnight = listItemKnight;
						if (enabledIndex == 2)
							uiManageArtifact.poisonKnight = listItemKnight;
						
						// Remove drops only the first matching entry. With a primary type 2 and a
						// second type 2, one entry is left, and it goes to slot 1.
						skillType.Remove(resultSkillType);
					}
					
					// With primary type 0 nothing was removed, so the primary goes to slot 1 and a
					// second skill goes to slot 2. With primary type above 0, only the second
					// skill, if any, is left for slot 1.
					for (int i=0; i<skillType.Count; ++i)
					{
						int index = i + 1;
						int enabledIndex = (skillType[i]) - 1;
						
						uiData.arraySelectedPuch[index].gameObject.SetActive(true);
						uiData.arraySelectedIcon[index].enabled = true;
						uiData.bg_skill_content_background_new[index].enabled = false;
						
						uiData.arraySelectedBg[index].spriteName = HYUtil.StringBuilder("bg_arrange_unit_selected_", N5Data.Static.nationPostfix);
						uiData.arraySelectedIcon[index].spriteName = HYUtil.StringBuilder("icon_skill_number_", (enabledIndex + 1).ToString());
						uiData.arraySelectedText[index].text = N5Data.Static.GetSkillDesc(unitID);
					}
				}
				// Two different sources are used here: strongestKnightID drives the outline, and
				// GetStrongestKnight() picks the knight whose power text turns red.
				if (N5Data.Static.strongestKnightID == unitID)
				{
					listItemKnight.lblStrongestPower.effectStyle = UILabel.Effect.None;
				}
				else
				{
					listItemKnight.lblStrongestPower.effectStyle = UILabel.Effect.Outline;
				}
				
				int target = N5Data.Static.GetStrongestKnight();
				
				if (target == unitID)
				{
					listItemKnight.Strongest_Power.GetComponent<UILabel>().color = Color.red.color4Gamma();
				}
				else
				{
					listItemKnight.Strongest_Power.GetComponent<UILabel>().color = Color.white.color4Gamma();
				}
				listItemKnight.portrait.atlas = N5Data.Static.GetManageKnightAtlasFromTable(unitID);
			}
			else
			{
				listItemKnight.strongestContent.SetActive(false);
				listItemKnight.upgradeContent.SetActive(false);
				listItemKnight.buyContent.SetActive(true);
				
				// When CanDisplay is false, the buy background's colour is left as it was.
				if (N5Inven.Static.CanDisplay(unitID) == true)
				{
					if (N5Inven.Static.CanBuy(unitID) == true)
					{
						listItemKnight.bg_manage_unit_new.GetComponent<UISprite>().color = Color.white;
					}
					else
					{
						listItemKnight.bg_manage_unit_new.GetComponent<UISprite>().color = Color.gray;
					}
				}
				uiData.textBuyPrice.text = N5Data.Static.GetPriceFromKnightTable(unitID).ToString("N0");
				uiData.arraySelectedPuch[0].gameObject.SetActive(false);
				uiData.arraySelectedBg[0].enabled = false;
				uiData.arraySelectedIcon[0].enabled = false;
				uiData.arraySelectedText[0].enabled = false;
			}
			
			if (isSpKnight == true)
			{
				listItemKnight.bg_manage_unit_special_flower.SetActive(true);
				listItemKnight.bg_manage_unit_general_flower.SetActive(false);
				listItemKnight.bg_manage_unit_strongest_flower.SetActive(true);
				listItemKnight.bg_manage_unit_upgrade_flower.SetActive(true);
			}
			else
			{
				listItemKnight.bg_manage_unit_special_flower.SetActive(false);
				listItemKnight.bg_manage_unit_general_flower.SetActive(true);
				listItemKnight.bg_manage_unit_strongest_flower.SetActive(false);
				listItemKnight.bg_manage_unit_upgrade_flower.SetActive(false);
			}
			
			// The owned count shows only for IDs present in dicKnightHaveID; a count of 0 still
			// shows if the key exists.
			if (dicKnightHaveID.ContainsKey(unitID) == true)
			{
				listItemKnight.lblCount.enabled = true;
				listItemKnight.lblCount.text = dicKnightHaveID[unitID].ToString("N0");
			}
			else
			{
				listItemKnight.lblCount.enabled = false;
			}
			listItemKnight.lblSkillWords.text = N5Data.Static.GetSkillDesc(unitID);
			listItemKnight.lblPower.text = N5Data.Static.GetPowerFromKnightTable(unitID).ToString("N0");
			// Unity's object truth test skips items whose prefab has no user-power label, or whose
			// label was destroyed.
			if (listItemKnight.lblUserKnightPower)
			{
				int userPower = invenKnight.knightPower;
				long userPowerHighLong = 0;
				// A power that produces a non-zero high part is written as plain text with
				// overflow allowed. A smaller power goes to the atlas digit display.
				int userPowerSmall = LScmDigitConverter.ConvertLongToInt(userPower, ref userPowerHighLong);
				
				listItemKnight.lblUserKnightPower.gameObject.SetActive(true);
				
				if (userPowerHighLong > 0)
				{
					string resultString = LScmDigitConverter.GetDigitString(userPower);
					Text testText = listItemKnight.lblUserKnightPower.GetComponent<Text>();
					testText.text = resultString;
					testText.horizontalOverflow = HorizontalWrapMode.Overflow;
				}
				else
				{
					listItemKnight.lblUserKnightPower.atlasValue = LScmDigitConverter.GetDigitValue36Int(invenKnight.knightPower, 0);
				}
				listItemKnight.lblUserKnightPower.transform.Find("icon_digit_4").gameObject.SetActive(false);
				printf1(listItemKnight.lblUserKnightPower.transform.parent.parent.gameObject.name + " -> 가로(width)=" + (listItemKnight.lblUserKnightPower.transform.parent.GetComponent<UIGrid>().cellWidth * 3)  );
			}
			listItemKnight.portrait.spriteName = N5Data.Static.GetIconFromKnightTable(unitID);
			listItemKnight.icon_special_knight_pocket_1 = N5Data.Static.GetIconFromKnightTable(unitID);
			listItemKnight.lblOutline.text = listItemKnight.lblSkillWords.text;
			// A unit matching any of these listed types, or "sp0", gets the hero background
			// sprites below.
			bool isSegment = (N5Data.Static.IsTypeFromKnightTable(new string[]{ "p1", "p2", "p3", "do", "kyaya", "mikaha", "haha", "haruko", "ena", "asuna", "maden", "minken", "touya", "misoho", "mitsusato", "hikari", "misaki", "ayane", "elea", "rarua", "nene", "huyue", "yumitilia", "lunia", "knight_sc", "knight_sd", "knight_se", "knight_sf", "knight_sg", "knight_sh", "knight_si", "knight_sj", "knight_sk", "knight_sl", "knight_sm" }, unitID) == true);
			bool isGachaSpecial = (N5Data.Static.IsTypeFromKnightTable(new string[]{ "sp0" }, unitID) == true);
			
			Debug.Log("시나리오 기사들 이 코드는 왜 필요할까? (scml) unitID " + unitID + " - isSegment " + isSegment + " - isGachaSpecial " + isGachaSpecial);
			
			UISprite manageIcon = listItemKnight.portrait.GetComponent<UISprite>();
			
			// Hero types take precedence over price: a priced hero still gets the hero sprites.
			// Only non-hero units with a table price above 0 get the special sprites.
			if (isSegment == true || isGachaSpecial == true)
			{
				uiData.bg_manage_unit_strongest.spriteName = "bg_manage_list_unit_special_hero";
				uiData.bg_manage_unit_upgrade.spriteName = "bg_manage_list_unit_special_hero";
				uiData.bg_manage_unit_new.spriteName = "bg_manage_list_unit_new_hero";
			}
			else if (N5Data.Static.GetPrice(unitID) > 0)
			{
				uiData.bg_manage_unit_strongest.spriteName = "bg_manage_list_unit_special";
				uiData.bg_manage_unit_upgrade.spriteName = "bg_manage_list_unit_special";
				uiData.bg_manage_unit_new.spriteName = "bg_manage_list_unit_new";
				
				// Only in the priced branch, a portrait sprite whose name starts with
				// "manage_normal_kt" turns the special flower on, after it was set earlier from
				// the "sp" flag.
				if (manageIcon.spriteName.StartsWith("manage_normal_kt") == true)
				{
					uiData.bg_manage_unit_special_flower.SetActive(true);
				}
			}
			else
			{
				uiData.bg_manage_unit_strongest.spriteName = "bg_manage_list_unit_general";
				uiData.bg_manage_unit_upgrade.spriteName = "bg_manage_list_unit_general";
				uiData.bg_manage_unit_new.spriteName = "bg_manage_list_unit_new";
			}
			listItemKnight.tablename = "user";
			listItemKnight.unitID = unitID;
			
			yield return null;
			// Rate and price labels are filled only on items where the rate counter reached 0 (see
			// the counter note above); other items keep whatever those labels held.
			if (delayCountBeforeRate <= 0)
			{
				isSpKnight = N5Data.Static.IsTypeFromKnightTable("sp", unitID);
				level = invenKnight.level;
				if (level > 0)
				{
					if (isSpKnight == false)
					{
						if (N5Inven.Static.CanUpgrade(unitID) == true)
						{
							int rateInverse = invenKnight.GetSkillValue();
							// Maps a skill value to atlas frame 0 when it equals 1, frame 1 when
							// it is 100 or more, and frame 2 otherwise. For example, 1 gives 0,
							// 150 gives 1, and 50 or 0 give 2.
							if (rateInverse == 1)
							{
								listItemKnight.lblRate.atlasValue = 0;
							}
							else
							{
								if (rateInverse >= 100)
								{
									listItemKnight.lblRate.atlasValue = 1;
								}
								else
								{
									listItemKnight.lblRate.atlasValue = 2;
								}
							}
						}
						else
						{
							// For a normal knight that cannot upgrade, the value at the current
							// level is checked against two config thresholds, and the later check
							// wins. With thresholds 99 and 100, 99 gives frame 0, 100 gives frame
							// 1, and 50 keeps the default frame 1.
							int levelForPower = invenKnight.GetLevel();
							int skillValue1 = N5Data.Static.GetSkillValue1(unitID, levelForPower);
							int compareValue = 1;
							if (skillValue1 >= N5Config.Static.displayKnightSkillValueRate099)
								compareValue = 0;
							if (skillValue1 >= N5Config.Static.displayKnightSkillValueRate100)
								compareValue = 1;
							listItemKnight.lblRate.atlasValue = compareValue;
						}
					}
					else
					{
						int rateInverse = N5Data.Static.GetSkillValue1(unitID, level);
						
						if (rateInverse == 1)
						{
							listItemKnight.lblRate.atlasValue = 0;
						}
						else
						{
							if (rateInverse >= 100)
							{
								listItemKnight.lblRate.atlasValue = 1;
							}
							else
							{
								listItemKnight.lblRate.atlasValue = 2;
							}
						}
					}
					listItemKnight.lblRateText.text = N5Data.Static.GetSkillDescRate(unitID);
				}
				else
				{
					int price = N5Data.Static.GetPriceFromKnightTable(unitID);
					long priceLong = price;
					// Prices of one billion or more use the digit20 format with overflow allowed;
					// smaller prices use grouped digits, for example 25000 gives "25,000".
					if (price >= 1000000000)
					{
						listItemKnight.lblBuyPrice.horizontalOverflow = HorizontalWrapMode.Overflow;
						listItemKnight.lblBuyPrice.text = priceLong.digit20ToString();
					}
					else
					{
						listItemKnight.lblBuyPrice.text = priceLong.ToString("N0");
					}
					int priceType = N5Data.Static.GetPriceTypeGoldFromKnightTable(unitID);
					// Price type 0 shows the gold icon; any other value shows the gem icon.
					if (priceType == 0)
					{
						listItemKnight.icon_price_gold.SetActive(true);
						listItemKnight.icon_price_gem.SetActive(false);
					}
					else
					{
						listItemKnight.icon_price_gold.SetActive(false);
						listItemKnight.icon_price_gem.SetActive(true);
					}
				}
				
				listItemKnight.lblPowerBuyText.text = N5Data.Static.GetSkillDescRate(unitID);
				delayCountBeforeRate = N5Config.Static.displayKnightPrefabPerFrameCount;
			}
			
			if (delayCountBeforePower > 0) delayCountBeforePower--;
			yield return null;
			
			yield return null;
			// This block follows the same pattern with its own counter, so the power labels and
			// the rate labels can land on different items when the counters fall out of step.
			if (delayCountBeforePower <= 0)
			{
				isSpKnight = N5Data.Static.IsTypeFromKnightTable("sp", unitID);
				level = invenKnight.level;
				
				if (level > 0)
				{
					if (isSpKnight == false)
					{
						int power = invenKnight.knightPower;
						
						if (listItemKnight.labelUpgradeCount)
						{
							listItemKnight.labelUpgradeCount.text = N5Inven.Static.GetKnightCount(unitID).ToString();
						}
						if (listItemKnight.labelUpgradePower)
						{
							listItemKnight.labelUpgradePower.text = power.ToString("N0");
						}
						if (listItemKnight.lblManageUpgradePower)
						{
							listItemKnight.lblManageUpgradePower.text = power.ToString("N0");
						}
					}
					else
					{
						int power = N5Data.Static.GetPowerFromKnightTable(unitID);
						
						if (strongestKnight == unitID)
						{
							listItemKnight.labelStrongestPower.effectStyle = UILabel.Effect.None;
						}
						else
						{
							listItemKnight.labelStrongestPower.effectStyle = UILabel.Effect.Outline;
						}
						
						if (listItemKnight.labelStrongestPower)
						{
							listItemKnight.labelStrongestPower.text = power.ToString("N0");
						}
					}
				}
				else
				{
					long price = N5Data.Static.GetPriceFromKnightTable(unitID);
					if (price >= 1000000000)
					{
						listItemKnight.lblBuyPrice.horizontalOverflow = HorizontalWrapMode.Overflow;
						listItemKnight.lblBuyPrice.text = price.digit20ToString();
					}
					else
					{
						listItemKnight.lblBuyPrice.text = price.ToString("N0");
					}
					int priceType = N5Data.Static.GetPriceTypeGoldFromKnightTable(unitID);
					if (priceType == 0)
					{
						listItemKnight.icon_price_gold.SetActive(true);
						listItemKnight.icon_price_gem.SetActive(false);
					}
					else
					{
						listItemKnight.icon_price_gold.SetActive(false);
						listItemKnight.icon_price_gem.SetActive(true);
					}
				}
				
				delayCountBeforePower = N5Config.Static.displayKnightPrefabPerFrameCount;
			}
			
			// This alternates between 1 and 0 each item, so every second item waits an extra
			// frame.
			delayCountBeforeWave = (delayCountBeforeWave > 0) ? 0 : 1;
			if (delayCountBeforeWave <= 0)
				yield return null;
			
			yield return null;
		}
		
		// The final yield comes after ReleaseBackward, so the flag clears one frame after the pool
		// release.
		N5PoolManager.Static.ReleaseBackward();
		
		yield return null;
		
		// Clearing this flag lets a waiting CoroutineSetRecentGCKnightSlot go on to scroll and
		// highlight.
		onArrangeKnightItem = false;
		
		LsEventListener.Broadcast("EVENT_OPEN_KNIGHT_MANAGED_ESCAPE_PERMISSION");
		// The refresh event always carries KnightDisplay.NORMAL, whatever tab started this build.
		LsEventListener.Broadcast("EVENT_REFRESH_KNIGHT_INVEN_UI", KnightDisplay.NORMAL);
	}

	/// <summary>
	/// For each owned cannon, it sets the slot icon and upgrade price, switches empty-icon slots to
	/// the arrangement price, picks the button art, and starts a cannonball display for cannons
	/// with a level. It holds onArrangeKnightItem while it runs and broadcasts a CANNON refresh at
	/// the end.
	/// </summary>
	IEnumerator CoroutineCannonDisplay()
	{
		onArrangeKnightItem = true;
		
		N5Inven invenData = N5Inven.Static;
		
		int delayCount = N5Config.Static.displayKnightPrefabPerFrameCount;
		
		foreach (N5Inven.Cannon cannonInven in invenData.GetCannonList())
		{
			int cannonSlot = cannonInven.cannonSlot;
			int cannonDefenceDrumLevel = N5Data.Static.GetCannonDrumDefenceLevel(cannonSlot+1, 0);

			Button button = arrayButtonCannonSlot[cannonSlot];
			UnityEngine.UI.Image image = button.GetComponentInChildren<UnityEngine.UI.Image>();
			// The cannon table is addressed by slot + 1, so slot 0 reads table row 1.
			string resourcePath = "Sprites/manage/cannon/" + N5Data.Static.GetCannonIconFromCannonTable(cannonInven.cannonSlot + 1);
			Sprite iconKnightCannon = UnityEngine.Resources.Load<Sprite>(resourcePath);
			
			image.sprite = iconKnightCannon;
			
			int	level = invenData.GetCannonLevel(cannonInven);
			image.enabled = true;
			
			Text targetText = transform.Find("text_knight_cannon_slot_price_" + (cannonSlot + 1)).GetComponent<Text>();
			int[] priceArray = N5Config.Static.arrayCannonPrice;
			// The cannon level indexes arrayCannonPrice directly, so every level must lie within
			// that array's length.
			targetText.text = priceArray[level].ToString("N0");
			targetText.enabled = true;
			
			if (delayCount > 0)
				--delayCount;
			yield return null;
			int canTouch = 0;
			Transform trans = button.transform;
			
			// A Resources.Load that found no sprite leaves image.sprite null. That case is treated
			// as an empty slot: it shows the arrangement price for this slot and makes the button
			// touchable two frames later.
			if (image.sprite == null)
			{
				canTouch = 1;
				
				Image arrayIcon = trans.GetComponentInChildren<Image>();
				arrayIcon.enabled = true;
				
				trans.Find("icon_knight_cannon_slot_arrangement_level_" + (cannonSlot + 1)).GetComponent<Image>().enabled = false;
				targetText = trans.Find("text_knight_cannon_slot_price_" + (cannonSlot + 1)).GetComponent<Text>();
				priceArray = N5Config.Static.arrayCannonArrangePrice;
				targetText.text = priceArray[cannonSlot].ToString("N0");
				targetText.enabled = true;
				arrayIcon.transform.parent = trans;
				arrayIcon.transform.localPosition = new Vector3(0, 4, 0);
				trans.parent.GetComponent<ScrollRect>().enabled = false;
				trans.parent.GetComponent<ScrollRect>().enabled = true;
			}
			
			UnityEngine.UI.Image arrayBg = trans.GetComponentInChildren<UnityEngine.UI.Image>();
			arrayBg.enabled = true;
			
			// Only slot 0 counts as defence and gets the defence disabled sprite; every other slot
			// gets the offence variant.
			bool isDefence = cannonSlot < 1;
			UISprite uiDataBg = arrayBg.GetComponent<UISprite>();
			uiDataBg.spriteName = (isDefence == true ? "btn_knight_cannon_slot_disable" : "btn_knight_cannon_slot_disable_offence");
			
			if (delayCount > 0)
				--delayCount;
			yield return null;
			if (canTouch != 0)
			{
				uiDataBg.spriteName = "btn_knight_cannon_slot_arrangement";
				arrayBg.GetComponent<Button>().interactable = true;
			}
			if (delayCount > 0)
				--delayCount;
			yield return null;
			// The icon shows for a touchable slot or a cannon with a level; the drum icon needs both
			// the icon and a level.
			int canTouch2 = UnityEngine.Mathf.Min(1, (arrayBg.GetComponent<Button>().interactable ? 1 : 0) + (level));
			image.enabled = canTouch2 > 0;
			
			Transform trans2 = image.transform;
			Image drumIcon = trans2.GetComponentInChildren<Image>();
			
			// The drum icon and the common nation sprite are applied only when the drum level, the
			// visible icon, the cannon level and the found Image all qualify.
			if (cannonDefenceDrumLevel > 0 && image.enabled && level > 0 && drumIcon != null)
			{
				string resourcePath2 = "Sprites/manage/cannon/" + N5Data.Static.GetCannonDrumDegenceIconFromTable(cannonDefenceDrumLevel);
				Sprite icon = UnityEngine.Resources.Load<Sprite>(resourcePath2);
				
				drumIcon.sprite = icon;
				
				string resourcePath3 = "Sprites/manage/cannon/" + N5Data.Static.GetNationCommon();
				Sprite icon2 = UnityEngine.Resources.Load<Sprite>(resourcePath3);
				image.sprite = icon2;
			}
			
			if (delayCount > 0)
				--delayCount;
			yield return null;
			
			// Each cannon with a level starts its own cannonball coroutine, so several can run at
			// once alongside this loop. These are started by IEnumerator, not by name.
			if (level > 0)
				StartCoroutine(CoroutineDisplayCannonball(cannonInven));
			
			yield return null;
		}
		
		yield return null;
		// The flag clears only after every slot has been processed, one frame after the last
		// cannon.
		onArrangeKnightItem = false;
		LsEventListener.Broadcast("EVENT_REFRESH_KNIGHT_INVEN_UI", KnightDisplay.CANNON);
	}

	/// <summary>
	/// Spawns cannonballHaveMax ball items for one cannon, one per frame. Arranged balls show a
	/// ticking remaining time and power; free balls take one extra frame, show combat power and
	/// damage, and broadcast a data-loaded event for their sprite setup.
	/// </summary>
	IEnumerator CoroutineDisplayCannonball(N5Inven.Cannon inCannon)
	{
		int delayCount = N5Config.Static.displayKnightPrefabPerFrameCount;
		int ballCount = N5Config.Static.cannonCannonballHaveMax;
		Debug.Log("ballCount : " + ballCount);
		
		for (int i = 0; i < ballCount; ++i)
		{
			yield return null;
			if (delayCount > 0)
				--delayCount;
			N5UIListItemCannonball listItemCannonball = N5PoolManager.Static.Spawn(N5PoolManager.Static.pooledItemCannonball);
			ListItemUIData uiData = listItemCannonball.GetComponent<ListItemUIData>();
			uiData.transform.localScale = Vector3.one;
			uiData.normalContent.SetActive(true);
			uiData.arrangedContent.SetActive(false);
			ListItemBase c = listItemCannonball;
			c.parent = transform;
			c.itemId = inCannon.cannonSlot;
			
			// Each ball index is checked against the cannon's arrangement, and the arranged and
			// normal contents are swapped to match.
			bool isArranged = inCannon.IsArranged(i);
			if (isArranged == true)
			{
				uiData.normalContent.SetActive(false);
				uiData.arrangedContent.SetActive(true);
				
				float time = inCannon.knights[i].remainTime;
				// The remaining time is truncated to whole seconds before formatting, so 65.9
				// gives the same text as 65.
				string resultTime = HYUtil.ConvertTimeHMS((int)time);
				uiData.arrangedTime.text = resultTime;
				uiData.arrangedPower.text = inCannon.knights[i].power.ToString("N0");
				
				uiData.textPower.atlasValue = int.MaxValue;
				uiData.spritePower.atlasValue = 10;
				
				// Unity finds the repeating method by name, so a method named
				// RefreshCannonballReamin followed by the ball index must exist on this component.
				// It first runs immediately and then once per second.
				InvokeRepeating("RefreshCannonballReamin" + i, 0.0f, 1.0f);
			}
			else
			{
				if (delayCount > 0)
					--delayCount;
				yield return null;
				
				int userPower = inCannon.GetCombatPower(i);
				long userPowerHighLong = 0;
				int userPowerSmall = LScmDigitConverter.ConvertLongToInt(userPower, ref userPowerHighLong);
				// Same split as for knight power: a non-zero high part switches to a text label
				// with overflow allowed, and otherwise the atlas digit display is used.
				if (userPowerHighLong > 0)
				{
					string resultString = LScmDigitConverter.GetDigitString(userPower);
					Text testText = uiData.textPower.GetComponent<Text>();
					testText.text = resultString;
					testText.horizontalOverflow = HorizontalWrapMode.Overflow;
				}
				else
				{
					uiData.textPower.atlasValue = LScmDigitConverter.GetDigitValue36Int(inCannon.GetCombatPower(i), 0);
				}
				uiData.textPower.transform.Find("icon_digit_12").gameObject.SetActive(false);
				printf1(uiData.textPower.transform.parent.parent.gameObject.name + " -> 가로(width)=" + (uiData.textPower.transform.parent.GetComponent<UIGrid>().cellWidth * 3)  );
				
				int level = inCannon.knights[i].level;
				// The ball's knight level indexes the damage table directly, so it must lie within
				// the table's length.
				int power = N5Config.Static.arrayCannonBallDamageFromLevel[level];
				uiData.spritePower.atlasValue = power;
				
				int arrangeType = N5Data.Static.GetCannonSkillTypeFromTable(inCannon.cannonSlot + 1);
				string[] arrayName = new string[]{ "plus", "credit", "fast", "bomb" };
				
				// Slot 0 is given only the "plus" sprite name; other slots get all four.
				if (inCannon.cannonSlot == 0)
				{
					arrayName = new string[]{ "plus" };
				}
				
				UISpriteData spriteData = uiData.textBg.GetAtlasSprite();
				bool tbgDisable = false;
				
				// The event key combines the slot and the table skill type, for example
				// "cannonball_1_2" for slot 1 with type 2. The receiver also gets the ball index
				// and this component.
				LsEventListener.Broadcast("CANNON/UIManageCannonDataLoaded", "cannonball_" + inCannon.cannonSlot + "_" + arrangeType, arrayName, spriteData, tbgDisable, this, i);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Hides the buy dialog and removes the close handler that ON_CLICK_CANNON_SELECT registered
	/// when it opened the dialog.
	/// </summary>
	public void ON_CLICK_CANNON_BUY_CANCEL()
	{
		cannonBuyConfirm.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CANNON_BUY_CANCEL);
	}

	/// <summary>
	/// Buys a cannon for the selected slot when gold is enough, then saves and refreshes the slot
	/// display and power section. When gold is short it opens the gold store and leaves the dialog
	/// open.
	/// </summary>
	public void ON_CLICK_CANNON_BUY_CONFIRM()
	{
		int price = CalcCannonBuyPrice();
		// The price comes from the number of cannons owned, not from the selected slot.
		if (N5Inven.Static.haveGold >= price)
		{
			N5Inven.Static.haveGold -= price;
			N5Inven.Static.AddDefaultCannon(cannonRecentSelected);

			// Gold is deducted and the cannon added before both saves, so both saves record the
			// purchase.
			N5Application.Static.SaveGameRecent();
			N5Application.Static.Save();

			LsEventListener.Broadcast("EVENT_REFRESH_UI");
			
			// Restarting by name stops a cannon display already running from an earlier purchase
			// before the new one starts.
			StopCoroutine("CoroutineCannonDisplay");
			StartCoroutine("CoroutineCannonDisplay");
			GameSaveData gameData = N5Application.Static.saveData;
			if (rootGuideCannonUpgrade.activeSelf == false)
			{
                // The upgrade guide counts up only after the purchase guide has reached its own
                // limit, and only while the upgrade guide is below its limit and not already
                // visible.
                if (gameData.guideKnightManageCannonUpgrade < N5Config.Static.displayCannonUpgradeGuideCount)
                    if (gameData.guideKnightManageCannonPurchase >= N5Config.Static.displayCannonPurchaseGuideCount)
                    {
                        gameData.guideKnightManageCannonUpgrade++;
                        rootGuideCannonUpgrade.SetActive(true);
                        N5Application.Static.Save();
                    }
			}

			RefreshKnightManagePowerSection();
			cannonBuyConfirm.SetActive(false);
			N5SceneManager.Static.UnregisterClose(ON_CLICK_CANNON_BUY_CANCEL);
		}
		else
		{
			// No gold is deducted in this branch, and the buy dialog and its close handler stay as
			// they were.
			LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
		}
	}

	/// <summary>
	/// Returns the arrangement price indexed by the number of cannons owned, clamped to the last
	/// entry. With 4 prices and 2 cannons it uses price[2]; with 6 cannons it uses price[3].
	/// </summary>
	int CalcCannonBuyPrice()
	{
		int price = 0;
		
		int arrangeIndex = 0;
		List<N5Inven.Cannon> cannonInven = N5Inven.Static.GetCannonList();
		arrangeIndex = cannonInven.Count;
		arrangeIndex = Mathf.Clamp(arrangeIndex, 0, N5Config.Static.arrayCannonArrangePrice.Length - 1);
		price = N5Config.Static.arrayCannonArrangePrice[arrangeIndex];
		
		return price;
	}

	/// <summary>
	/// Writes each owned cannon's total ball damage into its slot button's text; buttons without a
	/// Text child are skipped. For balls at levels 1 and 3 with table values 5 and 12, it shows
	/// "17".
	/// </summary>
	void RefreshCannonDamage()
	{
		List<N5Inven.Cannon> cannonInven = N5Inven.Static.GetCannonList();
		
		foreach (N5Inven.Cannon item in cannonInven)
		{
			Button button = arrayButtonCannonSlot[item.cannonSlot];
			Text text = button.GetComponentInChildren<Text>();
			if (text)
			{
				int	cannonDamage = 0;
				List<N5Inven.CannonBall> listBall = item.GetBallList();
				foreach (N5Inven.CannonBall ball in listBall)
				{
					cannonDamage += N5Config.Static.arrayCannonBallDamageFromLevel[ball.level];
				}
				text.text = cannonDamage.ToString();
				if (text.enabled == false)
				{
					text.enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Selects a slot: it shows that cannon's balls if one is owned, or opens the buy dialog with
	/// the current price. The tab toggles and slot buttons are turned off at the start and on again
	/// before the method returns, all within one call.
	/// </summary>
	public void ON_CLICK_CANNON_SELECT(int inSlot)
	{
		cannonRecentSelected = inSlot;
		toggleKnightDisplayNormal.interactable = false;
		toggleKnightDisplaySpecial.interactable = false;
		toggleKnightDisplayCannon.interactable = false;
		
		foreach (Button button in arrayButtonCannonSlot)
		{
			button.interactable = false;
		}

		N5Inven.Cannon cannonData = N5Inven.Static.GetCannonFromSlot(cannonRecentSelected);
        // The existing cannonball items are destroyed and the list is cleared before any new balls
        // are spawned.
        foreach(N5UIListItemCannonball item in listListItemCannonball)
        {
            Destroy(item.gameObject);
        }
        listListItemCannonball.Clear();

        if (cannonData != null)
		{
			// StopCoroutine with a string halts only coroutines started with the string overload,
			// like the one just below; ball coroutines started from CoroutineCannonDisplay are not
			// affected.
			StopCoroutine("CoroutineDisplayCannonball");
			StartCoroutine("CoroutineDisplayCannonball", cannonData);
		}
		else
		{
			// With no cannon in the slot, the buy price is shown and ON_CLICK_CANNON_BUY_CANCEL
			// becomes the close handler until the dialog is confirmed or cancelled.
			int price = CalcCannonBuyPrice();
			
			cannonBuyConfirm.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_CANNON_BUY_CANCEL);
			
			SetDigitWithScaling(price, textCannonBuyPrice);
		}
		toggleKnightDisplayNormal.interactable = true;
		toggleKnightDisplaySpecial.interactable = true;
		toggleKnightDisplayCannon.interactable = true;
		foreach (Button button in arrayButtonCannonSlot)
		{
			button.interactable = true;
		}
	}

	/// <summary>
	/// Rebuilds the list from every key in the knight table instead of the inventory. It stops any
	/// running build, destroys the table's children, releases the current items to the pool, then
	/// starts CoroutineDelayKnightsPanel by name.
	/// </summary>
	IEnumerator CoroutineKnightDisplay()
	{
		StopCoroutine("CoroutineDelayKnightsPanel");
		foreach (var item in N5StaticObjectManager.Static.tableKnightListItem.GetChildList())
		{
			NGUITools.Destroy(item.gameObject);
		}
		{
			// Each item drops its cache before it goes back to the pool. The dictionary entries
			// are not removed here; the new build overwrites entries by ID.
			var e = dicListItemKnight.GetEnumerator();
			while (e.MoveNext())
			{
				e.Current.Value.DropKeepCache();
				N5PoolManager.Static.Release(e.Current.Value);
			}
		}
		// Each key column value is parsed as an int, so a non-numeric key throws here. Units are
		// built from the ID alone.
		List<N5Inven.Unit> listInven = N5Data.Static.GetKeyColumnListFromKnightTable().ConvertAll(id => new N5Inven.Unit(int.Parse(id)));
		StartCoroutine("CoroutineDelayKnightsPanel", listInven);
		yield return null;
	}
	
	/// <summary>
	/// Sums owned counts from both the have and reserve dictionaries, skipping "sp" knights. For
	/// example, have {1:3, sp 9:1} and reserve {1:2} give 5.
	/// </summary>
	int GetTotalInKnightManager()
	{
		int result = 0;
		foreach (int key in dicKnightHaveID.Keys)
		{
			if (N5Data.Static.IsTypeFromKnightTable("sp", key) == true)
				continue;
			result += dicKnightHaveID[key];
		}
		foreach (int key in dicKnightHaveIDReserve.Keys)
		{
			if (N5Data.Static.IsTypeFromKnightTable("sp", key) == true)
				continue;
			result += dicKnightHaveIDReserve[key];
		}
		return result;
	}
	
	/// <summary>
	/// Sums only the reserve counts of non-"sp" knights.
	/// </summary>
	int GetReserveKnightInKnightManager()
	{
		int result = 0;
		foreach (int key in dicKnightHaveIDReserve.Keys)
		{
			if (N5Data.Static.IsTypeFromKnightTable("sp", key) == true)
				continue;
			result += dicKnightHaveIDReserve[key];
		}
		return result;
	}

	/// <summary>
	/// Picks a knight to sell from the IDs with a positive count in each dictionary. It returns -1
	/// when either list is empty.
	/// </summary>
	int GetKnightIdForSell()
	{
		int result = -1;
		
		List<int> listIdNormal = new List<int>();
		List<int> listIdReserve = new List<int>();
		foreach (int key in dicKnightHaveID.Keys)
		{
			if (dicKnightHaveID[key] > 0)
			{
				listIdNormal.Add(key);
			}
		}
		foreach (int key in dicKnightHaveIDReserve.Keys)
		{
			if (dicKnightHaveIDReserve[key] > 0)
			{
				listIdReserve.Add(key);
			}
		}
		
		// Both lists are sorted by ascending table power, so index 0 holds the weakest knight and
		// the last index the strongest.
		listIdNormal.Sort((a, b) => N5Data.Static.GetPowerFromKnightTable(a) - N5Data.Static.GetPowerFromKnightTable(b));
		listIdReserve.Sort((a, b) => N5Data.Static.GetPowerFromKnightTable(a) - N5Data.Static.GetPowerFromKnightTable(b));
		
		// If the strongest reserve knight beats the weakest normal one, the weakest normal knight
		// is chosen; otherwise the weakest reserve knight is. With normal powers [10, 30] and
		// reserve [5, 20], 20 > 10 picks the normal knight with power 10; with reserve [5, 8] it
		// picks the reserve knight with power 5.
		if (listIdNormal.Count > 0 && listIdReserve.Count > 0)
		{
			int normalKnightPower  = N5Data.Static.GetPowerFromKnightTable(listIdNormal[0]);
			int reserveKnightPower = N5Data.Static.GetPowerFromKnightTable(listIdReserve[listIdReserve.Count - 1]);
			if (reserveKnightPower > normalKnightPower)
			{
				result = listIdNormal[0];
			}
			else
			{
				result = listIdReserve[0];
			}
		}
		
		return result;
	}

	/// <summary>
	/// Starts a gem draw when gems cover the cost, otherwise closes the panel, opens the gem store
	/// and sets needGobackStore. Gems are deducted later, inside CoroutineKnightGC.
	/// </summary>
	public void ON_CLICK_KNIGHT_GC()
	{
		if (N5Inven.Static.haveGem < N5Config.Static.knightGCCost)
		{
			ON_CLICK_KNIGHT_CONFIRM();
			ON_CLICK_STORE_GEM();
			needGobackStore = true;
		}
		else
		{
			StopCoroutine("CoroutineKnightGC");
			StartCoroutine("CoroutineKnightGC");
			
			N5DataConfig data = N5Data.Static.GetConfig();
			// The analytics event is sent only when the config loads; it carries a fixed version
			// of 1.
			if (data != null)
			{
				const string name = "gc_knight";
				int version = 1;
				Dictionary<string, object> properties = new Dictionary<string, object> { { "version", version } };
				Analytics.CustomEvent(name, properties);
			}
		}
	}
	
	/// <summary>
	/// Plays the draw: it blocks the escape key during the 1.45 s opening animation, rolls the
	/// knight, adds it and deducts gems, then shows "?" for 1 s before showing the power. Power of
	/// 30 or more plays the success sound; anything lower plays the fail sound.
	/// </summary>
	IEnumerator CoroutineKnightGC()
	{
		N5SceneManager.Static.protectESC = true;
		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
		
		rootGC.SetActive(true);
		animGCStart.gameObject.SetActive(true);
		float timeStart = Time.realtimeSinceStartup;
		// realtimeSinceStartup ignores Time.timeScale, so the wait lasts 1.45 s even while the
		// game is paused or slowed.
		while (Time.realtimeSinceStartup - timeStart < 1.45f)
		{
			yield return null;
		}
		animGCEnd.gameObject.SetActive(true);
		int resultId = N5Data.Static.ThrowKnightGC();
		AddKnightInKnightManager(resultId);
		
		// The cost is deducted without a new balance check; only ON_CLICK_KNIGHT_GC checked it
		// before starting this coroutine.
		N5Inven.Static.haveGem -= N5Config.Static.knightGCCost;
		
		string iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(resultId);
		Sprite knightSprite = Resources.Load<Sprite>(iconPath);
		imageGCKnight.sprite = knightSprite;
		kinghtGetRecentID = resultId;
		N5SceneManager.Static.protectESC = false;
		N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);
		// The close handler is registered and escape unblocked before the power appears, so the
		// draw can be closed during the second wait.
		textGCKnightPower.text = "?";
		
		timeStart = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - timeStart < 1f)
		{
			yield return null;
		}
		int targetPower = N5Data.Static.GetPowerFromKnightTable(resultId);
		textGCKnightPower.text = targetPower.ToString();
		if (targetPower >= 30)
		{
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
		}
		else
		{
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_FAIL);
		}
		
		float endScale = 1.75f;
		float duration = 0.0f;
		PlayEffectTextScaleByNGUITween(Vector3.one, textGCKnightPower, endScale, duration);
	}
	
	/// <summary>
	/// Closes the draw overlay and resumes the background music. If a knight was gained, it reopens
	/// the panel and highlights that knight's row.
	/// </summary>
	public void ON_CLICK_KNIGHT_GC_CONFIRM()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);
		
		rootGC.SetActive(false);
		animGCStart.gameObject.SetActive(false);
		animGCEnd.gameObject.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
		
		// ON_CLICK_KNIGHT_MANAGE does nothing while knightObject is active, so the reopen rebuilds
		// the list only if the preceding ON_CLICK_KNIGHT_CONFIRM hid it.
		if (kinghtGetRecentID > 0)
		{
			ON_CLICK_KNIGHT_CONFIRM();
			ON_CLICK_KNIGHT_MANAGE();
			StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
		}
	}
	
	/// <summary>
	/// Blocks escape while the list builds, marks the gained knight's item as soon as it exists,
	/// then smoothly scrolls to it and plays the increase effect. Afterwards it starts the upgrade
	/// tip if that tip is showing.
	/// </summary>
	IEnumerator CoroutineSetRecentGCKnightSlot(int knightID)
	{
		N5SceneManager.Static.protectESC = true;
		float timeStart = Time.realtimeSinceStartup;
		
		bool foundKnightItem = false;
		// The loop runs once per frame until the build clears onArrangeKnightItem, and
		// SetIncreaseKnightPrev is called at most once.
		while (onArrangeKnightItem == true)
		{
			if (foundKnightItem == false)
			{
				foreach (int id in dicListItemKnight.Keys)
				{
					if (id == knightID)
					{
						dicListItemKnight[id].SetIncreaseKnightPrev();
						foundKnightItem = true;
						break;
					}
				}
			}
			yield return null;
		}
		int targetIndex = -1;
		N5UIListItemKnight listItemKnight = null;
		// The target index is the knight's position among the dictionary keys; it sets the scroll
		// position and is -1 if the knight has no item.
		List<int> listKey = new List<int>(dicListItemKnight.Keys);
		for (int i=0; i<listKey.Count; ++i)
		{
			if (knightID == listKey[i])
			{
				targetIndex = i;
				listItemKnight = dicListItemKnight[listKey[targetIndex]];
				break;
			}
		}
		if (targetIndex >= 0)
		{
			Vector3 anchoredPosition = scrollRectKnightManage.content.anchoredPosition;
			// Same offset as the share scroll: index 10 gives 108·9 − 400 = 572, and any index of
			// 4 or lower clamps to 0.
			float positionY = 108f * (targetIndex - 1) - 400f;
			positionY = Mathf.Clamp(positionY, 0, float.MaxValue);
			timeStart = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - timeStart < 0.5f)
			{
				// Each frame moves 25% of the remaining distance for 0.5 s. From 0 toward 572 that
				// gives 143, then about 250, and so on, so the target is approached rather than
				// set exactly.
				anchoredPosition.y = Mathf.Lerp(anchoredPosition.y, positionY, 0.25f);
				scrollRectKnightManage.content.anchoredPosition = anchoredPosition;
				yield return null;
			}
			if (listItemKnight)
			{
				listItemKnight.EffectIncreaseKnight();
			}
			// Knights with a skill type below 1 also get a floating "+1" at their icon.
			if (N5Data.Static.GetSkillType(knightID) < 1)
			{
				AddDigitEffectNormal(listItemKnight.knightIcon.transform, 1, "+");
			}
		}
		N5SceneManager.Static.protectESC = false;
		// The tip coroutine indexes dicListItemKnight by this ID every frame, so it starts only
		// when the ID is present.
		if (tipKnightUpgrade.activeSelf == true && dicListItemKnight.ContainsKey(knightID) == true)
		{
			StartCoroutine("CoroutineTipKnightUpgrade", knightID);
		}
	}
	
	/// <summary>
	/// Swaps the first upgrade tip for the follow-up tip and keeps it on the knight's item each
	/// frame. It stops when the panel hides or any key or mouse button is pressed, then hides it.
	/// </summary>
	IEnumerator CoroutineTipKnightUpgrade(int knightID)
	{
		tipKnightUpgrade.SetActive(false);
		tipKnightUpgrade1.SetActive(true);
		while (knightObject.activeSelf == true)
		{
			// Input.anyKey also reports held mouse buttons, so the tap that opened the panel can
			// end the tip if it is still held.
			if (Input.anyKey == true)
			{
				break;
			}
			tipKnightUpgrade1.transform.position = dicListItemKnight[knightID].transform.position;
			yield return null;
		}
		tipKnightUpgrade1.SetActive(false);
	}
	
	/// <summary>
	/// Buys a knight when CanBuy allows it, otherwise sends the player to the gold store (price
	/// type 0) or gem store and sets needGobackStore. A bought "sp" knight also plays the
	/// special-get overlay and logs an analytics event.
	/// </summary>
	public void ON_CLICK_KNIGHT_BUY(int knightID)
	{
		tipKnightManageRemove.SetActive(false);
		// Before switching to a store, the knight panel is closed through ON_CLICK_KNIGHT_CONFIRM.
		if (N5Inven.Static.CanBuy(knightID) == false)
		{
			ON_CLICK_KNIGHT_CONFIRM();
			if (N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0)
			{
				ON_CLICK_STORE_GOLD();
			}
			else
			{
				ON_CLICK_STORE_GEM();
			}
			needGobackStore = true;
			return;
		}
		// The knight is added before payment runs.
		AddKnightInKnightManager(knightID);
		PayInKnightManager(knightID);
		if (N5Data.Static.IsTypeFromKnightTable("sp", knightID) == true)
		{
			kinghtGetRecentID = knightID;
			StartCoroutine("CoroutineGetSpecialKnight", knightID);
			
			Analytics.CustomEvent("buy_special_knight", new Dictionary<string, object>{ { "knight_id", knightID } });
		}
	}
	
	/// <summary>
	/// Closes the special-get or upgrade overlay, removes its close handler, then closes and
	/// reopens the knight panel so the list is rebuilt.
	/// </summary>
	public void ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM()
	{
		rootGC.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);
		ON_CLICK_KNIGHT_CONFIRM();
		ON_CLICK_KNIGHT_MANAGE();
	}

	/// <summary>
	/// Closes the overlay, removes its close handler, resumes the background music and refreshes
	/// the upgrade dialog instead of rebuilding the list.
	/// </summary>
	public void ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM()
	{
		rootGC.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
		dialogUpgrade.RefreshUI();
	}

	/// <summary>
	/// Shows the special-knight overlay: it hides every other animation, stops the music, loads the
	/// knight's icon and fills the name, power and level-0 skill texts. It then registers
	/// ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM as the close handler and plays the success sound.
	/// </summary>
	IEnumerator CoroutineGetSpecialKnight(int knightId)
	{
		animGCStart.gameObject.SetActive(false);
		animGCEnd.gameObject.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);
		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		rootGC.SetActive(true);
		animGetSpecial.gameObject.SetActive(true);
		string iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId);
		Sprite knightSprite = Resources.Load<Sprite>(iconPath);
		imageGetSpecialKnightIcon.sprite = knightSprite;
		kinghtGetRecentID = knightId;
		N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);
		
		int stringId = N5Data.Static.GetNameFromKnightTable(knightId);
		textGetSpecialName.text = N5Data.Static.GetString(stringId);
		int knightPower = N5Data.Static.GetPowerFromKnightTable(knightId);
		textGetSpecialAttack.text = knightPower.ToString();
		// The skill text labels are optional on the prefab; each one is filled only when present,
		// using the skill values at level index 0.
		if (textGetSpecialDesc)
		{
			stringId = N5Data.Static.GetSkillDescFromKnightTable(knightId);
			textGetSpecialDesc.text = N5Data.Static.GetString(stringId, N5Data.Static.GetSkillValue1(knightId, 0), N5Data.Static.GetSkillValue2(knightId, 0));
		}
		if (textGetSpecialDesc2)
		{
			// The second description shows only for knights whose second skill type is above 0;
			// otherwise the label is disabled.
			if (N5Data.Static.GetSkillType_2(knightId) > 0)
			{
				stringId = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
				textGetSpecialDesc2.text = N5Data.Static.GetString(stringId, N5Data.Static.GetSkillValue1_2(knightId, 0), N5Data.Static.GetSkillValue2_2(knightId, 0));
				textGetSpecialDesc2.enabled = true;
			}
			else
			{
				textGetSpecialDesc2.enabled = false;
			}
		}
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
		
		yield return null;
	}
}
