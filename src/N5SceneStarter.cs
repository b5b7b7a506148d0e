/*
 * Bootstraps each scene: creates the global object when none exists, can wipe saved player prefs,
 * then removes itself.
 */
using UnityEngine;

public class N5SceneStarter : MonoBehaviour
{
	public bool clearPlayerPref = false;
	public GameObject	prefabGlobal;
	public UnityEngine.UI.Text	textClearPrefabWarning;

	void Awake()
	{
		// Only the first scene that finds no application instance creates the global prefab, so
		// later scenes reuse it.
		if (!N5Application.Static)
		{
			GameObject go = GameObject.Instantiate(prefabGlobal);
			go.name = "01.Global";
		}

		if (clearPlayerPref)
		{
			if (textClearPrefabWarning)
			{
				textClearPrefabWarning.gameObject.SetActive(true);
			}
			// Deletes every saved preference, including sound settings and save data, each time
			// this flag is set.
			PlayerPrefs.DeleteAll();
			Debug.LogError("clearPlayerPref is on.. will delete player pref Data..");
		}

		Destroy(this.gameObject);
	}
}
