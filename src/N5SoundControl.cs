/*
 * Switches this object's AudioSource on or off to follow the effect-sound setting and its
 * broadcast pause event.
 */
using UnityEngine;

public class N5SoundControl : MonoBehaviour
{
	private AudioSource		audioSource;
	private bool			isPaused = false;

	void Awake()
	{
		LsEventListener.AddListener("EVENT_FX_SOUND_PAUSE", this);
	}
	
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}
	
	/// <summary>
	/// Reapplies the current setting on every enable, so a source enabled while effects were off is
	/// turned back off.
	/// </summary>
	void OnEnable()
	{
		if (N5SoundManager.Static)
		{
			bool		isSoundEnable = N5SoundManager.Static.IsEnableEffect();
			AudioSource	
					myAudioSource = gameObject.GetComponent<AudioSource>();
			
			myAudioSource.enabled = isSoundEnable;
		}
	}

	void EVENT_FX_SOUND_PAUSE(bool isPause)
	{
		// The component is looked up on each event, so a source added after Awake is still found.
		audioSource	= this.gameObject.gameObject.GetComponent<AudioSource>();
		if (audioSource)
		{
			audioSource.enabled = !isPause;
		}
	}
}
