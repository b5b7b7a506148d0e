/*
 * Drives the knight management panel: the timed upgrade-complete reveal, adding bought knights,
 * charging for them, selling them, the skill detail popup, and committing or discarding the panel,
 * plus the continue and restart buttons. While the panel is open, the working state is
 * listKnightHaveID, dicKnightHaveID (deployed copies), dicKnightHaveIDReserve (reserve copies),
 * the dicListItemKnight rows, and the running totals knightNumberOnManage and knightPowerOnManage.
 * RefreshKnightManagePowerSection seeds those totals from the inventory, and
 * AddKnightInKnightManager and SellInKnightManager adjust them step by step.
 * ON_CLICK_KNIGHT_CONFIRM rebuilds the inventory's deploy and reserve lists from the working
 * counts, while ON_CLICK_KNIGHT_CANCEL only tears the panel down.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Ds;

public partial class N5GameMaster : LsState<N5GameMaster.GameState> {

	#region - Public

	/// <summary>
	/// Treats the knight's stored level as the new level and level minus one as the old one. For
	/// level 3, it shows star3 after and star2 before, with the powers and skill texts for levels 2
	/// and 3. It then reveals the elements one after another in 0.25 s steps. When a star sprite is
	/// not found, its image is disabled instead of keeping an old sprite.
	/// </summary>
	private IEnumerator CoroutineUpgradeDone (int knightId) 
	{
		animGCStart.gameObject.SetActive (false);
		animGCEnd.gameObject.SetActive (false);
		animGetSpecial.gameObject.SetActive (false);

		// Switched off before the content is filled and back on after, so the activation below is
		// always an off-to-on change.
		animUpgradeDone.gameObject.SetActive (false);
		
		int currentLevel = N5Inven.Static.GetKnightLevel (knightId);
		int prevLevel = currentLevel - 1;

		LsEventListener.Broadcast ("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
		rootGC.SetActive (true);

		animUpgradeDone.gameObject.SetActive (true);

		string iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable (knightId);
		Sprite knightSprite = Resources.Load<Sprite> (iconPath);

		imageUpgradeDoneIcon.sprite = knightSprite;

		string starPath = "Sprites/star/star" + currentLevel.ToString ();
		Sprite starSprite = Resources.Load<Sprite> (starPath);

		imageStarAfter.enabled = starSprite != null;
		imageStarAfter.sprite = starSprite;

		starPath = "Sprites/star/star" + prevLevel.ToString ();
		starSprite = Resources.Load<Sprite> (starPath);

		imageStarBefore.enabled = starSprite != null;
		imageStarBefore.sprite = starSprite;

		kinghtGetRecentID = knightId;

		textUpgradeDoneAttackPrev.text = N5Data.Static.GetPowerFromKnightTable (knightId, prevLevel).ToString ();
		textUpgradeDoneAttack.text = N5Data.Static.GetPowerFromKnightTable (knightId, currentLevel).ToString ();
		
		// A skill type above zero means the knight has a first skill. Otherwise the description
		// texts keep whatever they held before and are only disabled.
		bool isValidSkill = N5Data.Static.GetSkillType (knightId) > 0;
		if (isValidSkill)
		{
			int stringId = N5Data.Static.GetSkillDescFromKnightTable (knightId);

			textUpgradeDoneDescPrev.text = N5Data.Static.GetString
			(
				stringId, 
				N5Data.Static.GetSkillValue1 (knightId, prevLevel), 
				N5Data.Static.GetSkillValue2 (knightId, prevLevel)
			);

			textUpgradeDoneDesc.text = N5Data.Static.GetString
			(
				stringId, 
				N5Data.Static.GetSkillValue1 (knightId, currentLevel), 
				N5Data.Static.GetSkillValue2 (knightId, currentLevel)
			);
		}

		// These enabled flags also decide, further down, whether the reveal steps for the
		// descriptions run at all.
		textUpgradeDoneDescPrev.enabled = isValidSkill;
		textUpgradeDoneDesc.enabled = isValidSkill;

		// isValidSkill is reused for the second skill, and the arrow image follows only the second
		// skill.
		isValidSkill = N5Data.Static.GetSkillType_2 (knightId) > 0;
		if (isValidSkill)
		{
			int stringId = N5Data.Static.GetSkillDescFromKnightTable2 (knightId);

			textUpgradeDoneDesc2Prev.text = N5Data.Static.GetString
			(
				stringId, 
				N5Data.Static.GetSkillValue1_2 (knightId, prevLevel), 
				N5Data.Static.GetSkillValue2_2 (knightId, prevLevel)
			);

			textUpgradeDoneDesc2.text = N5Data.Static.GetString
			(
				stringId, 
				N5Data.Static.GetSkillValue1_2 (knightId, currentLevel), 
				N5Data.Static.GetSkillValue2_2 (knightId, currentLevel)
			);
		}

		imageSecondArrow.enabled = isValidSkill;
		textUpgradeDoneDesc2Prev.enabled = isValidSkill;
		textUpgradeDoneDesc2.enabled = isValidSkill;

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
		// Stays disabled until the final step, so the result cannot be closed halfway through the
		// reveal.
		buttonCloseUpgradeDone.interactable = false;

		// The trailing comments give elapsed time: 1 + 0.25 = 1.25 s before the title pops in.
		yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (1f));
		yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 1.25f

		// The title bounces from double size down to its normal scale over 0.25 s. The later rows
		// start from only 1.15 times their size.
		var tween = TweenScale.Begin(textUpgradeDoneTitle.gameObject,0.25f,Vector3.one);
		tween.from = Vector3.one * 2f;
		tween.method = UITweener.Method.BounceIn;

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
		textUpgradeDoneTitle.enabled = true;

		yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 1.5f 

		tween = TweenScale.Begin(textUpgradeDoneAttackPrev.gameObject,0.25f,Vector3.one);
		tween.from = Vector3.one * 1.15f;
		tween.method = UITweener.Method.BounceIn;

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

		yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 1.75

		tween = TweenScale.Begin(textUpgradeDoneAttack.gameObject,0.25f,Vector3.one);
		tween.from = Vector3.one * 1.15f;
		tween.method = UITweener.Method.BounceIn;

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

		// Timing depends on which skills exist. With no skill the close button appears at 2.0 s,
		// and with both skills at 3.0 s. If only the second skill exists, its steps start at 2.0
		// s, not the 2.5 s noted below.
		if (textUpgradeDoneDescPrev.enabled)
		{
			yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 2f

			tween = TweenScale.Begin(textUpgradeDoneDescPrev.gameObject,0.25f,Vector3.one);
			tween.from = Vector3.one * 1.15f;
			tween.method = UITweener.Method.BounceIn;

			LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 2.25f

			tween = TweenScale.Begin(textUpgradeDoneDesc.gameObject,0.25f,Vector3.one);
			tween.from = Vector3.one * 1.15f;
			tween.method = UITweener.Method.BounceIn;

			LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
		}

		if (textUpgradeDoneDesc2Prev.enabled)
		{
			yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 2.5f

			tween = TweenScale.Begin(textUpgradeDoneDesc2Prev.gameObject,0.25f,Vector3.one);
			tween.from = Vector3.one * 1.15f;
			tween.method = UITweener.Method.BounceIn;

			LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f)); // 2.75f

			tween = TweenScale.Begin(textUpgradeDoneDesc2.gameObject,0.25f,Vector3.one);
			tween.from = Vector3.one * 1.15f;
			tween.method = UITweener.Method.BounceIn;

			LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
		}

		yield return StartCoroutine (N5Application.Static.WaitforSecondUnscaled (0.25f));

		// The confirm handler is registered with the scene manager only now, together with
		// enabling the button, so neither route can close the panel early.
		N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);

		tween = TweenScale.Begin(buttonCloseUpgradeDone.gameObject,0.25f,Vector3.one);
		tween.from = Vector3.one * 1.15f;
		tween.method = UITweener.Method.BounceIn;

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
		buttonCloseUpgradeDone.interactable = true;
	}

	/// <summary>
	/// Type "sp" knights go straight into the deployed count and the inventory's deploy list and
	/// are saved, with no cap check or UI update. Any other knight is handled only if it has a row
	/// in dicListItemKnight. Whichever branch runs, type "sp" or a knight with a row, the ID is
	/// left in listKnightHaveID.
	/// </summary>
	private void AddKnightInKnightManager (int knightID)
	{
		bool isBonus = N5Data.Static.IsTypeFromKnightTable ("sp", knightID);
		int maxKnightCount = N5Data.Static.GetMaxKnightLevelTable (N5Inven.Static.princessLevel);
		
		if(isBonus) {
			if(!listKnightHaveID.Contains(knightID))  {
				listKnightHaveID.Add (knightID);
			}

			if(!dicKnightHaveID.ContainsKey (knightID)) {
				dicKnightHaveID.Add (knightID, 0);
				dicKnightHaveIDReserve.Add (knightID, 0);
			}

			dicKnightHaveID[knightID]++;

			N5Inven.Static.AddUnitDirect (knightID);

			N5Application.Static.SaveGameRecent ();
			N5Application.Static.Save ();
		} else {
			// A knight not yet tracked gets zeroed entries in both dictionaries and is added
			// through AddUnitReserveDirect. A known knight is added through AddUnitDirect. In both
			// cases the working deployed count then rises by one.
			if(dicListItemKnight.ContainsKey (knightID)) {
				int count = 0;
				if(dicKnightHaveID.ContainsKey (knightID)) {
					count = dicKnightHaveID [knightID];
					N5Inven.Static.AddUnitDirect (knightID);
				} else {
					dicKnightHaveID.Add (knightID, 0);
					dicKnightHaveIDReserve.Add (knightID, 0);
					
					N5Inven.Static.AddUnitReserveDirect (knightID);
				}

				N5Application.Static.SaveGameRecent ();
				N5Application.Static.Save ();
        
				count++;
				dicKnightHaveID [knightID] = count;

				// Once GetTotalInKnightManager exceeds the princess-level cap, one deployed copy
				// is moved to reserve so the deployed side is trimmed. The sort puts the strongest
				// first, so the strongest knight with a deployed copy is the one moved. This can
				// be the knight just added.
				if(GetTotalInKnightManager () > maxKnightCount) {
					// Orders by power, highest first, and breaks ties by the larger ID. For two
					// knights of power 50 with IDs 3 and 7, ID 7 comes first.
					listKnightHaveID.Sort(delegate(int a, int b) {
						int attackPowerA = N5Data.Static.GetPowerFromKnightTable (a);
						int attackPowerB = N5Data.Static.GetPowerFromKnightTable (b);
						
						if(attackPowerA < attackPowerB) {
							return 1;
						} else if(attackPowerA > attackPowerB) {
							return -1;
						} else {
							if(a < b) {
								return 1;
							} else if(a > b) {
								return -1;
							} else {
								return 0;
							}
						}
					});
					
					// IDs with no deployed copy are skipped, and the break stops after a single
					// copy has moved.
					foreach(int keyID in listKnightHaveID) {
						if(dicKnightHaveID.ContainsKey (keyID) == false || dicKnightHaveID[keyID] <= 0) {
							continue;
						}
						
						// The moved copy's power is taken out of the running total, because only
						// deployed copies count toward it.
						knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable (keyID);
						
						dicKnightHaveIDReserve[keyID]++;
						dicKnightHaveID[keyID]--;
						break;
					}
				}


				if (!listKnightHaveID.Contains(knightID))
				{
					listKnightHaveID.Add (knightID);
				}

				// Every row is refreshed, not just this knight's, because the trim above may have
				// changed another knight's counts.
				dicListItemKnight[knightID].SetHave (dicKnightHaveID[knightID], dicKnightHaveIDReserve[knightID]);
				dicListItemKnight[knightID].EffectKnightIconScale ();

				foreach(int keyID in dicListItemKnight.Keys) {
					if(dicKnightHaveID.ContainsKey (keyID) || dicKnightHaveIDReserve.ContainsKey (keyID)) {
						dicListItemKnight[keyID].SetHave (dicKnightHaveID[keyID], dicKnightHaveIDReserve[keyID]);
					}
				}


				// The new knight's power is always added here, even when a copy was just benched.
				// The benched copy already subtracted its own power above.
				knightNumberOnManage++;
				knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable (knightID);

				textKnightPower.text = knightPowerOnManage.ToString ();
				textKnightNumber.text = knightNumberOnManage.ToString ();

				PlayEffectTextScaleByNGUITween (Vector3.one, textKnightPower, 1.35f);
				PlayEffectTextScaleByNGUITween (Vector3.one, textKnightNumber, 1.35f);
				if(dicListItemKnight[knightID].textHave) {
					PlayEffectTextScaleByNGUITween (Vector3.one, dicListItemKnight[knightID].textHave, 1.35f);
				}
			}

			// Runs even when the knight had no row. The totals turn red above the cap, and the
			// delete button works only above the cap while the display is NORMAL.
			int knightTotal = GetTotalInKnightManager ();
			// The default text color is RGB 255, 248, 210 scaled into the 0 to 1 range.
			Color defaultColor = new Color(255.0f / 255.0f, 248.0f / 255.0f, 210.0f / 255.0f);

			textKnightNumberTotal.color = (knightTotal > maxKnightCount) ? Color.red : defaultColor;
			textKnightNumber.color = (knightTotal > maxKnightCount) ? Color.red : defaultColor;
			buttonKnightManageDelete.interactable = (knightTotal > maxKnightCount && knightDisplay == KnightDisplay.NORMAL);
		}

	}

	/// <summary>
	/// Only knights with a row are charged. If the princess level reaches the knight's required
	/// level, the gold price is deducted; otherwise the gem price is deducted. Both on-screen
	/// counters are updated, and a floating "-price" number is shown.
	/// </summary>
	private void PayInKnightManager (int knightID) {
		if (dicListItemKnight.ContainsKey (knightID) == false)
		{
			return;
		}

		if (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2 (knightID))
		{
			N5Inven.Static.haveGold -= N5Data.Static.GetPriceGoldFromKnightTable (knightID);

			SetDigitWithScaling (N5Inven.Static.haveGold, textHaveGoldInGame);
			PlayEffectTextScaleByNGUITween (originalLocalScaleGold, textHaveGoldInGame, 1.25f);

			SetDigitWithScaling (N5Inven.Static.haveGold, textKnightManageGoldHave);
			PlayEffectTextScaleByNGUITween (originalLocalScaleGold, textKnightManageGoldHave, 1.25f);

			AddDigitEffectNormal (textKnightManageGoldHave.transform, N5Data.Static.GetPriceGoldFromKnightTable (knightID), "-");
		}
		else
		{
			N5Inven.Static.haveGem -= N5Data.Static.GetPriceGemFromKnightTable (knightID);

			SetDigitWithScaling (N5Inven.Static.haveGem, textHaveGemInGame);
			PlayEffectTextScaleByNGUITween (originalLocalScaleGold, textHaveGemInGame, 1.25f);

			SetDigitWithScaling (N5Inven.Static.haveGem, textKnightManageGemHave);
			PlayEffectTextScaleByNGUITween (originalLocalScaleGold, textKnightManageGemHave, 1.25f);

			AddDigitEffectNormal (textKnightManageGemHave.transform, N5Data.Static.GetPriceGemFromKnightTable (knightID), "-");
		}

	}

	/// <summary>
	/// The dialog is activated before Initialize, so it sets up an object that is already active.
	/// </summary>
	public void ON_CLICK_KNIGHT_UPGRADE (int knightID) {
		dialogUpgrade.gameObject.SetActive (true);
		dialogUpgrade.Initialize (knightID);
	}
	#endregion

	#region - Private

	// Delete the knight
	public void ON_CLICK_KNIGHT_DELETE (int knightID) {
		// Sell a knight
		SellInKnightManager(knightID);
	}

	/// <summary>
	/// Each press hides the removal tip and bumps its display counter in the save data. With an
	/// empty knight list nothing is sold. Otherwise the knight chosen by GetKnightIdForSell is
	/// sold, and SellInKnightManager rejects a negative ID.
	/// </summary>
	public void ON_CLICK_KNIGHT_DELETE () {
		tipKnightManageRemove.SetActive (false);
		N5Application.Static.saveData.tipKnightManageDisplay++;

		int maxKnightCount = N5Data.Static.GetMaxKnightLevelTable (N5Inven.Static.princessLevel);

		if(listKnightHaveID.Count < 1) {
			return;
		}


		SellInKnightManager(GetKnightIdForSell());
	}

	/// <summary>
	/// Fills the popup for the knight's current level. The power text is the level-0 base power,
	/// and the "+delta" badge shows the gain for the current level. The badge is hidden when that
	/// gain is zero or less.
	/// </summary>
	public void ON_CLICK_KNIGHT_SPECIAL_DETAIL (int knightId) {
		knightSpecialDetail.SetActive (true);

		int knightLevel = N5Inven.Static.GetKnightLevel (knightId);
		string strValue1 = N5Data.Static.GetStringWithSkillValue1 (knightId, knightLevel);
		string strValue2 = N5Data.Static.GetStringWithSkillValue2 (knightId, knightLevel);

		textKnightSpecialDetail.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable (knightId), strValue1, strValue2);

		// With a second skill the block sits at y = 0. With only one skill it drops to y = -75.
		textKnightSpecialDetail2.enabled = N5Data.Static.GetSkillType_2 (knightId) > 0;

		if (textKnightSpecialDetail2.enabled)
		{
			strValue1 = N5Data.Static.GetStringWithSkillValue1_2 (knightId, knightLevel);
			strValue2 = N5Data.Static.GetStringWithSkillValue2_2 (knightId, knightLevel);

			textKnightSpecialDetail2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2 (knightId), strValue1, strValue2);

			Vector2 position = transformKnightSpecialDetail.anchoredPosition;

			position.y = 0f;

			transformKnightSpecialDetail.anchoredPosition = position;
		}
		else
		{
			Vector2 position = transformKnightSpecialDetail.anchoredPosition;

			position.y = -75f;

			transformKnightSpecialDetail.anchoredPosition = position;
		}

		textKnightSpecialDetailName.text = N5Data.Static.GetString(N5Data.Static.GetNameFromKnightTable (knightId));

		string iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable (knightId);
		Sprite knightSprite = Resources.Load<Sprite> (iconPath);

		imageKnightSpecialDetail.sprite = knightSprite;

		knightLevel = N5Inven.Static.GetKnightLevel (knightId);
		string starPath = "Sprites/star/star" + knightLevel.ToString ();
		Sprite starSprite = Resources.Load<Sprite> (starPath);

		imageKnightSpecialDetailLevel.enabled = starSprite != null;
		imageKnightSpecialDetailLevel.sprite = starSprite;

		int powerUp = N5Data.Static.GetDeltaPowerFromKnightTable (knightId, knightLevel);

		textKnightSpecialDetailPower.text = N5Data.Static.GetPowerFromKnightTable (knightId, 0).ToString ();
		textKnightSpecialDetailPowerUp.text = "+" + powerUp.ToString ();

		imageKnightSpecialDetailPowerup.enabled = powerUp > 0;
		textKnightSpecialDetailPowerUp.enabled = powerUp > 0;

		N5SceneManager.Static.RegisterClose (ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);

		// The toggle edits the list returned by GetUnitIdListExclude. The lambda captures both
		// that list and knightId, so every later toggle change acts on this knight.
		List<int> listExclude = N5Inven.Static.GetUnitIdListExclude ();

		// Old listeners are removed first, so reopening the popup for another knight does not
		// stack handlers that edit the wrong entries.
		toggleJoinWar.onValueChanged.RemoveAllListeners ();
		// On means the knight joins the war, so it is taken out of the exclusion list; off puts it
		// back in. Either way, the attack power is recomputed from the inventory.
		toggleJoinWar.onValueChanged.AddListener ((value) => {
			if (value == true)
			{
				if (listExclude.Contains (knightId))
				{
					listExclude.Remove (knightId);
				}
			}
			else
			{
				if (listExclude.Contains (knightId) == false)
				{
					listExclude.Add (knightId);
				}
			}

			knightPowerOnManage = N5Inven.Static.GetAttackPower ();

			textKnightPower.text = knightPowerOnManage.ToString ();
		});

		// Set after the listener is attached, so if the value changes, the listener fires once and
		// refreshes the power text.
		toggleJoinWar.isOn = listExclude.Contains (knightId) == false;
		// The toggle shows only for knights that are in the managed list.
		toggleJoinWar.gameObject.SetActive (listKnightHaveID.Contains (knightId));
	}

	public void ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE () {
		knightSpecialDetail.SetActive (false);
		N5SceneManager.Static.UnregisterClose (ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);
	}

	/// <summary>
	/// Sells one copy, taking a deployed copy if there is one and a reserve copy otherwise. It
	/// returns the sell price in gold and updates the counts, rows and colors. Invalid IDs are
	/// logged and skipped, and unknown IDs skip straight to the guide and color updates.
	/// </summary>
	private void SellInKnightManager (int inId) {
		int maxKnightCount = N5Data.Static.GetMaxKnightLevelTable (N5Inven.Static.princessLevel);

		if (inId < 0)
		{
			Debug.LogError ("ON_CLICK_KNIGHT_DELETE - Cannot Sell...");
			return;
		}
		
		if(dicKnightHaveID.ContainsKey (inId)) {
			Dictionary<int, int> dicSell = dicKnightHaveID[inId] > 0 ? dicKnightHaveID : dicKnightHaveIDReserve;
			int count = dicSell[inId];

			if (count > 0)
			{
				dicSell[inId] -= 1;
        
				bool hasNotKnight = true;
				// Taken after the decrement, so hasNotKnight is true when at most one knight
				// remains.
				int totalInKnightManager = GetTotalInKnightManager ();

				// Selling a deployed copy frees a slot. The list is sorted strongest first and
				// scanned from the end, so the weakest knight with a reserve copy is promoted and
				// its power added.
				if (dicSell == dicKnightHaveID)
				{
					listKnightHaveID.Sort (delegate(int a, int b) {
						int attackPowerA = N5Data.Static.GetPowerFromKnightTable (a);
						int attackPowerB = N5Data.Static.GetPowerFromKnightTable (b);
						
						if(attackPowerA < attackPowerB) {
							return 1;
						} else if(attackPowerA > attackPowerB) {
							return -1;
						} else {
							if(a < b) {
								return 1;
							} else if(a > b) {
								return -1;
							} else {
								return 0;
							}
						}
					});
					
					for(int i = listKnightHaveID.Count - 1; i >= 0; i--) {
						int key = listKnightHaveID[i];
						if(dicKnightHaveIDReserve[key] > 0) {
							dicKnightHaveIDReserve[key] -= 1;
							dicKnightHaveID[key] += 1;
							knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable (key);
							break;
						}
					}

					// Removes the first inventory unit with this table ID and saves. The break
					// right after Remove matters, because carrying on the foreach after changing
					// the list would throw.
					List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();
					foreach(N5Inven.Unit unit in listUnit) {
						if(unit.tableID == inId) {
							listUnit.Remove (unit);

							N5Application.Static.Save();
							N5Application.Static.SaveGameRecent();

							break;
						}
					}
				} else {
					List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitListReserve();
					foreach(N5Inven.Unit unit in listUnit) {
						if(unit.tableID == inId) {
							listUnit.Remove (unit);

							N5Application.Static.Save();
							N5Application.Static.SaveGameRecent();
							
							break;
						}
					}
				}

				// Reserve와 Deplot 모두 유닛이 하나도 없으면 리스트에서 삭제
				if(dicKnightHaveIDReserve[inId] < 1 && dicKnightHaveID[inId]  < 1) {
					listKnightHaveID.Remove (inId);
				}

				hasNotKnight = (totalInKnightManager <= 1);

				dicListItemKnight[inId].SetHave (dicKnightHaveID[inId], dicKnightHaveIDReserve[inId]);

				foreach(int key in dicListItemKnight.Keys) {
					if(dicKnightHaveID.ContainsKey (key) || dicKnightHaveIDReserve.ContainsKey (key)) {
						dicListItemKnight[key].SetHave (dicKnightHaveID[key], dicKnightHaveIDReserve[key]);
					}
				}


        
				// The count always drops. The power drops only for a deployed sale, since reserve
				// copies were never part of the power total.
				knightNumberOnManage--;
				if (dicSell == dicKnightHaveID)
				{
					knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable (inId);
				}
				
				textKnightPower.text = knightPowerOnManage.ToString ();
				textKnightNumber.text = knightNumberOnManage.ToString ();
				
				PlayEffectTextScaleByNGUITween (Vector3.one, textKnightPower, 1.35f);
				PlayEffectTextScaleByNGUITween (Vector3.one, textKnightNumber, 1.35f);
				if(dicListItemKnight[inId].textHave) {
					PlayEffectTextScaleByNGUITween (Vector3.one, dicListItemKnight[inId].textHave, 1.35f);
				}

				int returnKnightPrice = N5Data.Static.GetSellPriceGoldFromKnightTable (inId);
				N5Inven.Static.haveGold += returnKnightPrice;
				
				SetDigitWithScaling (N5Inven.Static.haveGold, textHaveGoldInGame);
				PlayEffectTextScaleByNGUITween (originalLocalScaleGold, textHaveGoldInGame, 1.25f);

				SetDigitWithScaling (N5Inven.Static.haveGold, textKnightManageGoldHave);
				PlayEffectTextScaleByNGUITween (originalLocalScaleGold, textKnightManageGoldHave, 1.25f);

				AddDigitEffectNormal (textKnightManageGoldHave.transform, returnKnightPrice, "+");
        
				if(hasNotKnight) {
					foreach(int key in dicListItemKnight.Keys) {
						if(dicKnightHaveID.ContainsKey (key)) {
							dicListItemKnight[key].SetHave (dicKnightHaveID[key], dicKnightHaveIDReserve[key], true);
						}
					}
				}
			}
		}
		
        // The guide is hidden after any sell attempt, whether or not a sale happened.
        if (rootGuideKnightManage.activeSelf)
        {
            rootGuideKnightManage.SetActive(false);
        }

		int knightTotal = GetTotalInKnightManager ();
		Color defaultColor = new Color(255.0f / 255.0f, 248.0f / 255.0f, 210.0f / 255.0f);

		textKnightNumberTotal.color = (knightTotal > maxKnightCount) ? Color.red : defaultColor;
		textKnightNumber.color = (knightTotal > maxKnightCount) ? Color.red : defaultColor;
		buttonKnightManageDelete.interactable = (knightTotal > maxKnightCount && knightDisplay == KnightDisplay.NORMAL);
	}

	/// <summary>
	/// Confirms the panel first, so pending knight edits are committed before the gold store opens.
	/// </summary>
	public void ON_CLICK_KNIGHT_MANAGE_GOLD () {
		ON_CLICK_KNIGHT_CONFIRM ();

		ON_CLICK_STORE_GOLD ();
	}

	public void ON_CLICK_KNIGHT_MANAGE_GEM () {
		ON_CLICK_KNIGHT_CONFIRM ();
		
		ON_CLICK_STORE_GEM ();
	}
	
	/// <summary>
	/// Clears the lists returned by GetUnitList and GetUnitListReserve, then refills them from the
	/// working counts in listKnightHaveID order. For ID 5 with 2 deployed and 1 reserve, this makes
	/// two AddUnitDirect(5) calls and one AddUnitReserveDirect(5). IDs not in listKnightHaveID are
	/// dropped, whatever the dictionaries hold.
	/// </summary>
	private void ApplyKnightManageOperation () {
		// Build Knight Deploy
		List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList ();
		listUnit.Clear ();
		foreach(int key in listKnightHaveID) {
			if(dicKnightHaveID.ContainsKey (key)) {
				for(int j = 0; j < dicKnightHaveID[key]; j++) {
					N5Inven.Static.AddUnitDirect (key);
				}
			}
		}

		// Build Knight Reserve
		listUnit = N5Inven.Static.GetUnitListReserve ();
		listUnit.Clear ();
		foreach(int key in listKnightHaveID) {
			if(dicKnightHaveIDReserve.ContainsKey (key)) {
				for(int j = 0; j < dicKnightHaveIDReserve[key]; j++) {
					N5Inven.Static.AddUnitReserveDirect (key);
				}
			}
		}
	}

	/// <summary>
	/// The cannon view reuses the knight texts. Power becomes the summed cannonball damage, looked
	/// up by ball level in the config array. Number becomes the ball count, and the total is
	/// cannons times the per-cannon maximum, so 2 cannons with a maximum of 5 give 10.
	/// </summary>
	private void RefreshKnightManagePowerSection () {
		imageKnightManageHeroIcon.gameObject.SetActive (knightDisplay != KnightDisplay.CANNON);
		imageKnightManageCannonIcon.gameObject.SetActive (knightDisplay == KnightDisplay.CANNON);

		if (knightDisplay == KnightDisplay.CANNON)
		{
			int cntReserveCannon = 0;
			int cntMaxCannon = 0;
			int cntReserveCannonball = 0;
			int cntCannon = 0;

			List<N5Inven.Cannon> listCannon = N5Inven.Static.GetCannonList ();
			foreach(N5Inven.Cannon cannon in listCannon) {
				List<N5Inven.CannonBall> listCannonball = cannon.GetBallList();
				foreach(N5Inven.CannonBall ball in listCannonball) {
					int deltaPower = N5Config.Static.arrayCannonBallDamageFromLevel [ball.level];
					cntReserveCannon += deltaPower;
				}

				cntReserveCannonball += listCannonball.Count;
			}

			cntMaxCannon = listCannon.Count * N5Config.Static.cannonCannonballHaveMax;

			textKnightPower.text = cntReserveCannon.ToString ();
			textKnightNumberTotal.text = cntMaxCannon.ToString ();
			textKnightNumber.text = cntReserveCannonball.ToString ();

			Color defaultColor = new Color(255.0f / 255.0f, 248.0f / 255.0f, 210.0f / 255.0f);

			textKnightNumberTotal.color = defaultColor;
			textKnightNumber.color = defaultColor;
		}
		else
		{
			List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList ();
			int cntReserve = N5Inven.Static.GetHaveKnight ();
			int cntMax = N5Data.Static.GetMaxKnightLevelTable (N5Inven.Static.princessLevel);

			// Reseeds the running totals from the inventory. AddKnightInKnightManager and
			// SellInKnightManager then adjust them step by step.
			knightNumberOnManage = cntReserve;
			knightPowerOnManage = N5Inven.Static.GetAttackPower ();
			textKnightPower.text = knightPowerOnManage.ToString ();
			textKnightNumberTotal.text = cntMax.ToString ();
			textKnightNumber.text = cntReserve.ToString ();

			Color defaultColor = new Color(255.0f / 255.0f, 248.0f / 255.0f, 210.0f / 255.0f);

			// Only the knight view turns red when the count is over the cap.
			textKnightNumberTotal.color = (cntReserve > cntMax) ? Color.red : defaultColor;
			textKnightNumber.color = (cntReserve > cntMax) ? Color.red : defaultColor;
		}
	}
	
	/// <summary>
	/// Commits the panel. It closes the panel, rebuilds the inventory lists from the working
	/// counts, destroys all row objects, refreshes the UI, restores the time scale, saves, and
	/// places the cannons.
	/// </summary>
	public void ON_CLICK_KNIGHT_CONFIRM () {
		knightObject.SetActive (false);
		N5SceneManager.Static.UnregisterClose (ON_CLICK_KNIGHT_CONFIRM);

		ApplyKnightManageOperation ();

		// Stopping by string name only affects coroutines that were started with that same name.
		StopCoroutine ("CoroutineDelayKnightsPanel");
		StopCoroutine ("CoroutineSetRecentGCKnightSlot");

		foreach(N5UIListItemKnight item in dicListItemKnight.Values) {
			Destroy (item.gameObject);
        }

        foreach (N5UIListItemCannonball itemCannonball in listListItemCannonball)
        {
            Destroy(itemCannonball.gameObject);
        }

		EVENT_REFRESH_UI ();

		// A saved time scale below 1 comes back as 1, so a panel opened while paused (scale 0)
		// resumes at normal speed.
		Time.timeScale = (timeScaleOldKnightManage < 1f) ? 1f : timeScaleOldKnightManage;

		N5Application.Static.Save ();
		N5Application.Static.SaveGameRecent ();

		int knightActiveCount = N5Inven.Static.GetHaveKnightActive ();
		int knightMaxCount = N5Data.Static.GetMaxKnightLevelTable (N5Inven.Static.princessLevel);

		// The knight tip is hidden only once the active knight count fits within the
		// princess-level cap.
		if(knightActiveCount <= knightMaxCount) {
			if (tipKnightManage.activeSelf)
			{
				tipKnightManage.SetActive (false);
			}
		}

        if (rootGuideKnightManage.activeSelf)
        {
            rootGuideKnightManage.SetActive(false);
        }

		playerScript.PlaceCannon ();		

		// Frees the sprites loaded for the destroyed rows and forces a garbage collection.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}

	/// <summary>
	/// Tears the panel down without ApplyKnightManageOperation or a save. Inventory changes already
	/// made and saved by AddKnightInKnightManager or SellInKnightManager stay in place. The confirm
	/// handler is unregistered because it is the one the panel registered.
	/// </summary>
	public void ON_CLICK_KNIGHT_CANCEL () {
		StopCoroutine ("CoroutineDelayKnightsPanel");
		StopCoroutine ("CoroutineSetRecentGCKnightSlot");

		knightObject.SetActive (false);
		N5SceneManager.Static.UnregisterClose (ON_CLICK_KNIGHT_CONFIRM);
		
		foreach(N5UIListItemCannonball itemCannonball in listListItemCannonball) {
			Destroy (itemCannonball.gameObject);
		}
		
		foreach(N5UIListItemKnight item in dicListItemKnight.Values) {
			Destroy (item.gameObject);
		}

		Time.timeScale = (timeScaleOldKnightManage < 1f) ? 1f : timeScaleOldKnightManage;

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}
	public void ON_CLICK_KNIGHT_PERMISSION_CLOSE () {
		knightSharePermission.SetActive (false);
		N5SceneManager.Static.UnregisterClose (ON_CLICK_KNIGHT_PERMISSION_CLOSE);
	}

	/// <summary>
	/// Starts from the configured wave if it is above 1, otherwise from the most recent wave. A
	/// bonus wave is skipped by one, so recent wave 12 being a bonus starts at 13, and only a
	/// single skip is made.
	/// </summary>
	public void ON_CLICK_CONTINUE () {
		N5SceneManager.Static.isRestart = false;
		N5SceneManager.Static.startWave = (N5Config.Static.startWave > 1) ? N5Config.Static.startWave : N5Inven.Static.waveRecent;
		
		N5CSVParserStage.Wave_Type waveType = N5Data.Static.GetWaveType(N5SceneManager.Static.startWave);
		if (waveType == N5CSVParserStage.Wave_Type.BONUS)
		{
			N5SceneManager.Static.startWave++;	
		}
		
		LsEventListener.Broadcast ("EVENT_START_GAME");
	}

	public void ON_CLICK_RESTART () {
		canvasRestart.SetActive (true);
		N5SceneManager.Static.RegisterClose (ON_CLICK_RESTART_CANCEL);
	}

	/// <summary>
	/// Unlike continue, this always uses the configured start wave, even when it is 1.
	/// </summary>
	public void ON_CLICK_RESTART_OK () {
		N5SceneManager.Static.isRestart = true;
		N5SceneManager.Static.startWave = N5Config.Static.startWave;
		LsEventListener.Broadcast ("EVENT_START_GAME");
		canvasRestart.SetActive (false);
		N5SceneManager.Static.UnregisterClose (ON_CLICK_RESTART_CANCEL);
	}

	public void ON_CLICK_RESTART_CANCEL () {
		canvasRestart.SetActive (false);
		N5SceneManager.Static.UnregisterClose (ON_CLICK_RESTART_CANCEL);
	}

	#endregion
}
