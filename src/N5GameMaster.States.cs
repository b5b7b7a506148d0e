/*
 * Runs the game's top-level flow as state coroutines on the LsState base, plus handlers for store,
 * backup, exit and cannon events. StartGame enters PREFARE, which sets up the pooled player and
 * startup popups, then moves on to GOTO_IDLE and IDLE. Leaving IDLE leads through GOTO_READY and
 * READY into ON_GAME, which polls UpdateTouch each frame. BREAK shows the wave-clear results and
 * then returns to ON_GAME. The transition states share m_State, playerScript and the main camera's
 * OrbitCamera, sweeping its angle between the idle and game values while interpolating distance.
 * Several coroutines are started by string name so that StopCoroutine can stop them by the same
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
//-------------------	private--------------------------------------	
	void EVENT_UPGRADE_KNIGHT_CLOSE( int knightID)
	{
		// Runs the confirm handler and then the manage handler in this order before remembering
		// the knight id, which the coroutine below receives as its argument.
		ON_CLICK_KNIGHT_CONFIRM();
		ON_CLICK_KNIGHT_MANAGE();		
		kinghtGetRecentID =  knightID;
		
		StartCoroutine( "CoroutineSetRecentGCKnightSlot", kinghtGetRecentID );
	}
	
//-------------------	private--------------------------------------	
	void EVENT_OPEN_STORE_GEM()
	{
		ON_CLICK_STORE_GEM();
	}
	
//-------------------	private--------------------------------------	
	void EVENT_OPEN_STORE_GOLD()
	{
		ON_CLICK_STORE_GOLD();
	}

//-------------------	private--------------------------------------	
	IEnumerator CoroutineDelayedStoreGemActivate()
	{
		// Uses realtimeSinceStartup rather than scaled time, so the two-second wait still elapses
		// while Time.timeScale is zero.
		float timeStart = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup - timeStart < 2.0f)
			yield return null;
		objectStoreGemFrontLayer.SetActive(false);	
	}
//-------------------	private--------------------------------------	
	void EVENT_STORE_BUY_GOLD(int slotIndex)
	{
		// Gold is added and gems are deducted before Save so the purchase is persisted; the gold
		// amount is fetched again below for the add-gold effect.
		N5Inven.Static.haveGold += LsIApManager.Static.GetGiveGoldFromGoldStore(slotIndex);
		N5Inven.Static.haveGem -= LsIApManager.Static.GetUseGemFromGoldStore(slotIndex);
		
		N5Application.Static.Save();

		int amount = LsIApManager.Static.GetGiveGoldFromGoldStore(slotIndex);
		StartCoroutine( "CoroutineEffectAddGold", amount );

		// Disables skill button 3 right away; needUpdateSkillButton marks it for a later refresh.
		buttonSkill3.interactable = false;
		needUpdateSkillButton = true;
	}
//-------------------	private--------------------------------------					
	void EVENT_UI_EXIT()
	{
		// Toggles the exit popup, so a second exit event closes a popup opened by the first.
		EnableExitPopup(!IsEnableExitPopup());
	}
//-------------------	private--------------------------------------					
	void EVENT_BACKUP_SAVE(bool isSuccess)
	{
		// Shows the backup message and registers the close handler with the scene manager; success
		// and failure differ only in the message string id.
		backupMessageRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		if(isSuccess)
		{
			textBackupMessage.text = N5Data.Static.GetString(10106);
			
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString(10108);
		}
	}
//-------------------	private--------------------------------------					
	void EVENT_BACKUP_LOAD(bool isSuccess)
	{
		backupMessageRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		if(isSuccess)
		{
			textBackupMessage.text = N5Data.Static.GetString(10107);
			// After a successful load, calls PlaceCannon again so cannon placement is redone; the
			// failure path leaves the cannons untouched.
			playerScript.PlaceCannon();
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString(10108);
		}
	}
//-------------------	private--------------------------------------					
	void EVENT_PLACE_CANNON(Transform transformCannon, int inSlot)
	{
		// Copies position and rotation from the anchor at inSlot, so inSlot must be a valid index
		// into arrayTransformCannon.
		transformCannon.position = arrayTransformCannon[inSlot].position;
		transformCannon.rotation = arrayTransformCannon[inSlot].rotation;
	}	
//-------------------	private--------------------------------------	
	void EVENT_UI_KNIGHT_MANAGE_POWER(int inSlot)
	{
		// Refreshes the power section and cannon damage first, then pulses the slot button's label
		// and the power text to 1.35 scale; the label pulse is skipped when the button has no
		// child Text.
		RefreshKnightManagePowerSection();
		RefreshCannonDamage();
		Button button = arrayButtonCannonSlot[inSlot];
		Text text = button.GetComponentInChildren<Text>();
		if(text)
		{
			PlayEffectTextScaleByNGUITween(Vector3.one, text, 1.35f, 0.0f);
		}
		PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0.0f);
	}
//-------------------	publik-------------------------------------------------------------
	public void StartGame()
	{	
		// StopAllCoroutines halts every coroutine on this behaviour, including any running state
		// coroutine and pending effects, before PREFARE is entered.
		StopAllCoroutines();	
		SetNextState(GameState.PREFARE);
		NextState();
	}

//-------------------	private-------------------------------------------------------------
	private void UpdateTouch()
	{
		// Set only on the frame the single touch ends; it drives both the retreat swipe check and
		// the attack-on-release below.
		bool isRetreat = false;	
		
		// Any key or touch hides the cannon purchase and upgrade guides, even when the early
		// returns below then skip the rest of the input handling.
		if( Input.anyKey )
		{
			if(rootGuideCannonPurchase.activeSelf)
				rootGuideCannonPurchase.SetActive(false);
			if(rootGuideCannonUpgrade.activeSelf)
				rootGuideCannonUpgrade.SetActive(false);
		}

		//게임 스타트 UI 팝업 중일 시-----	
		if( N5UIPopup.IsThereAny() )
			return;

		if( spellManager.OnSpell() )
			return;
		
		if(m_State != GameState.ON_GAME)
			return;
			
		//터치 코드----
		if( Input.touchCount == 1 )
		{		
			// Only single-finger input is handled; with zero or several touches the press state
			// and positions keep their values from earlier frames.
			Touch touch = Input.touches[0];
			if( touch.phase == TouchPhase.Began )
			{
				onPressed = true;
				onClicked = true;
				movePosition = clickPosition  = touch.position;
			}
			if( touch.phase == TouchPhase.Moved )
			{
				onPressed = true;
				movePosition  = touch.position;
				// positionDelata is this frame's move; a Stationary frame sets it to zero below.
				positionDelata = movePosition - movePositionPrev;
			}
			if( touch.phase == TouchPhase.Stationary )
			{
				positionDelata = Vector3.zero;
			}
			if( touch.phase == TouchPhase.Ended )
			{
				onPressed = false;
				isRetreat = true;
				releasePosition  = touch.position;
			}
		}
		
		// Vector from the current point back to the press point; a positive y means the finger
		// moved down the screen.
		Vector3 positionDistanceSwap = clickPosition - movePosition;
				
		//////////////////////
		if(playerScript.GetState() == N5UnitPlayer.PlayerState.WAIT || playerScript.GetState() == N5UnitPlayer.PlayerState.ATTACK )
		{
			// Retreat needs a mostly vertical downward swipe of more than 160 pixels that ends on
			// ground, e.g. a press at (300,700) and a last move at (320,500) give (-20,200), and
			// 200 > 20 and 200 > 160.
			if(isRetreat && Mathf.Abs(positionDistanceSwap.y) > Mathf.Abs(positionDistanceSwap.x) && positionDistanceSwap.y > 160.0f && playerScript.IsHitGround(movePosition) )
			{
				LsEventListener.Broadcast("EVENT_UNIT_RETREAT");			
			}
		}		
		
		// Aiming can begin only while both units allow it, a finger is down, no aim is already
		// running and the boss alert is hidden; this keeps StartAim from being retried once an aim
		// has begun.
		bool enableAim = true;
		enableAim &= enemyForce.CanControlAim();
		enableAim &= playerScript.CanConrolAim();
		enableAim &= onPressed;
		enableAim &= aimStarted == false;		
		enableAim &= bossAlertRoot.activeSelf == false;
		
		if(enableAim)
		{
			if(playerScript.IsHitGround(movePosition))
			{
				bool started = playerScript.StartAim(movePosition);
				if(started)
				{	
					aimStarted = true;	
				}
				else
				{
					aimStarted = false;	
				}
			}			
		}
				
		
		if(onPressed && aimStarted)
		{
			// A move under about 1.4 pixels (squared length below 2) counts as holding still;
			// holding for more than one second locks the aim, and any larger move resets the
			// timer.
			if(positionDelata.sqrMagnitude < 2)
			{
				lockAccum += Time.deltaTime;
			}
			else
			{
				lockAccum = 0;
			}			
			if(lockAccum > 1.0f)
			{
				playerScript.LockAim(true);	
			}
			else
			{
				playerScript.LockAim(false);
				// While unlocked, dragging off the ground cancels the aim instead of moving it.
				if(playerScript.IsHitGround(movePosition))
				{
					playerScript.Drag(movePosition);
				}
				else
				{
					playerScript.CancelAim();	
				}
			}
		}
		
		if(isRetreat)
		{
			if(playerScript.IsHitGround(releasePosition))
			{
				// On release the shot fires only if the release point hits ground; aimStarted is
				// cleared either way so the next press can start a new aim.
				playerScript.Attack();
			}
			aimStarted = false;	
		}
		
		// Saved for the next frame's positionDelata.
		movePositionPrev = movePosition;		
	}
	
	private IEnumerator CoroutineChangeTile()
	{
		//타일변경
		int tileSetNext = N5Data.Static.GetWaveTheme(currentWave);
		// Only a change of wave theme triggers a transition; currentTileSet is updated after the
		// swap, so a second run for the same wave does nothing.
		if(tileSetNext != currentTileSet)
		{	
			N5CSVParserStage.Wave_Type waveType = N5Data.Static.GetWaveType(currentWave);
			// Bonus waves use their own overlay with a 0.75 s lead-in and 1 s hold; other waves
			// fade imageTileChange in, wait 2 s, swap, then fade out over 1 s.
			if( waveType == N5CSVParserStage.Wave_Type.BONUS ) //보너스-------------------------------
			{
				tileChangeBonus.SetActive(true);		
				yield return new WaitForSeconds(0.75f);	
				
				foreach(GameObject graphicRoot in arrayLevelGrahpic)
				{
					if(graphicRoot.activeSelf)
						graphicRoot.SetActive(false);
				}	
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", arrayLevelFoothold[tileSetNext] );
				// isStatic is cleared while the chosen level root is moved to the origin and
				// activated, then set again; the matching foothold material is broadcast before
				// the swap.
				arrayLevelGrahpic[tileSetNext].isStatic = false;
				arrayLevelGrahpic[tileSetNext].transform.localPosition = Vector3.zero;
				arrayLevelGrahpic[tileSetNext].SetActive(true);
				arrayLevelGrahpic[tileSetNext].isStatic = true;
				yield return new WaitForSeconds(1.0f);	
				tileChangeBonus.SetActive(false);
			}
			else //----------------------------------------------------------
			{
				imageTileChange.gameObject.SetActive(true);
				TweenAlpha.Begin(imageTileChange.gameObject, 1.0f, 1.0f);			
				yield return new WaitForSeconds(2.0f);	
				foreach(GameObject graphicRoot in arrayLevelGrahpic)
				{
					if(graphicRoot.activeSelf)
						graphicRoot.SetActive(false);
				}	
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", arrayLevelFoothold[tileSetNext] );
				arrayLevelGrahpic[tileSetNext].isStatic = false;
				arrayLevelGrahpic[tileSetNext].transform.localPosition = Vector3.zero;
				arrayLevelGrahpic[tileSetNext].SetActive(true);
				arrayLevelGrahpic[tileSetNext].isStatic = true;
				TweenAlpha.Begin(imageTileChange.gameObject, 1.0f, 0.0f);			
				yield return new WaitForSeconds(1.0f);		
				imageTileChange.gameObject.SetActive(false);		
			}
			currentTileSet = tileSetNext;
		}
		yield return null;
	}	
	
#region State
	//----------------------------------------------------------------------------------
	private IEnumerator PREFARE_STATE()
	{
		//다시 플레이시 플레이어는 캐논 배치
		GameObject objectPlayer = LsObjectPool.Static.Take( "PLAYER" );
		// The player comes from the object pool and is placed at the spawn point before its
		// cannons are placed and their damage digits hidden.
		playerScript = objectPlayer.GetComponent<N5UnitPlayer>();
		playerScript.transform.position = transformSpawnPlayer.position;		
		objectPlayer.SetActive(true);
		playerScript.PlaceCannon();
		playerScript.HideCannonDamageDigit(true);
		
		
		Camera mainCamera =  Camera.main;
		// The main camera stays off while the event and new-arrival popups are up and is turned
		// back on once the loop below exits.
		mainCamera.enabled = false;
		

		//기본 UI 위치 선정----
		topRoot.transform.localPosition = new Vector3(0, N5Config.Static.startUIIdlePositionTop, 0);
		bottomRoot.transform.localPosition = new Vector3(0, N5Config.Static.startUIIdlePositionBottom, 0);
		StartCoroutine( "CoroutineAddGoldEffect");
			
		//팝업메시지 출력--------		
		N5Data.Static.PopupEvent(rawImagePopup, eventPopupRoot);
		N5Data.Static.PopupNewArrive(rootArrivePopup, arrayArrivePopup);	
			
		// Also ends early once every arrival popup is inactive, hiding their root; an empty
		// arrayArrivePopup ends the loop on the first pass.
		while(eventPopupRoot.activeSelf || rootArrivePopup.activeSelf)
		{
			bool newArriveAllDisabled = true;
			foreach( GameObject aObject in arrayArrivePopup)
			{
				if( aObject.activeSelf )
				{
					newArriveAllDisabled = false;
				}
			}
			if( newArriveAllDisabled == true )
			{
				rootArrivePopup.SetActive(false);
				break;
			}
			yield return null;	
		}
		
		mainCamera.enabled = true;		
		// The arrival popup root is destroyed after its one showing, so later code must not use
		// rootArrivePopup.
		Destroy(rootArrivePopup);

		LsAdHelper.Static.LoadBanner();
	
		SetNextState(GameState.GOTO_IDLE);
		NextState();
		yield return null;	
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator IDLE_STATE()
	{
		// The start UI is shown only when the result screen is not up; IDLE then waits for m_State
		// to be changed from elsewhere.
		if(!resultRoot.activeSelf)
			startRoot.SetActive(true);
		playerScript.transform.position = transformSpawnPlayer.position;
		while(m_State == GameState.IDLE)
		{	
			if(!buttonContinue.gameObject.activeSelf)
				buttonContinue.gameObject.SetActive(true);
			yield return null;			
		}
	
		NextState();		
	}
	
	private IEnumerator GOTO_IDLE_STATE()
	{
		//인터벌 게임 정보 저장
		N5Application.Static.Save();
		
		buttonPause.gameObject.SetActive(false);
		Reset ();
		tipShoot.SetActive(false);
				
		TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0, N5Config.Static.startUIIdlePositionTop, 0));
		TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0, N5Config.Static.startUIIdlePositionBottom, 0));
		
		// Fades every Graphic under the gold background from 1 to 0 over the UI transition time,
		// the reverse of GOTO_READY.
		Graphic[] arrayGraphicGold = imageGoldBG.GetComponentsInChildren<Graphic>();
		foreach( Graphic aGraphic in arrayGraphicGold)
		{	
			TweenAlpha tweenAlpha = TweenAlpha.Begin(aGraphic.gameObject, N5Config.Static.startUITransitionTime, 0.0f);
			tweenAlpha.from = 1;
		}	
		
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		float targetY = N5Config.Static.startCameraIdleAngle;
		while(true)
		{			
			// Lowers the camera angle by startCameraAngleSpeed per second; distance follows
			// linearly, e.g. idle angle 10, game angle 40, idle zoom 20, game zoom 30 give
			// distance 25 at angle 25.
			orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			orbitCamera._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
				(1.0f - (N5Config.Static.startCameraIdleAngle - orbitCamera._y ) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle ) );
				
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
				((1 - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			// Overshoot past the idle angle is snapped to exactly the idle angle and idle zoom
			// before the loop ends.
			if(orbitCamera._y < targetY)
			{
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
				break;
			}
			yield return null;	
		}		
		
		gameRoot.SetActive(false);
		textVersion.gameObject.SetActive(true);
		
		LsAdHelper.Static.ShowBanner();
		
		// Unused assets are unloaded and a garbage collection is forced while the game root is
		// hidden.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		playerScript.HideCannonDamageDigit(true);
		
		Goto(GameState.IDLE);	
	}
	
	//----------------------------------------------------------------------------------
	private IEnumerator GOTO_READY_STATE()
	{
		LsAdHelper.Static.HideBanner();
		
		gameRoot.SetActive(true);
		textVersion.gameObject.SetActive(false);

		TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0, N5Config.Static.startUIGamePositionTop, 0));
		TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0, N5Config.Static.startUIGamePositionBottom, 0));

		Graphic[] arrayGraphicGold = imageGoldBG.GetComponentsInChildren<Graphic>();
		foreach( Graphic aGraphic in arrayGraphicGold)
		{	
			TweenAlpha tweenAlpha = TweenAlpha.Begin(aGraphic.gameObject, N5Config.Static.startUITransitionTime, 1.0f);
			tweenAlpha.from = 0.0f;
		}
		

		startRoot.gameObject.SetActive(false);
		
		Reset();

		// Enemies spawn here only once the tutorial is done; otherwise READY_STATE spawns them
		// after the tip shot.
		if(N5Application.Static.IsDoneTip())
		{
			enemyForce.FirstSpawn();
		}
		
		listAddGold.Clear();
		float startTime = Time.realtimeSinceStartup;
		// The tile change runs alongside the camera sweep; the loop at the end then waits while
		// its imageTileChange overlay is still shown.
		StartCoroutine( "CoroutineChangeTile");
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
				
		float targetY = N5Config.Static.startCameraGameAngle;
		while(true)
		{			
			// Mirror of the GOTO_IDLE sweep: the angle rises to the game angle and then snaps to
			// the game angle and game zoom.
			orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
				((1 - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			if(orbitCamera._y >= targetY)
			{
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraGameZoom;
				break;
			}
			yield return null;	
		}		
		while(imageTileChange.gameObject.activeSelf)
		{
			yield return null;	
		}		
		
		// playTime counts every entry into a game.
		N5Application.Static.saveData.playTime++;
		playerScript.HideCannonDamageDigit(false);
		
		Goto(GameState.READY);
	}

	//----------------------------------------------------------------------------------
	private IEnumerator READY_STATE()
	{
		yield return new WaitForSeconds(0.5f);
		
		// ON_GAME is queued before the optional tutorial, so the NextState at the end enters
		// ON_GAME.
		SetNextState(GameState.ON_GAME);
		playerScript.StartGame();
		
		if(N5Application.Static.IsDoneTip() == false)
		{
			// First-time players get the scripted tip shot; the enemies are then reset and
			// respawned after a 0.5 s pause.
			yield return StartCoroutine( "CoroutineTipShoot" );
			enemyForce.Reset();
			yield return new WaitForSeconds(0.5f);
		
			enemyForce.FirstSpawn();
		}

		imageGameStart.gameObject.SetActive(true);
		
		
		// The start banner scales in from one tenth of imageGameOver's scale over 0.5 s with
		// elastic easing.
		Hashtable itweenHashScale = LsUtiliTween.AddHash_scale(null, imageGameOver.transform.localScale * 0.1f);
		itweenHashScale = LsUtiliTween.AddHash_time(    itweenHashScale, 0.5f);
		itweenHashScale = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutElastic);
		
		iTween.ScaleFrom( imageGameStart.gameObject, itweenHashScale);

		yield return new WaitForSeconds(1.0f);
		LsAdHelper.Static.HideBanner();
		
		LsUIFadein uiFadeStart = imageGameStart.GetComponent<LsUIFadein>();
		uiFadeStart.FadeoutDeactive();
		NextState();		
	}

	//-----------------------------------------------------------------------------------------
	private IEnumerator BREAK_STATE()
	{
		// Results wait until the player is idle and no added units remain in the field.
		while(playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE || playerScript.IsThereAddUnitInField() )
		{
			yield return null;		
		}
		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.STAGE_CLEAR);		
		
		// These were started by name in ON_GAME_STATE, so stopping them by name works here.
		StopCoroutine("CoroutineCheckSkillButton");
		StopCoroutine("CoroutineKnaightManageButton");	

		//마지막 방어한 웨이브 저장
		N5Inven.Static.waveRecent = currentWave;		
		N5Application.Static.SaveGameRecent();						
				
		tipShoot.SetActive(false);		
	
		int prevWaveNo;
		// The cleared wave shown is currentWave - 1 unless the final wave was reached, e.g.
		// currentWave 8 shows 7.
		if( haveReachedFinalWave )
			prevWaveNo = currentWave;
		else
			prevWaveNo = currentWave - 1;

		//클리어UI 초기화이전 웨이브 넘버
		imageClearNewRecord.gameObject.SetActive(false);
		imageClearShareIconGoogle.gameObject.SetActive(false);
		imageClearShareIconApple.gameObject.SetActive(false);
		buttonClearNext.gameObject.SetActive(true);
		buttonClearOK.gameObject.SetActive(false);
		textClearMessage.gameObject.SetActive(true);
		textClearFailMessage.gameObject.SetActive(false);
		
		textClearStageNo.text = prevWaveNo.ToString();
		// Best score shows the cleared wave if it beats maxWave, otherwise maxWave, with a stored
		// 0 shown as 1.
		textClearBestScore.text = prevWaveNo > N5Application.Static.saveData.maxWave ? prevWaveNo.ToString() : N5Application.Static.saveData.maxWave == 0 ? "1" : N5Application.Static.saveData.maxWave.ToString();
		clearRoot.SetActive(true);
				
		buttonClearWatchAd.interactable = true;
		
		// Clear tips are shown in order once each through tipClearCount, then at random.
		if( tipClearCount < arrayTipOnClear.Length )
		{
			arrayTipOnClear[ tipClearCount ++ ].gameObject.SetActive(true);
		}
		else
		{
			arrayTipOnClear[ UnityEngine.Random.Range( 0, arrayTipOnClear.Length )].gameObject.SetActive(true);
		}

		//최고기록웨이브
		if( prevWaveNo > N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0 )
		{			
			newRecord = true;
			LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
			
			imageClearNewRecord.gameObject.SetActive(true);
						
			N5Application.Static.saveData.maxWave = prevWaveNo;		
			N5Application.Static.Save();
			
			int waveRecord = N5Application.Static.saveData.maxWave;
			
			// The bool test uses Unity's object existence test, so reporting is skipped when no
			// LsGPGS instance exists.
			if( LsGPGS.Static )
				LsGPGS.Static.ReportScore( waveRecord );
				
			if( LsGPGS.Static )
				LsGPGS.Static.ReportAchievementStage( waveRecord );
			
			{
				Analytics.CustomEvent("wave_check", new Dictionary<string, object>
				{
					{ "wave", waveRecord }
				});
			}
		}	
		
		//웨이브 클리어 횟수 --> 리뷰 유도		
		{							
			GameSaveData saveData = N5Application.Static.saveData;			
			++ saveData.clearWaveTimes;
			
			// The review prompt repeats every gotoReviewWaveTime clears until doneReview is set,
			// e.g. with 5 it shows at clears 5, 10, 15.
			if( saveData.doneReview == 0 && 
				saveData.clearWaveTimes - saveData.prevReviewPopup >= N5Config.Static.gotoReviewWaveTime )
			{
				StartCoroutine("CoroutineReview");			
					
				//현재 상태 저장
				N5Application.Static.saveData.prevReviewPopup = N5Application.Static.saveData.clearWaveTimes;
			}
			else
			{
				// Only checked when no review prompt is due; because prevSharePopup is set to a
				// clear count of at least 1, the share prompt appears at most once.
				if( saveData.prevSharePopup < 1 &&
					saveData.clearWaveTimes - saveData.prevSharePopup >= N5Config.Static.gotoShareWaveTime )
				{
					StartCoroutine("CoroutineShare");			
					//현재 상태 저장
					N5Application.Static.saveData.prevSharePopup = N5Application.Static.saveData.clearWaveTimes;
				}
			}
		}
		
		//보상		
		int amount = N5Data.Static.GetWaveReward(prevWaveNo);		
		textClearReward.text = amount.ToString();		
		StartCoroutine( "CoruotineEffectAddGem", amount );		
		N5Inven.Static.haveGem += amount;		
		N5Application.Static.Save();	
			
		imageClearShareIconGoogle.gameObject.SetActive(true);
		
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		float targetY = N5Config.Static.startCameraIdleAngle;
		while(true)
		{			
			// Same downward sweep as GOTO_IDLE, swinging the camera to the idle view while the
			// clear UI is shown.
			orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			orbitCamera._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
				(1.0f - (N5Config.Static.startCameraIdleAngle - orbitCamera._y ) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle ) );
				
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
				((1 - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			if(orbitCamera._y < targetY)
			{
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
				break;
			}
			yield return null;	
		}		
		
		
		// Waits for m_State to leave BREAK from elsewhere, then changes tiles and swings the
		// camera back to the game angle.
		while(m_State == GameState.BREAK)
		{
			yield return null;			
		}
		StartCoroutine("CoroutineChangeTile");	
		
		targetY = N5Config.Static.startCameraGameAngle;
		while(true)
		{			
			orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
				((1 - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle)));
			if(orbitCamera._y >= targetY)
			{
				orbitCamera._y = targetY;
				orbitCamera._distance = N5Config.Static.startCameraGameZoom;
				break;
			}
			yield return null;	
		}
			
			
		currentLine = 1;
		textLine.text = currentLine.ToString();			
		textWaveLineCurrent.text = currentLine.ToString();		
		textWaveLineEnd.text = N5Data.Static.GetWaveLength( currentWave ).ToString();
		textWave.text = currentWave.ToString();
			
		//툴팁
		foreach( Image imageTip in arrayTipOnClear)
		{
			imageTip.gameObject.SetActive(false);
		}	
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		yield return new WaitForSeconds(0.5f);	
	
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
		
		// Enemies are set to spawn and the player to idle before ON_GAME is queued and entered.
		enemyForce.SetNextState(N5EnemyForce.EnemyForceState.SPAWN );
		playerScript.SetNextState(N5UnitPlayer.PlayerState.IDLE );
		
		SetNextState(GameState.ON_GAME);
		
		NextState();		
	}
	
	//------------------------------------------------------------------------------------------
	private IEnumerator TIP_STATE()
	{
		// Starts an aim at the screen centre and ends after one frame.
		Vector3 startPos = new Vector3(Screen.width/2f, Screen.height/2f, 0);
		playerScript.StartAim( startPos );
		yield return null;
	}
	
	//--------------------------------	
	private bool CheckAnyTouch()
	{	
		// True only on the frame a single touch ends; multi-touch input returns false.
		if( Input.touchCount == 1 )
		{		
			Touch touch = Input.touches[0];
			if( touch.phase == TouchPhase.Ended )
			{
				return true;
			}
		}
		return false;		
	}	
		
	//---------------------------------------------------------	
	private IEnumerator CoroutineTipShoot()
	{	
		// Scripted demo shot: aim starts at 65% width and 35% height, the finger image scales from
		// 2.5 to 1 over one second, and the touch icon holds for just over two seconds.
		Vector3 startPos = new Vector3(Screen.width * 0.65f, Screen.height * 0.35f, 0);
		Vector3 dragPos = startPos;
		playerScript.StartAim( startPos );
				
		tipObject.SetActive(true);
		RectTransform rectTransform = tipObject.GetComponent<RectTransform>();		
		rectTransform.position = dragPos;
		
		imagetipFinger.gameObject.SetActive(true);
		imagetipTouch.gameObject.SetActive(true);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);
		TweenScale tweenScale = TweenScale.Begin(imagetipFinger.gameObject, 1.0f, Vector3.one);
		tweenScale.from = Vector3.one * 2.5f;
		tweenScale.method = UITweener.Method.EaseOut;
		
		float timeAccum = 0;
		while(true)
		{
			if( timeAccum > 2.0f )
				break;
			timeAccum += Time.deltaTime;
			yield return null;
		}
		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(true);
		
		float lengthAccum = 0.0f;
		while(true)
		{
			// Drags straight up at 250 pixels per second until a quarter of the screen height,
			// e.g. 480 pixels on a 1920-pixel-high screen, about 1.9 s.
			float deltaLength = Time.deltaTime * 250.0f;
			lengthAccum += deltaLength;
			dragPos += Vector3.up * deltaLength;
		    playerScript.Drag(dragPos);
			rectTransform.position = dragPos;
			if(lengthAccum > Screen.height*0.25f)
				break;
			yield return null;
		}
				
		Vector3 forwardVector = (dragPos - startPos).normalized;
		float angleAccum = 0;
		Vector3 directionVector;
		Vector3 targetDragPos;	
			
		while(true)
		{
			// Swings the drag point around startPos at 50 degrees per second, to +20 degrees and
			// then to -20, keeping the dragged length.
			angleAccum += Time.deltaTime * 50;
			directionVector = Quaternion.Euler(0.0f, 0.0f, angleAccum) * forwardVector;
			targetDragPos   = startPos + directionVector.normalized * lengthAccum;
			
			playerScript.Drag(targetDragPos);
			rectTransform.position = targetDragPos;
			
			if(angleAccum > 20)
				break;		
				
			yield return null;
		}
		
		while(true)
		{
			angleAccum -= Time.deltaTime * 50;
			directionVector = Quaternion.Euler(0.0f, 0.0f, angleAccum) * forwardVector;
			targetDragPos   = startPos + directionVector.normalized * lengthAccum;
			
			playerScript.Drag(targetDragPos);
			rectTransform.position = targetDragPos;
			
			
			if(angleAccum < -20)
				break;
			
			yield return null;
		}
		
		N5UnitBlock unitBlock = null;
		// Takes the first non-null GetMonster(i, 1) for i from 0 to 5; if none is found the aim is
		// not turned toward a target.
		for( int i = 0; i < 6; i ++)
		{
			unitBlock = enemyForce.GetMonster(i, 1 );
			if( unitBlock )
			{
				break;				
			}
		}
		if( unitBlock )
		{
			Vector3 enemyPosWorld = unitBlock.transform.position;
			Vector3 enemyPosScreen = Camera.main.WorldToScreenPoint(enemyPosWorld);
			Vector3 playerPosWorld = playerScript.transform.position;
			Vector3 playerPosScreen = Camera.main.WorldToScreenPoint(playerPosWorld);
			Vector3 targetDirection = (enemyPosScreen - playerPosScreen).normalized;
			{			
				while(true)
				{					
					angleAccum -= Time.deltaTime * 45;
					// Turns the drag direction toward the player-to-enemy screen direction at 35
					// degrees per second, keeping the same radius.
					directionVector = Vector3.RotateTowards(directionVector, targetDirection, Mathf.Deg2Rad * Time.deltaTime * 35, Mathf.Deg2Rad * Time.deltaTime * 35 );
				
					targetDragPos   = startPos + directionVector.normalized * lengthAccum;
					playerScript.Drag(targetDragPos);
					rectTransform.position = targetDragPos;		
						
					if( Vector3.Magnitude( targetDirection - directionVector ) < Mathf.Epsilon )
						break;
					yield return null;
				}
			}		
		}
		
		yield return new WaitForSeconds(0.5f);	

		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(true);		
		
		// The player is kept from retreating during the demo shot, and the tip is marked done only
		// after the player returns to IDLE.
		playerScript.SetDontRetreat(true);
		playerScript.Attack();
		while(playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE)
			yield return null;
						
		N5Application.Static.DoneTip();
		
		tipObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);
		playerScript.SetDontRetreat(false);
	}

	private IEnumerator ON_GAME_STATE()
	{
		// Shows pause, starts the enemies and starts both button coroutines by name so BREAK_STATE
		// can stop them.
		buttonPause.gameObject.SetActive(true);
		enemyForce.StartGame();		
		gameStarted = true;		

		StartCoroutine( "CoroutineCheckSkillButton");
		StartCoroutine( "CoroutineKnaightManageButton");
		
		EVENT_PLAYER_STATE( N5UnitPlayer.PlayerState.IDLE);
		while(m_State == GameState.ON_GAME)
		{
			// With testFxMode set, touch input is ignored while the state keeps running.
			if(testFxMode == false)
			{
				UpdateTouch();
			}
			yield return null;
		}
		
		NextState();
		// If the mob-approach warning is still shown when ON_GAME ends, forceBreakAlert is set.
		if(imageWarningMobApproach.gameObject.activeSelf)
		{
			forceBreakAlert = true;
		}
		buttonPause.gameObject.SetActive(false);
	}
#endregion
}
