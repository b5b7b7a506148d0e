/*
 * Records the real time since startup at which this object woke, for other code to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class LsObjectLastAccessTime : MonoBehaviour {

    public float lastAccessTime;

    // Use this for initialization
    void Awake () {
        lastAccessTime = Time.realtimeSinceStartup;
	}
}
