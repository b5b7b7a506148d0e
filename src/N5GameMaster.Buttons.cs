/*
 * Handles the play scene's button presses and the coroutines behind them, as one part of
 * N5GameMaster. Clicks start play, pause, open settings, switch language, spend gems on spells and
 * show leaderboards. Ads also start from clicks, and their callbacks carry on only when the ad
 * completed. On Android, sharing works through Java intents: the screenshot path waits for the
 * storage permission flags, captures the screen to a PNG at the end of a frame, and then opens a
 * chooser. CoroutineCheckSkillButton and CoroutineKnaightManageButton poll game state and update
 * buttons, tweens, tips and guides, while gem and save state live in the N5Inven and N5Application
 * singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using UnityEngine.SocialPlatforms;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
	public void ON_CLICK_START()
	{
		// Creates a new play canvas from the prefab on every call and only hides the start root,
		// so the canvas is never reused.
		Instantiate(prefabCanvasPlay);
		startRoot.SetActive(false);
	}

	public void ON_CLICK_EXIT()
	{
		pauseRoot.SetActive(false);
    // The pause panel is hidden before the ad plays. The return to the start screen happens only
    // in the callback and only when the ad completed; otherwise nothing else changes.
    LsAdHelper.Static.PlayAdsAdMob(CallbackAdsFinishedGameOver);
	}

	private IEnumerator CoroutineAdsFinished()
	{
		// The one-frame wait moves the reset out of the ad callback into the next frame, so the
		// idle broadcast and panel switches run from the coroutine scheduler.
		yield return null;
		LsEventListener.Broadcast("EVENT_GOTO_IDLE");
		resultRoot.SetActive(false);
		objectSmokeRoot.SetActive(false);
		startRoot.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
	}

	public void CallbackAdsFinishedGameOver(bool isComplete)
	{
		if (isComplete)
		{
			StartCoroutine("CoroutineAdsFinished");
		}
	}

	public void ON_CLICK_LEADERBOARD()
	{
		// When not logged in, this starts Signin instead. The leaderboard UI is not shown during
		// this click even if sign-in succeeds; the player must tap again.
		if (LsGPGS.Static.isLogined) Social.ShowLeaderboardUI();
		else	StartCoroutine(Signin());
	}

	public void ON_CLICK_ACHIEVEMENT()
	{
		if (LsGPGS.Static.isLogined) Social.ShowAchievementsUI();
		else StartCoroutine(Signin());
	}

	public void ON_CLICK_SHARE()
	{
		// Stopping by name before starting means repeated taps restart the share flow instead of
		// running two copies. StopCoroutine(string) only finds coroutines started by the same
		// string, so both calls must keep the string form.
		StopCoroutine("CoroutineShareScreenShot");
		StartCoroutine("CoroutineShareScreenShot");
	}

	private IEnumerator CoroutineCapture(string savePath)
	{
		// ReadPixels must read a fully rendered frame, so the capture waits for the end of the
		// frame before copying the whole screen.
		yield return new WaitForEndOfFrame();
		Texture2D captureTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
		captureTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
		captureTexture.Apply();
		byte[] bytes = captureTexture.EncodeToPNG();
		// A Texture2D is not freed by garbage collection, so it is destroyed once its PNG bytes
		// exist. The file is written afterwards from the byte array.
		Destroy(captureTexture);
		System.IO.File.WriteAllBytes(savePath, bytes);
	}

	private IEnumerator CoroutineShareScreenShot()
	{
		string renteriaFaceboolURL = "https://www.facebook.com/ExampleStudioPage";
		string publicImagePath = string.Empty;

		// Both flags are cleared before the check so an earlier result is not reused. The loop
		// below waits until permissionGranted is true and quits as soon as permissionDenied is
		// true; if neither is ever set, it waits indefinitely.
		permissionGranted = false;
		permissionDenied = false;
		CheckStoragePermission();

		while (!permissionGranted)
		{
			if (permissionDenied) yield break;
			yield return null;
		}

		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		// The using blocks dispose the Java references once the external storage path has been
		// read as a string.
		using (AndroidJavaClass environment = new AndroidJavaClass("android.os.Environment")) {
			using (AndroidJavaObject exDir = environment.CallStatic<AndroidJavaObject> ("getExternalStorageDirectory")) {
				publicImagePath = exDir.Call<string> ("toString");
			}
		}

		// A path shorter than five characters ends the share before any capture or intent.
		if (publicImagePath.Length < 5) yield break;

		string gameTitle = N5Data.Static.GetString(10060);
		string imagePath = System.IO.Path.Combine(publicImagePath, "share_image.png");

		yield return null;
		// Yielding on the nested coroutine waits until the PNG has been written, so the file check
		// below sees the finished file.
		yield return StartCoroutine("CoroutineCapture", imagePath);
		yield return null;

		AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");

		// The Java setters return the intent itself, which is why each is called with an
		// AndroidJavaObject return type.
		intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject> ("setType", "image/*");

		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), string.Empty);
		intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), renteriaFaceboolURL);

		AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
		AndroidJavaObject fileObject = new AndroidJavaObject ("java.io.File", imagePath);
		AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject> ("fromFile", fileObject);
		// The image stream is attached only when the file exists, so a failed capture still opens
		// the chooser with just the text.
		bool fileExist = fileObject.Call<bool>("exists");
		Debug.Log("File exist : " + fileExist);

		if (fileExist)
		{
			intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_STREAM"), uriObject);
		}

		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		// createChooser is a static Java method, called here through the intent object; the
		// resulting chooser is started from Unity's current activity.
		AndroidJavaObject chooser = intentObject.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Game");
		currentActivity.Call ("startActivity", chooser);

		yield return null;
	}

	public void ON_CLICK_SETTING()
	{
		// Each toggle pair is set to opposite values so exactly one of the pair shows the current
		// state of music, effects and shadow quality.
		canvasSetting.SetActive(true);

    bool bgm = N5SoundManager.Static.IsEnableMusic();
    toggleBGM_On.isOn = bgm;
    toggleBGM_Off.isOn = !bgm;

    bool fxSound = N5SoundManager.Static.IsEnableEffect();
    toggleFxSound_On.isOn = fxSound;
    toggleFxSound_Off.isOn = !fxSound;

    bool rtQuality = N5LightControl.Static.IsEnableRTShadow();
    toggleQuality_High.isOn = rtQuality;
    toggleQuality_Low.isOn = !rtQuality;

    buttonLogout.interactable = LsGPGS.Static.isLogined;

    // Dropdown indices map Korean 0 through Indonesian 10, and any other language shows English at
    // index 1. ON_CLICK_SETTING_LANGUAGE reads the same order, so both lists must change together.
    if (N5Data.Static.languageSelected == SystemLanguage.Korean) dropDownLanguage.value = 0;
    else if (N5Data.Static.languageSelected == SystemLanguage.English) dropDownLanguage.value = 1;
    else if (N5Data.Static.languageSelected == SystemLanguage.Chinese) dropDownLanguage.value = 2;
    else if (N5Data.Static.languageSelected == SystemLanguage.Japanese) dropDownLanguage.value = 3;
    else if (N5Data.Static.languageSelected == SystemLanguage.Russian) dropDownLanguage.value = 4;
    else if (N5Data.Static.languageSelected == SystemLanguage.Spanish) dropDownLanguage.value = 5;
    else if (N5Data.Static.languageSelected == SystemLanguage.German) dropDownLanguage.value = 6;
    else if (N5Data.Static.languageSelected == SystemLanguage.French) dropDownLanguage.value = 7;
    else if (N5Data.Static.languageSelected == SystemLanguage.Portuguese) dropDownLanguage.value = 8;
    else if (N5Data.Static.languageSelected == SystemLanguage.Vietnamese) dropDownLanguage.value = 9;
    else if (N5Data.Static.languageSelected == SystemLanguage.Indonesian) dropDownLanguage.value = 10;
    else dropDownLanguage.value = 1;	// ENGLISH as basic

    // Registers the close handler with the scene manager. ON_CLICK_SETTING_CLOSE removes the same
    // method group, so the two calls stay paired.
    N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
	}

	public void ON_CLICK_SETTING_LOGOUT()
	{
		if (LsGPGS.Static.isLogined)
		{
			LsGPGS.Static.Logout();
		}

		// Both buttons are disabled even when no login was active.
		buttonLogout.interactable = false;
		buttonLeaderboardResult.interactable = false;
	}

  public void ON_CHECK_BGM_ON()
  {
    N5SoundManager.Static.EnableMusic(true);
  }

  public void ON_CHECK_BGM_OFF()
  {
    N5SoundManager.Static.EnableMusic(false);
  }

  public void ON_CHECK_FXSOUND_ON()
  {
    N5SoundManager.Static.EnableEffect(true);
  }

  public void ON_CHECK_FXSOUND_OFF()
  {
    N5SoundManager.Static.EnableEffect(false);
  }

  public void ON_CHECK_QUALITY_HIGH()
  {
    N5LightControl.Static.EnableRTShadow(true);
  }

  public void ON_CHECK_QUALITY_LOW()
  {
    N5LightControl.Static.EnableRTShadow(false);
  }

	public void ON_CLICK_SETTING_LANGUAGE()
	{
		// Picking the language already selected returns early without saving or reloading. For
		// example, value 3 while Japanese is active returns; value 3 while English is active sets
		// Japanese, then saves it and reloads.
		if (dropDownLanguage.value == 0)
		{
			if (N5Data.Static.languageSelected == SystemLanguage.Korean) return;
			N5Data.Static.languageSelected = SystemLanguage.Korean;
		}
    else if (dropDownLanguage.value == 1)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.English) return;
      N5Data.Static.languageSelected = SystemLanguage.English;
    }
    else if (dropDownLanguage.value == 2)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Chinese) return;
      N5Data.Static.languageSelected = SystemLanguage.Chinese;
    }
    else if (dropDownLanguage.value == 3)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Japanese) return;
      N5Data.Static.languageSelected = SystemLanguage.Japanese;
    }
    else if (dropDownLanguage.value == 4)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Russian) return;
      N5Data.Static.languageSelected = SystemLanguage.Russian;
    }
    else if (dropDownLanguage.value == 5)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Spanish) return;
      N5Data.Static.languageSelected = SystemLanguage.Spanish;
    }
    else if (dropDownLanguage.value == 6)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.German) return;
      N5Data.Static.languageSelected = SystemLanguage.German;
    }
    else if (dropDownLanguage.value == 7)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.French) return;
      N5Data.Static.languageSelected = SystemLanguage.French;
    }
    else if (dropDownLanguage.value == 8)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Portuguese) return;
      N5Data.Static.languageSelected = SystemLanguage.Portuguese;
    }
    else if (dropDownLanguage.value == 9)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Vietnamese) return;
      N5Data.Static.languageSelected = SystemLanguage.Vietnamese;
    }
    else if (dropDownLanguage.value == 10)
    {
      if (N5Data.Static.languageSelected == SystemLanguage.Indonesian) return;
      N5Data.Static.languageSelected = SystemLanguage.Indonesian;
    }
		else
		{
      if (N5Data.Static.languageSelected == SystemLanguage.English) return;
      N5Data.Static.languageSelected = SystemLanguage.English;
		}

		// The dropdown is locked so no second change can start before the reload. The language
		// enum is stored as an int under "LANGUAGE".
		dropDownLanguage.interactable = false;
		PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);

		N5SceneManager.Static.Load();
	}

	public void ON_CLICK_SETTING_CLOSE()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_CLOSE);
		canvasSetting.SetActive(false);
	}

  public void ON_CLICK_LANGUAGE_CLOSE()
  {
    N5SceneManager.Static.UnregisterClose(ON_CLICK_LANGUAGE_CLOSE);
    canvasLanguage.SetActive(false);
  }

  public void ON_CLICK_LANGUAGE_SELECT(string inParam)
  {
    // The two checks are independent and any other string does nothing. Unlike the settings
    // dropdown, choosing the current language still saves and reloads the scene.
    if (inParam == "ENGLISH")
    {
      N5Data.Static.languageSelected = SystemLanguage.English;
      PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
      N5SceneManager.Static.Load();
    }

    if (inParam == "KOREAN")
    {
      N5Data.Static.languageSelected = SystemLanguage.Korean;
      PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
      N5SceneManager.Static.Load();
    }
  }

	public void ON_CLICK_NEXT_WAVE()
	{
		clearRoot.SetActive(false);
		// Hides the clear screen and moves the state machine back to ON_GAME for the next wave.
		SetNextState (GameState.ON_GAME);
	}

	public void ON_CLICK_CLEAR_GEM_FREE()
	{
    LsAdHelper.Static.PlayAds(CallbackAdsFinishedClear);
	}

	public void ON_CLICK_Skill1()
	{
		// The gem cost is subtracted here, while SpellThunder subtracts none. If CanSpellMetho
		// fails but gems cover the cost, the tap only hides the guide. For example, with a cost of
		// 30 and 20 gems, the store opens.
		if (CanSpellMetho())
		{
			SpellThunder();

			N5Inven.Static.haveGem -= N5Config.Static.spellCostGemMetho;
			PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame);

			EVENT_REFRESH_UI();
			needUpdateSkillButton = true;
		}
		else if (N5Inven.Static.haveGem < N5Config.Static.spellCostGemMetho) ON_CLICK_STORE_GEM();

		// The guide is hidden on any tap, whether the spell was cast or not.
		if (rootGuideSkillMetho.activeSelf) rootGuideSkillMetho.SetActive(false);
	}

	public void ON_CLICK_Skill2()
	{
		// Only gems are checked here. SpellSpearTrap checks CanSpellSpearTrap and subtracts the
		// cost itself, so with enough gems but a failed condition nothing is cast.
		if (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemSpearTrap)
		{
			SpellSpearTrap();
		}
		else ON_CLICK_STORE_GEM();

		if (rootGuideSkillSpear.activeSelf) rootGuideSkillSpear.SetActive(false);
	}

	public void ON_CLICK_Skill3()
	{
		SpellHeal();
	}

	public void ON_CLICK_AD()
	{
		// The flag is raised before the ad. When the ad completes, CallbackAdsFinished casts
		// thunder without any gem cost.
		needUpdateSkillButton = true;
    LsAdHelper.Static.PlayAds(CallbackAdsFinished);
	}

	public void ON_CLICK_UPGRADE()
	{
		LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
	}

	public void ON_CLICK_PAUSE()
	{
		pauseRoot.SetActive(true);
    // Records the current wave before saving, so the saved game holds the wave being paused.
    N5Inven.Static.waveRecent = currentWave;
    N5Application.Static.SaveGameRecent();
	}

	public void ON_CLICK_REVIEW_GOTO()
	{
		// The review popup's close handler is ON_CLICK_REVIEW_NEXTTIME, so that delegate is
		// removed on both buttons.
		N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
		reviewRoot.SetActive(false);

		// doneReview is saved before the store opens, so it persists even if the app goes to the
		// background.
		N5Application.Static.saveData.doneReview = 1;
		N5Application.Static.Save();

    string appPackageName = "com.examplestudio.game";

		Application.OpenURL("market://details?id=" + appPackageName);

		// The reward is added and saved at once, then shown with the gem animation and a UI
		// refresh.
		N5Inven.Static.haveGem += N5Config.Static.reviewRewardGem;
    N5Application.Static.Save();
		StartCoroutine("CoruotineEffectAddGem", N5Config.Static.reviewRewardGem);
		PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame);
		EVENT_REFRESH_UI();
	}

	public void ON_CLICK_REVIEW_NEXTTIME()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
		reviewRoot.SetActive(false);
	}

  public void CallbackAdsFinished(bool isComplete)
  {
    if (isComplete)
    {
      // SpellThunder checks CanSpellMetho itself, so a completed ad may not cast. tipSkillDisplay1
      // still rises and is saved either way.
      SpellThunder();

      GameSaveData saveData = N5Application.Static.saveData;
      saveData.tipSkillDisplay1++;
      N5Application.Static.Save();
    }
  }

	public void ON_CLICK_TOUCH_EMPTY_SPACE()
	{
		levelupRoot.SetActive(false);
		// Restores the time scale saved before the level-up, raising anything below 1 to 1. For
		// example, 0 becomes 1 and 1.5 stays 1.5.
		Time.timeScale = (timeScaleOldLevelup < 1f) ? 1f : timeScaleOldLevelup;
		StopCoroutine("CoroutineLevelup");
		LevelupMainUI();
	}

	private IEnumerator CoroutineCheckSkillButton()
	{
		N5EnemyForce.EnemyForceState preStateEnemy = N5EnemyForce.EnemyForceState.END;
		N5UnitPlayer.PlayerState preStatePlayer = N5UnitPlayer.PlayerState.END;

    GameSaveData saveData = N5Application.Static.saveData;

		while (true)
		{
			// The flag is cleared at the top of every pass, and this loop does not read it.
			needUpdateSkillButton = false;

			// #Thunder
			{
				bool conditionSpellThunder = CanSpellMethoEnableButton();
				// Updates happen only when the condition changes, so each broadcast and tween
				// reset fires once per transition, not every frame.
				if (buttonSkill1.interactable!=conditionSpellThunder)
				{
					buttonSkill1.interactable = conditionSpellThunder;

					if (conditionSpellThunder) LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
					else LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);

					TweenEnableButton(buttonSkill1.gameObject, conditionSpellThunder);

          if (CanSpellMetho())
          {
            if ((saveData.tipSkillDisplay1 < N5Config.Static.displaySkillTipCount1) && !tipSkill1.activeSelf)
            {
              tipSkill1.SetActive(true);
              N5Application.Static.Save();
            }
          }
          else
          {
            if (tipSkill1.activeSelf) tipSkill1.SetActive(false);
          }
				}
			}

			// Each section runs on its own frame, and one full pass takes five frames.
			yield return null;

			// #SpearTrap
			{
				bool conditionSpellSpearTrap = CanSpellSpearTrapEnableButton();
				if (buttonSkill2.interactable!=conditionSpellSpearTrap)
				{
					buttonSkill2.interactable = conditionSpellSpearTrap;

					if (conditionSpellSpearTrap) LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
					else LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);

					TweenEnableButton(buttonSkill2.gameObject, conditionSpellSpearTrap);

					if (conditionSpellSpearTrap && !objectSpearMark.activeSelf)
					{
						objectSpearMark.SetActive(true);

						Vector3 positionMark = objectSpearMark.transform.position;
						// Tiles are 4 units wide, measured from leftTop. For example, a player at
						// x 10 with leftTop at -2 gives tileX 3, and the mark sits at the tile
						// centre, x 12.
						int tileX = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4f);
						positionMark.x = enemyForce.leftTop.position.x + tileX * 4f + 2f;
						objectSpearMark.transform.position = positionMark;

            LsEventListener.Broadcast("EVENT_RECENT_SPEAR_POSITION_X", tileX);
					}

          // This condition is separate from the button condition. When it fails, both the tip and
          // the spear mark are hidden.
          if (CanSpellSpearTrap())
          {
            if ((saveData.tipSkillDisplay2 < N5Config.Static.displaySkillTipCount2) && !tipSkill2.activeSelf)
            {
              tipSkill2.SetActive(true);
              // The tip counter rises only when the tip is shown, capping how many times it ever
              // appears.
              saveData.tipSkillDisplay2++;
              N5Application.Static.Save();
            }
          }
          else
          {
            if (tipSkill2.activeSelf) tipSkill2.SetActive(false);
            if (objectSpearMark.activeSelf) objectSpearMark.SetActive(false);
          }


				}
			}

			yield return null;

			// #Heal
			{
				bool conditionSpellHeal = CanSpellHeal();
				if (buttonSkill3.interactable!=conditionSpellHeal)
				{
					buttonSkill3.interactable = conditionSpellHeal;

					if (conditionSpellHeal) LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
					else LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

					TweenEnableButton(buttonSkill3.gameObject, conditionSpellHeal);

          if (conditionSpellHeal)
          {
            if ((saveData.tipSkillDisplay3 < N5Config.Static.displaySkillTipCount3) && !tipSkill3.activeSelf)
            {
              tipSkill3.SetActive(true);
              saveData.tipSkillDisplay3++;
              N5Application.Static.Save();
            }
          }
          else
          {
            if (tipSkill3.activeSelf) tipSkill3.SetActive(false);
          }

				}
			}

			yield return null;

			// #KnightManage
			{
				bool conditionKnightManage = CanManageKnight();
				if (buttonKnightManage.interactable!=conditionKnightManage)
				{
					buttonKnightManage.interactable = conditionKnightManage;
					TweenEnableButton(buttonKnightManage.gameObject, conditionKnightManage);

          if (conditionKnightManage)
          {
            int haveKnight = N5Inven.Static.GetHaveKnightActive();
            int haveKnightMax = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

            // The manage tip is shown when active knights exceed the maximum for the princess
            // level, and this loop never hides it.
            if ((haveKnight > haveKnightMax) && !tipKnightManage.activeSelf)
            {
              tipKnightManage.SetActive(true);
            }

            // Guides start only after the spear-use guide has been shown enough times. The upgrade
            // guide takes priority, and the cannon guide waits until the upgrade tip is inactive.
            if (!tipKnightManage.activeSelf && !knightObject.activeSelf && !rootGuideSkillSpear.activeSelf &&
              saveData.guideUseSpearDisplay >= N5Config.Static.displaySpearUseGuideCount)
            {

              if (saveData.guideKnightUpgrade < N5Config.Static.displayKnightUpgradeGuideCount)
              {
                int knightId = GetKnightLevelZeroForTutorial();
                if (knightId > 0 && !tipKnightUpgrade.activeSelf)
                {
                  saveData.guideKnightUpgrade++;
                  tipKnightUpgrade.SetActive(true);
                  N5Application.Static.Save();
                }
              }

              if (!tipKnightUpgrade.activeSelf 
                  && saveData.guideKnightManageCannon < N5Config.Static.displayCannonGuideCount)
              {
                bool isActiveCannon = N5Inven.Static.princessLevel >= N5Config.Static.cannonActiveLevel;
                if (isActiveCannon && !rootGuideCannonManage.activeSelf)
                {
                  saveData.guideKnightManageCannon++;
                  rootGuideCannonManage.SetActive(true);
                  N5Application.Static.Save();
                  // Switches the knight display to the cannon page along with the cannon guide.
                  knightDisplay = KnightDisplay.CANNON;
                }
              }
            }
          }
				}
			}

			yield return null;

			preStateEnemy = enemyForce.GetState();
			preStatePlayer = playerScript.GetState();

			yield return null;
		}
	}



	private IEnumerator CoroutineKnaightManageButton()
	{
		while (true)
		{
      // For waves 5 and below, the button images are not touched; the loop just waits a second.
      if (currentWave <= 5)
      {
        yield return new WaitForSeconds(1.0f);
        continue;
      }

			const int CompareUnit = 100;

			int normalMobPower = currentStage;
			int knightPower = N5Inven.Static.GetAttackPower();
			// Stage is compared with attack power as a percentage above 100. For example, stage
			// 150 and power 100 give 50, and stage 80 gives -20, clamped to 0.
			int percentPower = (int)((float)normalMobPower / knightPower * 100f) - CompareUnit;
			if (percentPower < 0) percentPower = 0;

			// The ratio is spread over the config range from image0 to image2 and clamped to 0..1.
			// For example, 50 over a range of 20 to 100 gives 0.625, and green and blue become
			// 0.375, tinting the image red.
			float percentRatio = (float)percentPower / (N5Config.Static.percentKnightManageImage2 - N5Config.Static.percentKnightManageImage0);
			percentRatio = Mathf.Clamp01(percentRatio);

			Color targetColor = Color.white;
			targetColor.g = 1f - percentRatio;
			targetColor.b = 1f - percentRatio;

			GameObject activeObject = null;
			GameObject deactiveObject0 = null;
			GameObject deactiveObject1 = null;

			// Thresholds choose one of three images: below image0, below image1, or anything
			// above.
			if (percentPower < N5Config.Static.percentKnightManageImage0)
			{
				activeObject = imageKnightManage0.gameObject;
				deactiveObject0 = imageKnightManage1.gameObject;
				deactiveObject1 = imageKnightManage2.gameObject;
			}
			else if (percentPower < N5Config.Static.percentKnightManageImage1)
			{
				activeObject = imageKnightManage1.gameObject;
				deactiveObject0 = imageKnightManage0.gameObject;
				deactiveObject1 = imageKnightManage2.gameObject;
			}
			else
			{
				activeObject = imageKnightManage2.gameObject;
				deactiveObject0 = imageKnightManage0.gameObject;
				deactiveObject1 = imageKnightManage1.gameObject;
			}

			// The tween's target color is set only when an image becomes active, so the tint stays
			// fixed until the image switches.
			if (activeObject && !activeObject.activeSelf) 
			{
				activeObject.SetActive(true);
				TweenColor tweenColor = activeObject.GetComponent<TweenColor>();
				if (tweenColor) tweenColor.to = targetColor;
			}

			if (deactiveObject0 && deactiveObject0.activeSelf) deactiveObject0.SetActive(false);
			if (deactiveObject1 && deactiveObject1.activeSelf) deactiveObject1.SetActive(false);

			yield return new WaitForSeconds(1.0f);
		}
	}

	private void TweenEnableButton(GameObject inTarget, bool inEnable, float targetScale = 1.025f)
	{
		// Objects without a TweenScale are left unchanged. On enable, the button pulses between
		// its start scale and 1.025 every 0.2 seconds; on disable, its scale is reset to 1.
		TweenScale tweenScale = inTarget.GetComponent<TweenScale>();
		if (tweenScale)
		{
			tweenScale.to = Vector3.one*targetScale;
			tweenScale.enabled = inEnable;
			tweenScale.style = UITweener.Style.PingPong;
			tweenScale.duration = 0.2f;
			if (!inEnable) inTarget.transform.localScale = Vector3.one;
			tweenScale.ResetToBeginning();
		}
	}

	private IEnumerator CoroutineFireballMark()
	{
		onFireballMark = true;

		// Uses the same 4-unit tile column as the spear mark and lays 11 marks from tileZ 10 down
		// to 0, raised 0.1 units, one every 0.025 seconds.
		int tileX = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4f);
		Vector3 tilePositionOffset = new Vector3(0f, 0.1f, 0f);
		listFireballMarkTemp.Clear();

		for (int tileZ=10; tileZ>=0; tileZ--)
		{
			GameObject tileObject = LsObjectPool.Static.Take("tile_over");

			Vector3 positionFromTile = new Vector3(tileX*4f+2f, 0f, -tileZ*4f+2f);
			tileObject.transform.position = enemyForce.leftTop.position + positionFromTile + tilePositionOffset;
			tileObject.SetActive(true);
			listFireballMarkTemp.Add(tileObject);
			yield return new WaitForSeconds(0.025f);
		}

		// The marks stay until onFireballMark becomes false, then go back to the pool. The list is
		// cleared at the start, so it holds only this run's marks.
		while (onFireballMark)
		{
			yield return null;
		}

		foreach (GameObject aThorwMark in listFireballMarkTemp)
		{
			LsObjectPool.Static.Return(aThorwMark);
		}
	}

  private void SpellThunder()
  {
    if (CanSpellMetho())
    {
			if (spellManager)
			{
				spellManager.Spell_Thunder();
			}

      EVENT_REFRESH_UI();

      needUpdateSkillButton = true;
      // Clearing the per-wave flag limits thunder to one cast per wave until the flag is set
      // again.
      canSkillMeteoPerWave = false;
    }
  }

	private void SpellSpearTrap()
	{
		if (CanSpellSpearTrap())
		{
			if (spellManager) 
			{
				spellManager.Spell_SpearTrap();
			}

			N5Inven.Static.haveGem -= N5Config.Static.spellCostGemSpearTrap;
			EVENT_REFRESH_UI();

			// Clearing the per-wave flag limits the spear trap to one cast per wave until the flag
			// is set again.
			canSkillSpearPerWave = false;
			needUpdateSkillButton = true;
		}
	}

  private void SpellHeal()
  {
    if (CanSpellHeal())
    {
			if (spellManager) 
			{
				spellManager.Spell_Heal();
			}

      EVENT_REFRESH_UI();

      needUpdateSkillButton = true;
    }
  }

	// ############### Share ###############
	private IEnumerator CoroutineShareIOS(string defaultTxt, string subject, string url, string img)
	{
		// Waits one second of real time, which timeScale does not affect.
		float timeTimeInvite = Time.realtimeSinceStartup;
		while ((Time.realtimeSinceStartup - timeTimeInvite) < 1f) yield return null;
	}

	public void ON_CLICK_INVITE_YES()
	{
    string renteriaFaceboolURL = "https://www.facebook.com/ExampleStudioPage";

		string localGameTitle = N5Data.Static.GetString(10060);
		string localMessage = N5Data.Static.GetString(10061);

    {
      // Shares plain text only, with the localized title as the subject and a fixed link as the
      // text.
      AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
      AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");

      intentObject.Call<AndroidJavaObject> ("setAction", intentClass.GetStatic<string> ("ACTION_SEND"));
      intentObject.Call<AndroidJavaObject> ("setType", "text/plain");

      intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_SUBJECT"), localGameTitle);
      intentObject.Call<AndroidJavaObject> ("putExtra", intentClass.GetStatic<string> ("EXTRA_TEXT"), renteriaFaceboolURL);


      AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
      AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
      AndroidJavaObject chooser = intentObject.CallStatic<AndroidJavaObject> ("createChooser", intentObject, "Share Game");
      currentActivity.Call ("startActivity", chooser);
    }

		// The popup closes and the reward is granted as soon as the chooser opens, whether or not
		// anything is shared.
		N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
		shareRoot.SetActive(false);

		N5Inven.Static.haveGem += N5Config.Static.shareRewardGem;
		N5Application.Static.Save();
		StartCoroutine("CoruotineEffectAddGem", N5Config.Static.shareRewardGem);
		PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame);
		EVENT_REFRESH_UI();
	}

	public void ON_CLICK_INVITE_NO()
	{
		// Closes the share popup and removes its close handler, granting nothing.
		N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
		shareRoot.SetActive(false);
	}
}
