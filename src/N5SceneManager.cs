/*
 * Global scene controller reachable through Static: it fades a full-screen image in and out,
 * routes Escape presses, and loads the play scene. Panels push close handlers with RegisterClose
 * and remove them with UnregisterClose; Escape calls the newest one, and with an empty stack it
 * opens the pause menu in game or broadcasts an exit event when idle. Loading runs the real async
 * load hidden behind a timed progress bar, then fades out, starts a fade in and only then lets the
 * new scene activate. Fades use real time, so they still run while Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class N5SceneManager : LsState<N5SceneManager.Scene>
{
	public enum Scene { S0_LOBBY, S1_LOAD, S2_PLAY, END }
	
	public static N5SceneManager	Static;

	public Image	imageFade;
	public Scene	sceneCurrent;
	public float		timeFade = 0.5f;
	public bool		protectESC = false;
	public int		startWave = 1;
	public bool		isRestart = true;

	private bool		onFading = false;
	
	private Color		colorFade;
	private List<System.Action>	listCloseFunction = new List<System.Action>();

	void Awake()
	{
		Static = this;
		// startWave is copied from the config at Awake, so N5Config.Static must already exist when
		// this object awakes.
		startWave = N5Config.Static.startWave;
	}


	IEnumerator Start()
	{
		RectTransform	rectTransform = imageFade.gameObject.GetComponent<RectTransform>();
		// Stretches the fade image to the current screen size so it covers the whole view.
		rectTransform.sizeDelta = new Vector2 (Screen.width, Screen.height);

		// The designer's fade colour is kept once; fades change only its alpha.
		colorFade = imageFade.color;

		// Waits one frame before the first fade in.
		yield return null;

		Fadein();
	}

	void OnDestroy()
	{
		Static = null;
	}

	void Update()
	{
		if (protectESC == false)
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				// Escape does nothing without a game master, since every branch below depends on
				// its state.
				if (N5GameMaster.Static == null)
				{
					return;
				}
				if (N5GameMaster.Static.GetState() == N5GameMaster.GameState.ON_GAME)
				{
					if (listCloseFunction.Count > 0)
					{
						// Calls the newest handler only; that handler is expected to unregister
						// itself, revealing the one below for the next press.
						listCloseFunction[listCloseFunction.Count - 1]();
					}
					else if (N5GameMaster.Static)
					{
						N5GameMaster.Static.pauseRoot.SetActive(true);
					}
				}
				else if (N5GameMaster.Static.GetState() == N5GameMaster.GameState.IDLE)
				{
					if (listCloseFunction.Count > 0)
					{
						listCloseFunction[listCloseFunction.Count - 1]();
					}
					else
					{
						LsEventListener.Broadcast("EVENT_UI_EXIT");
					}
				}
				else if (N5GameMaster.Static.GetState() == N5GameMaster.GameState.END && listCloseFunction.Count > 0)
				{
					listCloseFunction[listCloseFunction.Count - 1]();
				}
			}
		}
	}

	public void Load()
	{
		StartCoroutine(CoroutineLoadScene());
	}

	public void RegisterClose(System.Action inAction)
	{
		// Duplicates are ignored, so opening the same panel twice leaves one entry and one close
		// call pops it.
		if (listCloseFunction.Contains(inAction) == false)
		{
			listCloseFunction.Add(inAction);
		}
	}

	public void UnregisterClose(System.Action inAction)
	{
		if (listCloseFunction.Contains(inAction))
		{
			listCloseFunction.Remove(inAction);
		}
	}

	public void UnregisterCloseAll()
	{
		listCloseFunction.Clear();
	}

	public void Fadein()
	{
		StartCoroutine(CoroutineFadein());
	}

	public void Fadeout()
	{
		StartCoroutine(CoroutineFadeout());
	}

	IEnumerator CoroutineLoadScene()
	{
		AsyncOperation async = SceneManager.LoadSceneAsync("S2_Play");
		// Holding activation keeps the loaded scene from replacing this one until the fades below
		// are done.
		async.allowSceneActivation = false;

		LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", async.progress);

		yield return true;

		// The bar runs on a random 1.5 to 2.5 second timer, not on async.progress; e.g. with 2.0
		// seconds, 1.0 second elapsed reports 0.5.
		float	loadingTime = Random.Range(1.5f, 2.5f);		
		float	startTime = Time.realtimeSinceStartup;

		while (true)
		{
			float	deltaTime = Time.realtimeSinceStartup - startTime;
			if (deltaTime > loadingTime)
			{
				break;
			}
			LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", deltaTime / loadingTime);
			yield return null;			
		}
		
		LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", 1.0f);
		
		yield return null;
		
		Fadeout();
		
		// Waits until the fade out reaches full cover before switching scenes.
		while (onFading)
		{
			yield return null;
		}
		
		// Fade in first sets alpha to 1, so the screen stays covered while the new scene activates
		// and then clears.
		Fadein();
		
		async.allowSceneActivation = true;
	}

	IEnumerator CoroutineFadein()
	{
		onFading = true;
		imageFade.enabled = true;

		Color	colorCurrent = colorFade;
		colorCurrent.a = 1.0f;
		imageFade.color = colorCurrent;

		float	prevTime = Time.realtimeSinceStartup;
		
		while (true)
		{
			float	deltaTime = Time.realtimeSinceStartup - prevTime;
			// Alpha falls by elapsed time over timeFade: with timeFade 0.5 and a 0.05 second frame
			// it drops by 0.1.
			colorCurrent.a -= deltaTime / timeFade;
			imageFade.color = colorCurrent;

			// Stops just under 0.01 to avoid spinning on a tiny residual alpha; the image is then
			// hidden.
			if (colorCurrent.a < 0.01f)
			{
				break;
			}

			prevTime = Time.realtimeSinceStartup;
			yield return null;
		}

		imageFade.enabled = false;
		onFading = false;
	}

	IEnumerator CoroutineFadeout()
	{
		onFading = true;
		imageFade.enabled = true;
		
		Color	colorCurrent = colorFade;
		colorCurrent.a = 0.0f;
		imageFade.color = colorCurrent;
		
		float	prevTime = Time.realtimeSinceStartup;
		
		while (true)
		{
			float	deltaTime = Time.realtimeSinceStartup - prevTime;
			colorCurrent.a += deltaTime / timeFade;
			imageFade.color = colorCurrent;
			
			// Mirrors the fade in, stopping just above 0.99 with the image left enabled to cover
			// the screen.
			if (colorCurrent.a > 0.99f)
			{
				break;
			}
			
			prevTime = Time.realtimeSinceStartup;
			yield return null;
		}

		yield return new WaitForSeconds(0.1f);

		colorCurrent.a = 1.0f;

		onFading = false;
	}
}
