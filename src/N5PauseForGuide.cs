/*
 * Freezes game time while the guide object is active and restores it on disable.
 */
using UnityEngine;

public class N5PauseForGuide : MonoBehaviour
{
	float oldTimeScale = 1.0f;
	
	void OnEnable()
	{
		oldTimeScale = Time.timeScale;
		Time.timeScale = 0.0f;
	}
	
	void OnDisable()
	{
		// Restores at least normal speed: a saved scale of 0.5 comes back as 1.0, while 2.0 is
		// kept.
		Time.timeScale = oldTimeScale < 1.0f ? 1.0f : oldTimeScale;
	}
}
