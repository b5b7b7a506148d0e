using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Pooled "+123" / "-5" number: the caller fills textDigit, StartEffect pops it, floats it up,
/// fades it and hands it back to the pool. Runs on real time, so it also plays while paused.
/// </summary>
public class N5UIDigitEffect : MonoBehaviour
{
	/// <summary>
	/// A gold amount waiting to be shown beside the gold counter.
	/// </summary>
	public class AddGoldData
	{
		public bool isBig;
		public int goldAmount;

		public AddGoldData(bool inIsBig, int inGoldAmount)
		{
			isBig = inIsBig;
			goldAmount = inGoldAmount;
		}
	}

	public Text textDigit;
	public float duration = 0.8f;
	public float riseHeight = 40f;

	public void StartEffect(bool isBig)
	{
		StopCoroutine("CoroutineEffect");
		StartCoroutine("CoroutineEffect", isBig);
	}

	IEnumerator CoroutineEffect(bool isBig)
	{
		Color color = textDigit.color;
		color.a = 1f;
		textDigit.color = color;
		textDigit.enabled = true;

		// A sibling TweenPosition (set by the prefab, maybe shifted by the caller) moves it; else
		// it rises by itself.
		TweenPosition twPos = GetComponent<TweenPosition>();
		if (twPos)
		{
			twPos.ResetToBeginning();
			twPos.PlayForward();
		}
		Vector3 startPos = transform.localPosition;
		float startScale = isBig ? 1.8f : 1.3f;
		float timeStart = Time.realtimeSinceStartup;
		float t = 0f;
		while (t < 1f)
		{
			t = Mathf.Clamp01((Time.realtimeSinceStartup - timeStart) / duration);
			transform.localScale = Vector3.one * Mathf.Lerp(startScale, 1f, Mathf.Min(1f, t * 3f));
			if (!twPos)
				transform.localPosition = startPos + Vector3.up * riseHeight * t;
			color.a = t < 0.6f ? 1f : 1f - (t - 0.6f) / 0.4f;
			textDigit.color = color;
			yield return null;
		}
		transform.localScale = Vector3.one;
		color.a = 1f;
		textDigit.color = color;
		if (LsObjectPool.Static != null)
			LsObjectPool.Static.Return(gameObject);
		else
			gameObject.SetActive(false);
	}
}
