using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Pooled UI piece that flies to a target, calls back once with its parameter, then returns to
/// the pool.
/// </summary>
public class N5UIFlyto : MonoBehaviour
{
	public Text textFly;

	/// <summary>
	/// Target first, source second; inDuration in seconds, inEase the ease-out power (1 = linear).
	/// </summary>
	public void Fly(Vector3 inTo, Vector3 inFrom, float inDuration, float inEase, Action<int> onArrive, int inParam)
	{
		StopAllCoroutines();
		StartCoroutine(CoroutineFly(inTo, inFrom, inDuration, inEase, onArrive, inParam));
	}

	IEnumerator CoroutineFly(Vector3 inTo, Vector3 inFrom, float inDuration, float inEase, Action<int> onArrive, int inParam)
	{
		float timeAccum = 0f;
		transform.position = inFrom;
		while (timeAccum < inDuration)
		{
			timeAccum += Time.deltaTime;
			float t = Mathf.Clamp01(timeAccum / inDuration);
			transform.position = Vector3.Lerp(inFrom, inTo, 1f - Mathf.Pow(1f - t, Mathf.Max(1f, inEase)));
			yield return null;
		}
		transform.position = inTo;
		if (onArrive != null)
			onArrive(inParam);
		if (LsObjectPool.Static != null)
			LsObjectPool.Static.Return(gameObject);
		else
			gameObject.SetActive(false);
	}
}
