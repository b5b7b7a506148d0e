// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init calls back at once; app events and purchases are logged, not sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			Debug.Log("FB: Init");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("FB: ActivateApp"); }

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			string data = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			Debug.Log("FB: LogPurchase " + logPurchase + " " + currency + " {" + data + "}");
		}
	}
}
