/*
 * Turns its object 45 degrees about the up axis every rotateDelay seconds, in one direction picked
 * at random each time it is enabled.
 */
using UnityEngine;
using System.Collections;

public class N5RedirectControl : MonoBehaviour
{
	public float			rotateDelay = 2.5f	;

	void OnEnable()
	{
		// Stopping first keeps repeated enables from running two rotation loops at once.
		StopCoroutine("CoroutineRotate");
		StartCoroutine("CoroutineRotate");
	}
	
	IEnumerator CoroutineRotate()
	{
		float	rotateDirection = Random.Range(0, int.MaxValue) % 2 == 0 ? 1.0f : -1.0f;

		while (true)
		{
			yield return new WaitForSeconds( rotateDelay );
			// Each turn is animated over 0.2 seconds, so rotateDelay should stay above that to
			// avoid overlapping tweens.
			iTween.RotateAdd( gameObject, Vector3.up * 45.0f * rotateDirection, 0.2f);
		}
	}
}
