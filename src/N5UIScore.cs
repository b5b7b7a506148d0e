using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Pooled gold number that flies from a kill to the gold counter; on arrival it pays out through
/// EVENT_ADD_GOLD and goes back to the pool.
/// </summary>
public class N5UIScore : MonoBehaviour
{
	public Text textScore;

	public void FlyTo(int inAmount, Vector3 inFrom, Vector3 inTo, bool isBig, bool needGoldPlus, float inDuration)
	{
		if (textScore == null)
			textScore = GetComponentInChildren<Text>();
		if (textScore)
			textScore.text = "+" + inAmount.ToString();
		StopAllCoroutines();
		StartCoroutine(CoroutineFly(inAmount, inFrom, inTo, isBig, needGoldPlus, inDuration));
	}

	IEnumerator CoroutineFly(int inAmount, Vector3 inFrom, Vector3 inTo, bool isBig, bool needGoldPlus, float inDuration)
	{
		float scale = isBig ? 1.5f : 1f;
		float timeAccum = 0f;
		transform.position = inFrom;
		while (timeAccum < inDuration)
		{
			timeAccum += Time.deltaTime;
			float t = Mathf.Clamp01(timeAccum / inDuration);
			// Ease in: slow near the kill, fast into the counter.
			transform.position = Vector3.Lerp(inFrom, inTo, t * t);
			transform.localScale = Vector3.one * Mathf.Lerp(scale, scale * 0.6f, t);
			yield return null;
		}
		transform.localScale = Vector3.one;
		LsEventListener.Broadcast("EVENT_ADD_GOLD", inAmount, isBig, needGoldPlus);
		if (LsObjectPool.Static != null)
			LsObjectPool.Static.Return(gameObject);
		else
			gameObject.SetActive(false);
	}
}
