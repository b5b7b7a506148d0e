/*
 * Global sound player: it creates one AudioSource per configured clip, looping for music and
 * one-shot for effects, and plays them on broadcast events. The enum value of SOUND_FX or
 * SOUND_BGM is used directly as the array index, so clip order in the inspector must match enum
 * order. Music and effect switches are saved to player prefs and read back in Awake, with both on
 * by default. Turning effects off also broadcasts a pause event to every N5SoundControl.
 */
using UnityEngine;

public class N5SoundManager : MonoBehaviour
{
	public static N5SoundManager Static = null;

	public AudioClip[] arrayBGM;
	public AudioClip[] arrayFx;

	private AudioSource[] arrayComponentBGM;
	private AudioSource[] arrayComponentFx;

	bool	enableEffect = true;
	bool	enableMusic = true;

	public bool IsEnableMusic()
	{
		return enableMusic;
	}
	
	public bool IsEnableEffect()
	{
		return enableEffect;
	}

	public void EnableMusic(bool inEnable)
	{
		enableMusic = inEnable;
		PlayerPrefs.SetInt("ENABLE_MUSIC", enableMusic ? 1 : 0);

		// Music sources are paused, not stopped, so turning music back on resumes each track where
		// it was.
		foreach (var aAudio in arrayComponentBGM)
		{
			if (enableMusic)
			{
				aAudio.UnPause();
			}
			else
			{
				aAudio.Pause();
			}
		}
	}

	public void EnableEffect(bool inEnable)
	{
		enableEffect = inEnable;
		PlayerPrefs.SetInt("ENABLE_EFFECT_SOUND", enableEffect ? 1 : 0);

		LsEventListener.Broadcast("EVENT_FX_SOUND_PAUSE", !inEnable);
	}

	void Awake()
	{
		Static = this;

		LsEventListener.AddListener("EVENT_PLAY_SOUND_FX", this);
		LsEventListener.AddListener("EVENT_PLAY_SOUND_BGM", this);
		LsEventListener.AddListener("EVENT_STOP_SOUND_BGM", this);

		arrayComponentBGM = new AudioSource[arrayBGM.Length];
		arrayComponentFx = new AudioSource[arrayFx.Length];

		// initialize audio source
		for (int iIndex = 0; iIndex < arrayComponentBGM.Length; iIndex++)
		{
			arrayComponentBGM[iIndex] = gameObject.AddComponent<AudioSource>();
			arrayComponentBGM[iIndex].clip = arrayBGM[iIndex];
			arrayComponentBGM[iIndex].loop = true;
			arrayComponentBGM[iIndex].playOnAwake = false;
		}

		for (int iIndex = 0; iIndex < arrayComponentFx.Length; iIndex++)
		{
			arrayComponentFx[iIndex] = gameObject.AddComponent<AudioSource>();
			arrayComponentFx[iIndex].clip = arrayFx[iIndex];
			arrayComponentFx[iIndex].loop = false;
			arrayComponentFx[iIndex].playOnAwake = false;
		}

		// A missing key defaults to 1, so a fresh install starts with music and effects on.
		enableMusic = 1 == PlayerPrefs.GetInt("ENABLE_MUSIC", 1) ? true : false;
		enableEffect = 1 == PlayerPrefs.GetInt("ENABLE_EFFECT_SOUND", 1) ? true : false;
		// Called to pause or unpause the new sources and broadcast the effect state to listeners.
		EnableMusic(enableMusic);
		EnableEffect(enableEffect);
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
		Static = null;
	}

	void EVENT_PLAY_SOUND_FX(SOUND_FX inFx)
	{
		if (enableEffect == false)
		{
			return;
		}

		if (inFx >= 0 && inFx < SOUND_FX.end)
		{
			// Stopping before playing restarts the effect from the beginning when it is already
			// sounding.
			arrayComponentFx[(int) inFx].Stop();
			arrayComponentFx[(int) inFx].Play();
		}
	}

	void EVENT_PLAY_SOUND_BGM(SOUND_BGM inBGM)
	{
		if (inBGM >= 0 && inBGM < SOUND_BGM.end)
		{
			arrayComponentBGM[(int) inBGM].Play();

			// The track is started and then paused while music is off, so enabling music later
			// resumes it through EnableMusic.
			if (enableMusic == false)
			{
				arrayComponentBGM[(int) inBGM].Pause();
			}
		}
	}

	void EVENT_STOP_SOUND_BGM(SOUND_BGM inBGM)
	{
		if (inBGM >= 0 && inBGM < SOUND_BGM.end)
		{
			arrayComponentBGM[(int) inBGM].Stop();
		}
	}
}
