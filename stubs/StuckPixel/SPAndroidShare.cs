// Stand-in for the StuckPixel Android share plug-in: permission is held; sharing is logged.
using UnityEngine;

namespace StuckPixel
{
	public static class SPAndroidShare
	{
		public static bool CheckPermissions() { return true; }

		public static void AskPermission() { Debug.Log("SPAndroidShare: AskPermission"); }

		public static void ShareScreenBytes(string subject, string text, bool chooser, bool deleteAfter)
		{
			Debug.Log("SPAndroidShare: ShareScreenBytes \"" + subject + "\" \"" + text + "\"");
		}
	}
}
