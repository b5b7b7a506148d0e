/*
 * Each time the object is enabled, iTween shakes its rotation by 2.5 on every axis for 20 seconds.
 */
using UnityEngine;
using System.Collections;

public class LsITweenShake : MonoBehaviour {
    void OnEnable()
    {
        Hashtable hash = LsUtiliTween.AddHash_amount(null, new Vector3(2.5f,2.5f,2.5f));
        hash = LsUtiliTween.AddHash_time(hash, 20.0f);
        iTween.ShakeRotation(gameObject, hash);
    }
}
