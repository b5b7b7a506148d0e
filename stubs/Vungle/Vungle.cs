// Stand-in for the Vungle Unity plug-in: reports an ad playable after init; a played ad finishes as a completed view on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs : EventArgs
{
	public bool IsCompletedView { get; set; }
}

public static class Vungle
{
	static bool initialized, playing;

	public static event Action<bool> adPlayableEvent;
	public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

	public static void init(string androidAppId, string iosAppId, string winAppId)
	{
		initialized = true;
		playing = false;
		Debug.Log("Vungle: init " + androidAppId);
		PluginRunner.NextFrame(() => { if (adPlayableEvent != null) adPlayableEvent(true); });
	}

	public static bool isAdvertAvailable() { return initialized && !playing; }

	public static void playAdWithOptions(Dictionary<string, object> options)
	{
		if (!isAdvertAvailable()) return;
		playing = true;
		Debug.Log("Vungle: playAd incentivized=" + (options != null && options.ContainsKey("incentivized") ? options["incentivized"] : false));
		PluginRunner.NextFrame(() =>
		{
			playing = false;
			Debug.Log("Vungle: ad finished");
			if (onAdFinishedEvent != null) onAdFinishedEvent(new AdFinishedEventArgs { IsCompletedView = true });
		});
	}
}
