/*
 * A MonoBehaviour whose only state is a debugMode flag, off by default.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using SimpleJSON;
using IapResponse;



public class Iap1Store : MonoBehaviour
{
	public bool debugMode = false;
}
