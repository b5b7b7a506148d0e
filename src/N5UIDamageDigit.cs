using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Damage number above a block, added at run time onto an object with a Text. PlayTween shows
/// it at a world position, pops it (bigger and red for criticals), lifts it and hides it again.
/// </summary>
public class N5UIDamageDigit : MonoBehaviour
{
	public bool onActive { get; private set; }

	Text text;
	Color colorNormal;
	Vector3 scaleNormal;

	void Awake()
	{
		Init();
	}

	/// <summary>
	/// Runs once; the number stays hidden until it is played.
	/// </summary>
	void Init()
	{
		if (text)
			return;
		text = GetComponent<Text>();
		colorNormal = text.color;
		scaleNormal = transform.localScale;
		text.enabled = false;
	}

	public void PlayTween(int inDamage, Vector3 inPosition, float inDuration, bool isCritical)
	{
		Init();
		StopAllCoroutines();
		N5GameMaster.SetDigitWithScaling(inDamage, text);
		transform.position = inPosition;
		text.color = isCritical ? Color.red : colorNormal;
		text.enabled = true;
		onActive = true;
		StartCoroutine(CoroutinePlay(inPosition, Mathf.Max(0.01f, inDuration), isCritical ? 2f : 1.4f));
	}

	IEnumerator CoroutinePlay(Vector3 inPosition, float inDuration, float inPopScale)
	{
		// Pop down to normal size over inDuration, then rise and stay for half a second.
		float timeAccum = 0f;
		while (timeAccum < inDuration)
		{
			timeAccum += Time.deltaTime;
			transform.localScale = scaleNormal * Mathf.Lerp(inPopScale, 1f, timeAccum / inDuration);
			yield return null;
		}
		transform.localScale = scaleNormal;
		timeAccum = 0f;
		while (timeAccum < 0.5f)
		{
			timeAccum += Time.deltaTime;
			transform.position = inPosition + Vector3.up * timeAccum;
			yield return null;
		}
		Stop();
	}

	void OnDisable()
	{
		Stop();
	}

	void Stop()
	{
		if (text)
		{
			text.enabled = false;
			text.color = colorNormal;
		}
		transform.localScale = scaleNormal;
		onActive = false;
	}
}
