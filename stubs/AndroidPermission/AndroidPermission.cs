// Stand-in for the Android runtime-permission plug-in: every permission is granted; a check answers at once, a request on the next frame.
// With the environment variable ANDROID_PERMISSION_DENIED=1 the device's user refuses: a check answers not yet granted
// (OnCheckNonExplainAction) and a request answers denied.
using System;
using UnityEngine;

public class CheckEventArgs : EventArgs
{
	public string permission { get; private set; }

	public CheckEventArgs(string permission) { this.permission = permission; }
}

public class ErrorEventArgs : EventArgs
{
	public string permission { get; private set; }

	public ErrorEventArgs(string permission) { this.permission = permission; }
}

public class ResultEventArgs : EventArgs
{
	public int requestCode { get; private set; }
	public string[] granted { get; private set; }
	public string[] denined { get; private set; }

	public ResultEventArgs(int requestCode, string[] granted, string[] denined)
	{
		this.requestCode = requestCode;
		this.granted = granted;
		this.denined = denined;
	}
}

public class AndroidPermission
{
	public Action<CheckEventArgs> OnCheckExplainAction;
	public Action<CheckEventArgs> OnCheckNonExplainAction;
	public Action<CheckEventArgs> OnCheckAlreadyAction;
	public Action<ErrorEventArgs> OnCheckFailedAction;
	public Action<ResultEventArgs> OnResultAction;

	public void Init() { Debug.Log("AndroidPermission: Init"); }

	static bool Denied { get { return Environment.GetEnvironmentVariable("ANDROID_PERMISSION_DENIED") == "1"; } }

	/// <summary>Every permission is already granted here, unless the user refuses.</summary>
	public void CheckPermission(string permission, int requestCode)
	{
		Debug.Log("AndroidPermission: CheckPermission " + permission + (Denied ? " -> not granted" : " -> granted"));
		Action<CheckEventArgs> answer = Denied ? OnCheckNonExplainAction : OnCheckAlreadyAction;
		if (answer != null) answer(new CheckEventArgs(permission));
	}

	public void RequestPermission(string permission, int requestCode)
	{
		Debug.Log("AndroidPermission: RequestPermission " + permission);
		PluginRunner.NextFrame(() =>
		{
			string[] answered = { permission }, none = new string[0];
			if (OnResultAction != null) OnResultAction(Denied ? new ResultEventArgs(requestCode, none, answered) : new ResultEventArgs(requestCode, answered, none));
		});
	}

	/// <summary>The explanation dialog is accepted, then the permission is requested.</summary>
	public void ShowDialog(string permission, int requestCode, string title, string message)
	{
		Debug.Log("AndroidPermission: ShowDialog " + title + " / " + message);
		RequestPermission(permission, requestCode);
	}
}
