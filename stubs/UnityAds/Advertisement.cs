// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialized; a shown ad finishes as watched on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool initialized, showing;

		public static void Initialize(string gameId, bool testMode)
		{
			initialized = true;
			showing = false;
			Debug.Log("UnityAds: Initialize " + gameId + " testMode=" + testMode);
		}

		/// <summary>An ad is ready whenever the SDK is initialized and not showing one.</summary>
		public static bool IsReady() { return initialized && !showing; }

		/// <summary>placementId null means the default placement.</summary>
		public static void Show(string placementId, ShowOptions options)
		{
			Action<ShowResult> callback = options != null ? options.resultCallback : null;
			if (!IsReady())
			{
				Debug.Log("UnityAds: Show failed, no ad ready");
				if (callback != null) callback(ShowResult.Failed);
				return;
			}
			showing = true;
			Debug.Log("UnityAds: Show " + (placementId ?? "default"));
			PluginRunner.NextFrame(() =>
			{
				showing = false;
				Debug.Log("UnityAds: Finished");
				if (callback != null) callback(ShowResult.Finished);
			});
		}
	}
}
