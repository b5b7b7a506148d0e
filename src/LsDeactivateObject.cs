/*
 * Turns its GameObject off deactivateDelay seconds after every enable. Stopping the coroutine by
 * name first restarts the timer on each re-enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class LsDeactivateObject : MonoBehaviour
{
    public float deactivateDelay = 1.0f;

    void OnEnable()
    {
        StopCoroutine("CoroutineDeactivate");
        StartCoroutine("CoroutineDeactivate");
    }

    IEnumerator CoroutineDeactivate()
    {
        yield return new WaitForSeconds(deactivateDelay);
        gameObject.SetActive(false);
    }
}
