/*
 * Drives the lobby screen: it loads the save data to show the best wave, then after one second
 * requests sign-in and loads a banner ad. Leaderboard and achievement buttons stay locked until a
 * login succeeds. The settings, language and promotion panels each push their close handler onto
 * N5SceneManager's close stack when opened and pop it when closed, so Escape always closes the
 * panel opened last. A config-download event can open the promotion panel at any time while the
 * lobby exists, and OnDestroy drops the banner and the event listener.
 */
using UnityEngine;
using System.Collections;
using StuckPixel;

public class N5Lobby : LsState<N5Lobby.LobbyState>
{
	public enum LobbyState { READY, END }

	public GameObject prefabCanvasPlay;
	public GameObject canvasSetting;
	public UnityEngine.UI.Text textSettingMusic;
	public GameObject bestRecord;
	public UnityEngine.UI.Text textMaxStage;
	public GameObject	canvasPromotion;
	public UnityEngine.UI.RawImage	rawIamgePromotion;
	public GameObject	canvasLanguage;
	public UnityEngine.UI.Button	buttonLeaderboard;
	public UnityEngine.UI.Button	buttonAchievement;
	public UnityEngine.UI.Text	textVersion;

	void Awake()
	{
		// Registered under the same string as the handler method below, which receives the
		// downloaded config and banner texture.
		LsEventListener.AddListener("EVENT_DOWNLOAD_CONFIG_DONE", this);
	}

	IEnumerator Start()
	{
		// Buttons start in the current login state; LoginCallback can unlock them later, but
		// nothing here locks them again after logout.
		bool isLogined = LsGPGS.Static.isLogined;
		buttonLeaderboard.interactable = isLogined;
		buttonAchievement.interactable = isLogined;

		if (N5Application.Static)
		{
			N5Application.Static.Load(null);
			// A best wave of 1 or less (e.g. a fresh save) counts as no record, so the whole
			// record panel is hidden instead of showing "Max Wave : 1".
			if (N5Application.Static.saveData.maxWave > 1)
			{
				textMaxStage.text = "Max Wave : " + N5Application.Static.saveData.maxWave.ToString();
			}
			else
			{
				bestRecord.SetActive(false);
			}
		}
		
		// Sign-in waits one second after the scene starts, so the lobby is on screen before the
		// login request begins.
		yield return new WaitForSeconds( 1.0f );
		Signin();
		
		LsAdHelper.Static.LoadBanner();
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
		}
	}

	void OnDestroy()
	{
		if (LsAdHelper.Static)
		{
			// The ad helper is checked first because it may already be gone when the scene is torn
			// down.
			LsAdHelper.Static.DestroyBanner();
		}
		LsEventListener.RemoveListener(this);
	}


	void EVENT_DOWNLOAD_CONFIG_DONE(N5DataConfig dataConfig, Texture textureBanner)
	{
		rawIamgePromotion.texture = textureBanner;
		canvasPromotion.SetActive(true);
		// Registering the close handler lets Escape dismiss the promotion panel before anything
		// else.
		N5SceneManager.Static.RegisterClose(ON_CLICK_PROMOTION_CLOSE);
	}

	public void LoginCallback(bool success)
	{
		if (success)
		{
			buttonLeaderboard.interactable = true;
			buttonAchievement.interactable = true;			
		}
	}

	public void ON_CLICK_PLAY()
	{
		// A new play canvas is created on each press; this class keeps no reference to it.
		GameObject.Instantiate (prefabCanvasPlay);
	}

	public void ON_CLICK_GOOGLE ()
	{
	}

	public void ON_CLICK_LEADERBOARD()
	{
		if (LsGPGS.Static.isLogined)
		{
			Social.ShowLeaderboardUI ();
		}
	}

	public void ON_CLICK_ACHIEVEMENT()
	{
		if (LsGPGS.Static.isLogined)
		{
			Social.ShowAchievementsUI ();
		}
	}

	public void ON_CLICK_SHARE_LINK()
	{
        // Builds a plain-text send intent through the Java bridge and opens the system share
        // chooser; this works only on an Android player.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), string.Empty);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "ArkaNights!\nhttps://play.google.com/store/apps/details?id=com.example.arkanights&hl=ko");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", chooser);
	}

	public void ON_CLICK_SHARE_IMAGE()
	{
		StartCoroutine ("ShareScreenshot");
	}

	public void ON_CLICK_SETTING()
	{
		canvasSetting.SetActive(true);
		bool enableMusic = N5SoundManager.Static.IsEnableMusic();
		textSettingMusic.text = enableMusic ? "Music On" : "Music Off";
		// Pushed last, so Escape closes settings unless the language panel is opened on top of it.
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
	}

	public void ON_CLICK_SETTING_LOGOUT()
	{
		if (LsGPGS.Static.isLogined)
		{
			LsGPGS.Static.Logout();
		}
	}
	
	public void ON_CLICK_SETTING_MUSIC()
	{
		bool enableMusic = N5SoundManager.Static.IsEnableMusic();
		N5SoundManager.Static.EnableMusic(!enableMusic);
		// The label is read back from the sound manager after toggling rather than from the local
		// flag, so it shows the state actually stored.
		enableMusic = N5SoundManager.Static.IsEnableMusic();
		textSettingMusic.text = enableMusic ? "Music On" : "Music Off";
	}

	public void ON_CLICK_SETTING_LANGUAGE()
	{
		// Registered after settings, so the language panel is the top of the close stack and
		// Escape closes it first.
		N5SceneManager.Static.RegisterClose(ON_CLICK_LANGUAGE_CLOSE);
		canvasLanguage.SetActive(true);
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

	}

	
	public void ON_CLICK_PROMOTION_CLOSE()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_PROMOTION_CLOSE);
		canvasPromotion.SetActive(false);
	}

	public void ON_CLICK_PROMOTION_GOTO()
	{
		Debug.Log("ON_CLICK_PROMOTION_GOTO");
	}

	private void Signin()
	{
		// Skips the request when already logged in, so the callback runs only for a fresh attempt.
		if (LsGPGS.Static.isLogined == false)
		{
			Debug.Log("- request sign in...");
			LsGPGS.Static.Login( LoginCallback );
		}
	}

	IEnumerator ShareScreenshot()
	{
		if (SPAndroidShare.CheckPermissions()) {
			// Waits for the end of the frame so the screenshot captures a fully rendered frame.
			yield return new WaitForEndOfFrame ();
			SPAndroidShare.ShareScreenBytes ("Check this!", "Look at my score!", true, false);
		} else {
			// If we don't have permission I display this window to ask for it
			SPAndroidShare.AskPermission ();
		}
		yield return null;
	}
}
