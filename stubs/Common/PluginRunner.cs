// Stand-in helper shared by the plug-in stand-ins (no outside library): runs an SDK's callback on the next frame, as the SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginRunner : MonoBehaviour
{
	static PluginRunner instance;
	readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

	/// <summary>Runs action in the Update of the frame after this one.</summary>
	internal static void NextFrame(Action action)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("PluginRunner");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<PluginRunner>();
		}
		instance.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	void Update()
	{
		int now = Time.frameCount;
		List<KeyValuePair<int, Action>> due = queue.FindAll(p => p.Key < now);
		queue.RemoveAll(p => p.Key < now);
		foreach (KeyValuePair<int, Action> p in due)
		{
			try { p.Value(); }
			catch (Exception e) { Debug.LogException(e); }
		}
	}
}
