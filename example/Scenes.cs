// The scenes and prefabs, built in code with only the objects and components the scripts need;
// the engine stand-in fills every other empty reference with a blank placeholder.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Host
	{
		/// <summary>
		/// Built once by RegisterScenes; every scene's starter gets this same prefab.
		/// </summary>
		static GameObject global;

		/// <summary>
		/// Global has to exist before the builders run, because Starter reads it. The builders are
		/// handed over as delegates and are not run here.
		/// </summary>
		static void RegisterScenes()
		{
			global = BuildGlobal();
			EngineHost.RegisterScene("S0_Lobby", BuildLobby);
			EngineHost.RegisterScene("S2_Play", BuildPlay);
		}

		/// <summary>
		/// SetParent with false keeps the new object's local transform instead of its world
		/// position. Passing active = false builds a panel that starts hidden.
		/// </summary>
		public static GameObject Obj(string name, GameObject parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent.transform, false);
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// Each widget gets its own GameObject, named so it can be found by name.
		/// </summary>
		public static T Ui<T>(string name, GameObject parent, bool active = true) where T : Component
		{
			return Obj(name, parent, active).AddComponent<T>();
		}

		public static Text Label(string name, GameObject parent, string text = "")
		{
			Text t = Ui<Text>(name, parent);
			t.text = text;
			return t;
		}

		/// <summary>The global prefab that N5SceneStarter instantiates once: the singletons, in their wake order.</summary>
		static GameObject BuildGlobal()
		{
			GameObject go = EngineHost.CreatePrefab("Global");
			go.AddComponent<N5Config>();
			go.AddComponent<N5Data>();
			go.AddComponent<N5Application>();
			go.AddComponent<N5Inven>();
			N5SoundManager sound = go.AddComponent<N5SoundManager>();
			// The clip arrays are sized by each enum's end member, so every sound value below end
			// has a clip at its index.
			sound.arrayBGM = Clips((int)SOUND_BGM.end);
			sound.arrayFx = Clips((int)SOUND_FX.end);
			go.AddComponent<LsGPGS>();
			// the Play Console's achievements: the stage and level ids LsGPGS reports to
			GooglePlayGames.PlayGamesPlatform.DefineAchievements(Array.ConvertAll("CDEFGQRSTJKLM".ToCharArray(), c => "CggInsP2ykIQAhA" + c));
			go.AddComponent<LsAdHelper>();
			go.AddComponent<LsIApManager>();
			// Called last, after every component and field has been set.
			EngineHost.FillPlaceholders(go);
			return go;
		}

		/// <summary>
		/// A count of 0 gives an empty array.
		/// </summary>
		static AudioClip[] Clips(int count)
		{
			AudioClip[] clips = new AudioClip[count];
			for (int i = 0; i < count; i++)
				clips[i] = new AudioClip();
			return clips;
		}

		static void Starter(string name)
		{
			N5SceneStarter starter = Obj(name).AddComponent<N5SceneStarter>();
			// Every scene's starter points at the one Global prefab.
			starter.prefabGlobal = global;
		}

		static N5SceneManager SceneManager(N5SceneManager.Scene scene)
		{
			N5SceneManager manager = Obj("SceneManager").AddComponent<N5SceneManager>();
			// The manager is told which scene it belongs to; its fade image sits on a child
			// object.
			manager.sceneCurrent = scene;
			manager.imageFade = Ui<Image>("Fade", manager.gameObject);
			return manager;
		}

		static void BuildLobby()
		{
			// The starter is created before the scene manager and the lobby canvas.
			Starter("SceneStarter");
			SceneManager(N5SceneManager.Scene.S0_LOBBY);
			GameObject canvas = Obj("Lobby");
			N5Lobby lobby = canvas.AddComponent<N5Lobby>();
			// A new loading prefab is built each time the lobby is built.
			lobby.prefabCanvasPlay = BuildLoading();
			// Buttons that are not stored in a field exist only under their names.
			Ui<Button>("Play", canvas);
			Ui<Button>("Setting", canvas);
			lobby.bestRecord = Obj("BestRecord", canvas);
			lobby.textMaxStage = Label("MaxStage", lobby.bestRecord);
			lobby.buttonLeaderboard = Ui<Button>("Leaderboard", canvas);
			lobby.buttonAchievement = Ui<Button>("Achievement", canvas);
			lobby.textVersion = Label("Version", canvas);
			// The setting, language and promotion panels start inactive.
			lobby.canvasSetting = Obj("SettingPanel", canvas, false);
			lobby.textSettingMusic = Label("Music", lobby.canvasSetting);
			Ui<Button>("Language", lobby.canvasSetting);
			Ui<Button>("Logout", lobby.canvasSetting);
			Ui<Button>("Close", lobby.canvasSetting);
			lobby.canvasLanguage = Obj("LanguagePanel", canvas, false);
			Label("Title", lobby.canvasLanguage, "Language");
			lobby.canvasPromotion = Obj("PromotionPanel", canvas, false);
			lobby.rawIamgePromotion = Ui<RawImage>("Image", lobby.canvasPromotion);
		}

		/// <summary>The loading canvas the lobby's Play instantiates.</summary>
		static GameObject BuildLoading()
		{
			GameObject go = EngineHost.CreatePrefab("CanvasLoading");
			N5Loading loading = go.AddComponent<N5Loading>();
			loading.imageLoading = Ui<Image>("Progress", go);
			loading.imageLogo = Ui<Image>("Logo", go);
			loading.imageLogoKor = Ui<Image>("LogoKorean", go);
			// The update and closed-game panels start hidden; the progress and logo images are
			// visible.
			loading.canvasUpdate = Obj("Update", go, false);
			loading.textUpdateTitle = Label("Title", loading.canvasUpdate, "Update");
			loading.textUpdateDesc = Label("Desc", loading.canvasUpdate, "A new version is available.");
			Ui<Button>("Yes", loading.canvasUpdate);
			Ui<Button>("No", loading.canvasUpdate);
			loading.canvasDeactive = Obj("Deactive", go, false);
			Label("Message", loading.canvasDeactive, "The game is closed.");
			Ui<Button>("Quit", loading.canvasDeactive);
			EngineHost.FillPlaceholders(go);
			return go;
		}
	}
}
