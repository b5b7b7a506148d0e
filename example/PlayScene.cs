// The play scene S2_Play: field (camera, ground, walls, tile grid, spawn point), the game master with its
// enemy force and spells, the pools, and the canvas with the start, game and popup roots.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Host
	{
		/// <summary>Left-top corner of the 6x10 tile grid (tiles of 4), the player's spawn point and the camera's pivot.</summary>
		public static readonly Vector3 LeftTop = new Vector3(-12f, 0f, 40f), PlayerSpawn = new Vector3(0f, 0f, -4f), FieldCentre = new Vector3(0f, 0f, 16f);

		/// <summary>
		/// The game master that BuildPlay creates; Set, Put, Text, Root, WireCheck and the field
		/// pass in BuildCanvas all write into this instance, so it must be assigned before any of
		/// them runs.
		/// </summary>
		static N5GameMaster gm;

		/// <summary>
		/// Creates the play scene in a fixed order: pool and managers, field, game master with its
		/// enemy force and spells, then the canvas, then the parts that read game master fields the
		/// canvas has created.
		/// </summary>
		static void BuildPlay()
		{
			Starter("SceneStarter");
			SceneManager(N5SceneManager.Scene.S2_PLAY);
			// The prefab array is cached across builds, so a rebuilt scene gets the same prefabs
			// unless the first of them has been destroyed.
			Obj("Pool").AddComponent<LsObjectPool>().arrayPrefab = PlayPrefabs();
			N5PoolManager lists = Obj("ListPool").AddComponent<N5PoolManager>();
			N5StaticObjectManager statics = Obj("StaticObjects").AddComponent<N5StaticObjectManager>();
			BuildField();
			GameObject game = Obj("Game");
			gm = game.AddComponent<N5GameMaster>();
			N5EnemyForce force = game.AddComponent<N5EnemyForce>();
			// The enemy force measures the grid from this transform, placed at LeftTop (-12, 0,
			// 40).
			force.leftTop = Obj("LeftTop").transform;
			force.leftTop.position = LeftTop;
			game.AddComponent<N5SpellManager>();
			// Each spell component is told its own type; the three types differ, so each spell has
			// one component.
			game.AddComponent<N5SpellMetho>().typeSpell = N5Spell.Type.METHO;
			game.AddComponent<N5SpellSpearTrap>().typeSpell = N5Spell.Type.SPEAR_TRAP;
			game.AddComponent<N5SpellHeal>().typeSpell = N5Spell.Type.HEAL;
			for (int i = 1; i <= 6; i++)
				Label("text_knight_cannon_slot_price_" + i, game).enabled = false; // the cannon list enables the owned slots' labels
			gm.transformSpawnPlayer = Obj("PlayerSpawn").transform;
			gm.transformSpawnPlayer.position = PlayerSpawn;
			// Theme1 starts inactive, so only the first theme shows; each theme has a 1x1
			// placeholder foothold texture, keeping both arrays at two entries.
			gm.arrayLevelGrahpic = new GameObject[] { Obj("Theme0"), Obj("Theme1", null, false) };
			gm.arrayLevelFoothold = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };
			GameObject cannons = Obj("CannonSlots");
			// Three slots spaced 8 apart on the spawn line: x = -8, 0 and 8, all at z -4.
			gm.arrayTransformCannon = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				gm.arrayTransformCannon[i] = Obj("Slot" + i, cannons).transform;
				gm.arrayTransformCannon[i].position = PlayerSpawn + new Vector3(-8f + 8f * i, 0f, 0f); // in line with the player: 2 behind it (z -6) a ball touches the near wall and lands at once
			}
			// Must come before the lines below, which read gm.knightObject, rootKnightView,
			// rootCannonballView, scrollRectKnightManage and toggleJoinWar; BuildCanvas creates
			// all of these, the last four in its closing field pass.
			BuildCanvas();
			// The knight table is a UIGrid on a Content object under the knight popup.
			statics.tableKnightListItem = Obj("Content", gm.knightObject).AddComponent<UIGrid>();
			// rows go under their template's parent (the knight or the cannon view), not under the grid the list build clears
			lists.pooledItemKnight = ListRow<N5UIListItemKnight>("KnightRow", gm.rootKnightView);
			lists.pooledItemCannonball = ListRow<N5UIListItemCannonball>("CannonballRow", gm.rootCannonballView);
			// These buttons sit on the cannonball row template, so every row made from it carries
			// Buy and Upgrade.
			Ui<Button>("Buy", lists.pooledItemCannonball.gameObject);
			Ui<Button>("Upgrade", lists.pooledItemCannonball.gameObject);
			// Three slot buttons under the cannon view, each with an Image, a UISprite and a
			// Damage label that starts hidden.
			gm.arrayButtonCannonSlot = new Button[3];
			for (int i = 0; i < 3; i++)
			{
				Button slot = gm.arrayButtonCannonSlot[i] = Ui<Button>("CannonSlot" + i, gm.rootCannonballView);
				slot.gameObject.AddComponent<Image>();
				slot.gameObject.AddComponent<UISprite>();
				Label("Damage", slot.gameObject).enabled = false;
			}
			// The upgrade dialog starts inactive under the knight popup; the lines below fill its
			// fields with child labels and buttons.
			N5UIDialogUpgrade upgrade = gm.dialogUpgrade = Ui<N5UIDialogUpgrade>("DialogUpgrade", gm.knightObject, false);
			upgrade.textName = Label("Name", upgrade.gameObject);
			upgrade.textLevel = Label("Level", upgrade.gameObject);
			upgrade.textPower = Label("Power", upgrade.gameObject);
			upgrade.textPowerNext = Label("PowerNext", upgrade.gameObject);
			upgrade.textSkillDesc = Label("Skill", upgrade.gameObject);
			upgrade.textSkillDescNext = Label("SkillNext", upgrade.gameObject);
			upgrade.textCost = Label("Cost", upgrade.gameObject);
			upgrade.buttonUpgrade = Ui<Button>("Upgrade", upgrade.gameObject);
			upgrade.rootMaxLevel = Obj("MaxLevel", upgrade.gameObject, false);
			Ui<Button>("Close", upgrade.gameObject);
			// The knight-manage ScrollRect gets a child RectTransform as its content; the
			// ScrollRect itself comes from BuildCanvas's field pass.
			gm.scrollRectKnightManage.content = Ui<RectTransform>("ScrollContent", gm.scrollRectKnightManage.gameObject);
			Toggle normal = gm.toggleKnightDisplayNormal = Ui<Toggle>("TabKnight", gm.knightObject);
			Toggle special = gm.toggleKnightDisplaySpecial = Ui<Toggle>("TabSpecial", gm.knightObject);
			Toggle cannon = gm.toggleKnightDisplayCannon = Ui<Toggle>("TabCannon", gm.knightObject);
			// Set before the tabs are wired, so no tab handler runs during the build and the
			// knight tab starts selected.
			normal.isOn = true;
			// Each tab lists the other two as its group. Clicking the special tab's handler
			// therefore switches the knight and cannon tabs off first (their handlers run with
			// false) and only then turns special on.
			WireToggle(normal, "ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT", gm.ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT, special, cannon);
			WireToggle(special, "ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL", gm.ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL, normal, cannon);
			WireToggle(cannon, "ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON", gm.ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON, normal, special);
			// the special detail's join-war toggle: the game adds its listener when the detail opens
			WireToggle(gm.toggleJoinWar, "JOIN_WAR", on => { });
		}

		/// <summary>What the start screen's Start opens in its place: the two ways to begin a run.</summary>
		static GameObject BuildCanvasPlay()
		{
			// The start screen's replacement: a Continue and a Restart button, stored on the game
			// master as prefabCanvasPlay.
			GameObject go = EngineHost.CreatePrefab("CanvasPlay");
			Ui<Button>("Continue", go);
			Ui<Button>("Restart", go);
			return go;
		}

		/// <summary>Camera over the field, ground plane, the four walls (the near one lands knights).</summary>
		static void BuildField()
		{
			// A narrow 12-degree field of view; the orbit camera pivots on a target placed at
			// FieldCentre (0, 0, 16).
			GameObject cam = Obj("MainCamera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>().fieldOfView = 12f;
			OrbitCamera orbit = cam.AddComponent<OrbitCamera>();
			orbit.target = Obj("CameraTarget").transform;
			orbit.target.position = FieldCentre;
			GameObject ground = Obj("Ground");
			ground.layer = LayerMask.NameToLayer("ground");
			GameObject sun = Obj("Light");
			// The light control gets the main light and the ground's renderer as its only tile.
			N5LightControl light = sun.AddComponent<N5LightControl>();
			light.lightMain = sun.AddComponent<Light>();
			light.arrayTiles = new[] { ground.AddComponent<MeshRenderer>() };
			GameObject ambience = Obj("Ambience");
			ambience.AddComponent<AudioSource>();
			ambience.AddComponent<N5SoundControl>();
			// Wall boxes are 2 thick, so their inner faces meet the grid's edges. Left at x -13
			// faces x -12, right at 13 faces 12 (6 tiles of 4 span 24), far at z 41 faces z 40.
			// Near at z -7 spans z -8 to -6.
			Wall("WallLeft", new Vector3(LeftTop.x - 1f, 2f, 16f), new Vector3(2f, 8f, 60f), "wall");
			Wall("WallRight", new Vector3(-LeftTop.x + 1f, 2f, 16f), new Vector3(2f, 8f, 60f), "wall");
			Wall("WallFar", new Vector3(0f, 2f, LeftTop.z + 1f), new Vector3(30f, 8f, 2f), "wall_far");
			Wall("WallNear", new Vector3(0f, 2f, PlayerSpawn.z - 3f), new Vector3(30f, 8f, 2f), "wall").AddComponent<N5CollideWallNear>();
		}

		/// <summary>
		/// Every wall gets a centred box collider of the given size and an N5CollideWall; the
		/// caller adds any extra component to the object returned.
		/// </summary>
		static GameObject Wall(string name, Vector3 position, Vector3 size, string layer)
		{
			GameObject go = Obj(name);
			go.layer = LayerMask.NameToLayer(layer);
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = size;
			go.AddComponent<N5CollideWall>();
			return go;
		}

		/// <summary>Sets the game master's field NAME to value.</summary>
		static T Set<T>(string name, T value)
		{
			// Type.GetField returns null for a name that is not a public instance field, so a
			// misspelt name fails here with a NullReferenceException. The value is returned so
			// calls can be chained.
			typeof(N5GameMaster).GetField(name).SetValue(gm, value);
			return value;
		}

		/// <summary>A UI object with component T as the game master's field NAME.</summary>
		static T Put<T>(string field, GameObject parent, string name, bool active = true) where T : Component
		{
			// Creates the UI object and stores its component T in the named game master field in
			// one step.
			return Set(field, Ui<T>(name, parent, active));
		}

		/// <summary>
		/// The text is set after the field is stored; it defaults to empty.
		/// </summary>
		static Text Text(string field, GameObject parent, string name, string text = "")
		{
			Text t = Put<Text>(field, parent, name);
			t.text = text;
			return t;
		}

		/// <summary>
		/// Roots start inactive unless active is passed, as it is for the top and bottom bars.
		/// </summary>
		static GameObject Root(string field, GameObject parent, string name, bool active = false)
		{
			return Set(field, Obj(name, parent, active));
		}

		/// <summary>Game master fields whose name holds the first string go under the popup root named by the second.</summary>
		static readonly string[][] PopupFields = {
			new[] { "Levelup", "levelupRoot" }, new[] { "Clear", "clearRoot" }, new[] { "Result", "resultRoot" },
			new[] { "StoreGem", "storeGemRoot" }, new[] { "StoreGold", "storeGoldRoot" }, new[] { "Backup", "canvasSetting" },
			new[] { "Restore", "canvasSetting" }, new[] { "toggle", "canvasSetting" }, new[] { "KnightManage", "knightObject" },
			new[] { "Cannon", "knightObject" }, new[] { "KnightDisplay", "knightObject" }, new[] { "GC", "rootGC" },
			new[] { "KnightView", "knightObject" }, new[] { "textKnight", "knightObject" }, new[] { "CannonBuy", "cannonBuyConfirm" },
			new[] { "animGetSpecial", "rootGC" }, new[] { "animUpgradeDone", "rootGC" }, new[] { "JoinWar", "knightSpecialDetail" },
			new[] { "GetSpecial", "animGetSpecial" }, new[] { "UpgradeDone", "animUpgradeDone" }, new[] { "KnightSpecialDetail", "knightSpecialDetail" },
			new[] { "ReviewMessage", "reviewRoot" }, new[] { "BackupMessage", "backupMessageRoot" } };

		/// <summary>
		/// Every root and popup is stored on the game master before its contents are built, because
		/// the contents read it back. The reflection pass at the end creates each game master
		/// reference still null.
		/// </summary>
		static void BuildCanvas()
		{
			GameObject ui = Obj("UI");
			gm.canvasRoot = ui.AddComponent<RectTransform>();
			GameObject top = Root("topRoot", ui, "Top", true);
			GameObject bottom = Root("bottomRoot", ui, "Bottom", true);
			GameObject start = Root("startRoot", ui, "Start");
			GameObject play = Root("gameRoot", ui, "Game");
			Text("textVersion", ui, "Version");

			// Object names come from field names: pauseRoot becomes Pause, exitRootWithCross
			// becomes ExitWithCross, and canvasSetting becomes CanvasSetting. Each popup starts
			// inactive with an N5UIPopup.
			foreach (string name in new[] { "pauseRoot", "clearRoot", "resultRoot", "levelupRoot", "storeGemRoot", "storeGoldRoot", "exitRoot", "exitRootWithCross", "canvasSetting", "knightObject" })
				Root(name, ui, char.ToUpper(name[0]) + name.Substring(1).Replace("Root", "")).AddComponent<N5UIPopup>();
			Image goldBG = Put<Image>("imageGoldBG", top, "GoldBG");
			// The gold position the game master keeps is that of the Gold text, nested inside the
			// GoldBG image.
			gm.transformGold = Text("textGold", goldBG.gameObject, "Gold").transform;
			Text("textPrincessLevel", top, "Level");
			Text("textExpCurrent", top, "Exp");
			Text("textExpTarget", top, "ExpMax");
			Put<Image>("imageGaugeExp", top, "ExpBar");

			Text("textHave", bottom, "Knights");
			Text("textHaveSlash", bottom, "Slash", "/");
			Text("textHaveMax", bottom, "KnightsMax");

			Put<Image>("imageGameLogo", start, "Logo");
			Put<Image>("imageGameLogoKorean", start, "LogoKorean");
			Text("textBest", start, "BestWave");
			Text("textPrincessLevelStart", start, "PrincessLevel");
			Text("textHaveGem", start, "Gem");
			Text("textHaveGold", start, "Gold");
			// The WatchAd button is stored as buttonWatchAd, and its Reward label as
			// textWatchAdReward.
			Text("textWatchAdReward", Put<Button>("buttonWatchAd", start, "WatchAd").gameObject, "Reward");
			// Continue starts hidden.
			Put<Button>("buttonContinue", start, "Continue", false);
			Put<Button>("buttonShopGem", start, "ShopGem");
			// These buttons are stored on no field. Click reaches handlers by method name, not
			// through buttons, so these only show in Screen's listing.
			Ui<Button>("KnightManage", start);
			Ui<Button>("Restart", start);
			// BuildCanvasPlay's Continue and Restart buttons form the prefab; it is kept only on
			// the game master.
			gm.prefabCanvasPlay = BuildCanvasPlay();
			Ui<Button>("Setting", start);

			Text("textWave", play, "Wave");
			Text("textLine", play, "Line");
			Text("textWaveLineCurrent", play, "LineCurrent");
			Text("textWaveLineEnd", play, "LineEnd");
			Text("textPricessHP", play, "PrincessHP");
			Text("textPricessHPMax", play, "PrincessHPMax");
			Put<Image>("imagePricessHP", play, "PrincessHPBar");
			Put<Image>("imageMobMoveTimer", play, "MoveTimer");
			Put<Image>("imageTimerMark", play, "TimerMark");
			Put<Image>("imageTimerMarkRed", play, "TimerMarkRed", false);
			Root("objectTimerHurryUp", play, "HurryUp").AddComponent<TweenScale>();
			Put<Button>("buttonPause", play, "Pause");
			Put<Button>("buttonKnightManage", play, "KnightManage");
			Text("textHaveGemInGame", play, "Gem");
			// The in-game gold goes under pauseRoot, which exists only because the popup roots
			// were created above.
			Text("textHaveGoldInGame", gm.pauseRoot, "Gold");
			gm.scoreRoot = Obj("Score", play).transform;
			Put<Image>("imageReady", play, "Ready", false);
			Put<Image>("imageGameStart", play, "GameStart", false).gameObject.AddComponent<LsUIFadein>();
			Put<Image>("imageGameOver", play, "GameOver", false);
			Put<Image>("imageMsgGood", play, "Good", false);
			Put<Image>("imageMsgNice", play, "Nice", false);
			Put<Image>("imageWarningMobApproach", play, "Warning", false).gameObject.AddComponent<TweenAlpha>();
			for (int i = 1; i <= 3; i++)
			{
				// Creates buttonSkill1 to buttonSkill3, each holding its textSkillN cost and
				// textSkillPowerN power labels. Pressable looks the buttons up by these field
				// names.
				Button skill = Put<Button>("buttonSkill" + i, play, "Skill" + i);
				skill.gameObject.AddComponent<TweenScale>();
				Text("textSkill" + i, skill.gameObject, "Cost");
				Text("textSkillPower" + i, skill.gameObject, "Power");
			}
			Put<Image>("imageTileChange", ui, "TileChange", false);
			Label("Title", Root("tileChangeBonus", ui, "TileChangeBonus"), "Bonus wave!");
			// One animator per event, named from the enum value (for example FxLEVEL_UP), each
			// lasting 1.5 s with a hidden Effect image.
			foreach (N5SkeletonAnimator.EVENT fx in new[] { N5SkeletonAnimator.EVENT.NEW_RECORD, N5SkeletonAnimator.EVENT.LEVEL_UP, N5SkeletonAnimator.EVENT.GAIN_GOLD })
			{
				N5SkeletonAnimator anim = Ui<N5SkeletonAnimator>("Fx" + fx, ui);
				anim.typeEvent = fx;
				anim.duration = 1.5f;
				Ui<Image>("Effect", anim.gameObject, false);
			}

			// Root stores eventPopupRoot first, so the next two lines can read it back from the
			// game master.
			Root("eventPopupRoot", ui, "Event");
			Put<RawImage>("rawImagePopup", gm.eventPopupRoot, "Image");
			Ui<Button>("Close", gm.eventPopupRoot);
			// Three inactive arrive popups, Arrive1 to Arrive3, each with a NoPopup toggle wired
			// under the handler name ON_CLICK_NEW_ARRIVE_NO_POPUP24_01 to _03.
			GameObject arrive = Root("rootArrivePopup", ui, "NewArrive");
			gm.arrayArrivePopup = new GameObject[3];
			gm.arrayToggleNewArriveNoPopup = new Toggle[3];
			for (int i = 0; i < 3; i++)
			{
				gm.arrayArrivePopup[i] = Obj("Arrive" + (i + 1), arrive, false);
				gm.arrayToggleNewArriveNoPopup[i] = Ui<Toggle>("NoPopup", gm.arrayArrivePopup[i]);
				string noPopup = "ON_CLICK_NEW_ARRIVE_NO_POPUP24_0" + (i + 1);
				// Copied into a local so each lambda keeps this game master even if gm is later
				// reassigned. noPopup is declared inside the loop, so each toggle also keeps its
				// own name.
				N5GameMaster master = gm;
				// The handler is looked up by name each time the toggle changes and receives the
				// toggle's new state.
				WireToggle(gm.arrayToggleNewArriveNoPopup[i], noPopup, on => typeof(N5GameMaster).GetMethod(noPopup).Invoke(master, new object[] { on }));
				Label("Title", gm.arrayArrivePopup[i], "New knights have arrived!");
				Ui<Button>("Close", gm.arrayArrivePopup[i]);
			}
			GameObject restart = Root("canvasRestart", ui, "Restart");
			restart.AddComponent<N5UIPopup>();
			Label("Message", restart, "Restart from the first wave?");
			Ui<Button>("OK", restart);
			Ui<Button>("Cancel", restart);
			Root("knightArriveTip", ui, "KnightArriveTip").AddComponent<TweenPosition>();
			Root("bossAlertRoot", ui, "BossAlert");
			Put<Image>("imageBossAlert", gm.bossAlertRoot, "Boss");

			Label("Title", gm.clearRoot, "Wave clear!");
			Put<Button>("buttonClearNext", gm.clearRoot, "Next");
			Put<Button>("buttonClearOK", gm.clearRoot, "OK");
			Put<Button>("buttonClearWatchAd", gm.clearRoot, "WatchAd");
			Label("Title", gm.resultRoot, "Game over");
			Text("textResultStageNo", gm.resultRoot, "Wave");
			Text("textResultStageNoBest", gm.resultRoot, "BestWave");
			Ui<Button>("Home", gm.resultRoot);
			Put<Button>("buttonLeaderboardResult", gm.resultRoot, "Leaderboard");
			Label("Title", gm.pauseRoot, "Paused");
			Ui<Button>("Exit", gm.pauseRoot);
			// Resume carries PauseResume, whose handler hides the button's parent, which here is
			// pauseRoot.
			gm.pauseRoot.AddComponent<N5PauseForGuide>();
			Ui<Button>("Resume", gm.pauseRoot).gameObject.AddComponent<PauseResume>();
			Label("Title", gm.exitRoot, "Quit the game?");
			Ui<Button>("OK", gm.exitRoot);
			Ui<Button>("Cancel", gm.exitRoot);
			Label("Title", gm.levelupRoot, "Level up!");
			string[] desc = { "Meteor power up", "Spear power up", "More knights can join", "Princess HP up" };
			for (int i = 0; i < 4; i++)
				Text("textLevelupDesc" + (i + 1), gm.levelupRoot, "Desc" + (i + 1), desc[i]);
			// Pairs of field suffix and object name: textLevelupNext is named Level, and
			// textLevelupValueSkill1 is named Meteor. Sixteen entries give eight labels.
			string[] levelup = { "Next", "Level", "ValueSkill1", "Meteor", "ValueSkill1Next", "MeteorNext", "ValueSkill2", "Spear", "ValueSkill2Next", "SpearNext", "Have", "Knights", "HaveMax", "KnightsMax", "Health", "HP" };
			for (int i = 0; i < levelup.Length; i += 2)
				Text("textLevelup" + levelup[i], gm.levelupRoot, levelup[i + 1]);
			Put<Image>("imageLevelupValueSkill1Arrow", gm.levelupRoot, "MeteorUp");
			Put<Image>("imageLevelupValueSkill2Arrow", gm.levelupRoot, "SpearUp");
			Ui<Button>("TouchToClose", gm.levelupRoot);
			// Three hidden tip images on the clear popup, each with the same tip text.
			gm.arrayTipOnClear = new Image[3];
			for (int i = 0; i < 3; i++)
				Label("Text", (gm.arrayTipOnClear[i] = Ui<Image>("Tip" + (i + 1), gm.clearRoot, false)).gameObject, "Tip: aim at the walls to hit the rows behind.");
			GameObject tip = Root("tipObject", ui, "Tip");
			tip.AddComponent<RectTransform>();
			Put<Image>("imagetipFinger", tip, "Finger");
			Put<Image>("imagetipTouch", tip, "Touch");
			Put<Image>("imagetipDrag", tip, "Drag");
			Put<Image>("imagetipFire", tip, "Fire");
			// Runs after the popup roots are created, since BuildSetting fills canvasSetting and
			// exitRootWithCross.
			BuildSetting(ui);
			// every other reference of the game master: objects as hidden roots of the canvas, components under their popup or an inactive holder
			GameObject hidden = Obj("Hidden", ui, false);
			// The pass must run after every explicit assignment. Fields already set are skipped,
			// and fields marked HideInInspector are left alone.
			foreach (FieldInfo f in typeof(N5GameMaster).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsDefined(typeof(HideInInspector), true) || f.GetValue(gm) != null)
					continue;
				// By default a GameObject field hangs under the canvas, and a component field
				// under the inactive Hidden holder.
				GameObject parent = f.FieldType == typeof(GameObject) ? ui : hidden;
				// Rules are tried in order without stopping, so the last match wins. toggleJoinWar
				// matches "toggle" (canvasSetting) and then "JoinWar" (knightSpecialDetail). A
				// rule has no effect while its root field is still null, and names holding
				// Leaderboard ignore every rule.
				foreach (string[] rule in PopupFields)
				{
					UnityEngine.Object root = f.Name.Contains(rule[0]) && !f.Name.Contains("Leaderboard") ? (UnityEngine.Object)typeof(N5GameMaster).GetField(rule[1]).GetValue(gm) : null;
					if (root != null)
						parent = root is Component ? ((Component)root).gameObject : (GameObject)root;
				}
				// GameObject fields get an inactive object named after the field; non-abstract
				// component fields get an active object with that component added. Transform,
				// RectTransform and non-component fields stay null.
				if (f.FieldType == typeof(GameObject))
					f.SetValue(gm, Obj(f.Name, parent, false));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(RectTransform) && f.FieldType != typeof(Transform))
					f.SetValue(gm, Obj(f.Name, parent).AddComponent(f.FieldType));
			}
			// Runs after the field pass, which creates the tips, guides, spear mark and front
			// layer that it fills.
			BuildSkillTipsAndStores();
		}

		/// <summary>What the skill tips, guides and spear mark show; the store buttons and the gem store's front layer.</summary>
		static void BuildSkillTipsAndStores()
		{
			// Each tip and guide root gets one text label; tipSkill1 also gets a WatchAd button.
			Label("Text", gm.tipSkill1, "Watch an ad for a free meteor!");
			Ui<Button>("WatchAd", gm.tipSkill1);
			Label("Text", gm.tipSkill2, "The spear trap hits the column under the princess.");
			Label("Text", gm.tipSkill3, "Heal the princess with gold.");
			Label("Text", gm.rootGuideSkillMetho, "Tap the meteor!");
			Label("Text", gm.rootGuideSkillSpear, "Tap the spear trap!");
			Label("Text", gm.rootGuideKnightManage, "Sell knights over the limit here.");
			Label("Text", gm.rootGuideKnightManageButton, "Tap to manage your knights!");
			Label("Text", gm.tipKnightManage, "Too many knights: some wait in reserve.");
			Label("Text", gm.tipKnightUpgrade, "Upgrade your knight!");
			Label("Text", gm.rootGuideCannonManage, "Cannons are ready in the cannon tab!");
			gm.objectSpearMark.AddComponent<Image>();
			gm.objectStoreGemFrontLayer.AddComponent<Image>();
			// The gem store gets four buy buttons and a Close; the gold store gets only a Close.
			foreach (string name in new[] { "Buy0", "Buy1", "Buy2", "Buy3", "Close" })
				Ui<Button>(name, gm.storeGemRoot);
			Ui<Button>("Close", gm.storeGoldRoot);
		}

		/// <summary>A toggle whose "Checked" mark shows while it is on.</summary>
		static Toggle Check(string field, GameObject parent, string name)
		{
			// The mark's listener is added before any WireCheck listener, so the mark updates
			// before the game master's handler runs.
			Toggle t = Put<Toggle>(field, parent, name);
			Image mark = Ui<Image>("Checked", t.gameObject);
			// The mark starts hidden and, through the listener, follows isOn from then on.
			mark.enabled = false;
			t.graphic = mark;
			t.onValueChanged.AddListener(on => mark.enabled = on);
			return t;
		}

		/// <summary>Switching the toggle on calls the game master's handler NAME.</summary>
		static void WireCheck(Toggle toggle, string name, Toggle other)
		{
			N5GameMaster master = gm;
			// Resolved once at build time. Only switching on calls the handler; switching off does
			// nothing. The other toggle of the pair is switched off first by Click.
			MethodInfo handler = typeof(N5GameMaster).GetMethod(name);
			WireToggle(toggle, name, on => { if (on) handler.Invoke(master, null); }, other);
		}

		/// <summary>Settings (sound, quality, language, account, backup) with the backup message and warning; the exit-with-cross, review, invite and share-permission popups.</summary>
		static void BuildSetting(GameObject ui)
		{
			// A local copy so the language listener keeps this game master instance.
			N5GameMaster master = gm;
			GameObject setting = gm.canvasSetting;
			Label("Title", setting, "Settings");
			// Rows of five entries: title, on field, on name, off field, off name. Substring(6)
			// drops "toggle", so toggleBGM_On calls ON_CHECK_BGM_ON and toggleFxSound_Off calls
			// ON_CHECK_FXSOUND_OFF.
			string[] checks = { "Music", "toggleBGM_On", "On", "toggleBGM_Off", "Off", "Sound", "toggleFxSound_On", "On", "toggleFxSound_Off", "Off", "Quality", "toggleQuality_High", "High", "toggleQuality_Low", "Low" };
			for (int i = 0; i < checks.Length; i += 5)
			{
				GameObject row = Obj(checks[i], setting);
				Label("Title", row, checks[i]);
				Toggle on = Check(checks[i + 1], row, checks[i + 2]), off = Check(checks[i + 3], row, checks[i + 4]);
				WireCheck(on, "ON_CHECK_" + checks[i + 1].Substring(6).ToUpper(), off);
				WireCheck(off, "ON_CHECK_" + checks[i + 3].Substring(6).ToUpper(), on);
			}
			// Eleven language options; any change calls the language handler without passing the
			// picked index.
			Dropdown language = Put<Dropdown>("dropDownLanguage", setting, "Language");
			language.captionText = Label("Caption", language.gameObject);
			language.AddOptions(new System.Collections.Generic.List<string> { "한국어", "English", "中文", "日本語", "Русский", "Español", "Deutsch", "Français", "Português", "Tiếng Việt", "Bahasa Indonesia" });
			language.onValueChanged.AddListener(index => master.ON_CLICK_SETTING_LANGUAGE());
			// DropdownPick lets Click set an option with PICK N.
			language.gameObject.AddComponent<DropdownPick>();
			// Pressable looks up buttonLogout, buttonDatabakcup, buttonDataRestore and
			// buttonSettingClose by these field names. Click refuses their handlers while every
			// shown button of a handler is not interactable.
			Put<Button>("buttonLogout", setting, "Logout");
			Button backup = Put<Button>("buttonDatabakcup", setting, "Backup");
			Put<Image>("imageBackupIOS", backup.gameObject, "IOS");
			Put<Image>("imageBackupAndroid", backup.gameObject, "Android");
			Button restore = Put<Button>("buttonDataRestore", setting, "Restore");
			Put<Image>("imageRestoreIOS", restore.gameObject, "IOS");
			Put<Image>("imageRestoreAndroid", restore.gameObject, "Android");
			Put<Button>("buttonSettingClose", setting, "Close");
			// The backup message root is stored, then read for its Message text and Close button.
			GameObject message = Root("backupMessageRoot", setting, "BackupMessage");
			Text("textBackupMessage", message, "Message");
			Ui<Button>("Close", message);
			GameObject warn = Root("backupWarnRoot", setting, "BackupWarn");
			Label("Message", warn, "Restoring replaces this game with the backup. Continue?");
			Ui<Button>("OK", warn);
			Ui<Button>("Cancel", warn);

			// The exit-with-cross popup was created with the other popup roots; here it gets its
			// title, cross image and buttons.
			Label("Title", gm.exitRootWithCross, "Quit the game?");
			Put<RawImage>("rawImageCrossPopup", gm.exitRootWithCross, "Cross");
			Ui<Button>("OK", gm.exitRootWithCross);
			Ui<Button>("Cancel", gm.exitRootWithCross);
			// Review, invite and share-permission roots hang off the canvas and start inactive.
			GameObject review = Root("reviewRoot", ui, "Review");
			Root("reviewIcon", review, "Icon").AddComponent<Image>();
			Root("reviewOK", review, "OK").AddComponent<Image>();
			Text("textReviewMessage", review, "Message");
			Ui<Button>("Go", review);
			Ui<Button>("NextTime", review);
			GameObject invite = Root("shareRoot", ui, "Invite");
			Label("Message", invite, "Share the game with your friends and get gems?");
			Ui<Button>("Yes", invite);
			Ui<Button>("No", invite);
			GameObject permission = Root("knightSharePermission", ui, "SharePermission");
			Label("Message", permission, "Sharing needs the storage permission.");
			Ui<Button>("Close", permission);
		}
	}

	/// <summary>The player's pick of entry N from a dropdown's list (click PICK N), as the list would set it.</summary>
	public class DropdownPick : MonoBehaviour
	{
		/// <summary>
		/// Click passes N converted to int. A non-interactable dropdown ignores the pick, and Click
		/// still reports no error.
		/// </summary>
		public void PICK(int index)
		{
			Dropdown dropdown = GetComponent<Dropdown>();
			// Changing the value raises onValueChanged, which runs the language listener added in
			// BuildSetting.
			if (dropdown.interactable)
				dropdown.value = index;
		}
	}

	/// <summary>The pause popup's resume button, wired in the scene to hide the popup.</summary>
	public class PauseResume : MonoBehaviour
	{
		/// <summary>
		/// Click picks the first active component that declares this method. This one is reachable
		/// only while the pause popup is shown, and it hides that popup.
		/// </summary>
		public void ON_CLICK_PAUSE_RESUME() { transform.parent.gameObject.SetActive(false); }
	}
}
