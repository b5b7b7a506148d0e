// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are logged, not sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("Analytics: " + customEventName + " {" + data + "}");
			// Always Ok here; Unity Analytics sends rather than logs.
			return AnalyticsResult.Ok;
		}
	}
}
