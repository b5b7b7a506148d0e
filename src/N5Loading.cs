/*
 * Runs the loading screen: it shows a logo for the selected language, waits for game data to load
 * while progress events fill a bar, then loads the next scene through N5SceneManager. Events can
 * raise an update prompt or a deactivation screen, and either one holds back the scene load while
 * it stays active.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class N5Loading : MonoBehaviour
{
    public Image imageLoading;
    public Image imageLogo;
    public Image imageLogoKor;

    public GameObject canvasUpdate;

    public GameObject canvasDeactive;

    public Text textUpdateTitle;
    public Text textUpdateDesc;

    void Awake()
    {
        // The handler methods below carry the event names; RemoveListener in OnDestroy undoes all
        // three registrations.
        LsEventListener.AddListener("EVENT_LOADING_PROGRESS", this);
        LsEventListener.AddListener("EVENT_UPDATE_APP", this);
        LsEventListener.AddListener("EVENT_DEACTIVE_APP", this);

    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);

    }

    // Use this for initialization
    IEnumerator Start()
    {
        this.imageLogo.gameObject.SetActive(false);
        this.imageLogoKor.gameObject.SetActive(false);

        if (N5Data.Static.languageSelected == SystemLanguage.Korean)
        {
            this.imageLogoKor.gameObject.SetActive(true);
        }
        else
        {
            this.imageLogo.gameObject.SetActive(true);
        }

        yield return StartCoroutine(N5Data.Static.LoadGameData());

        // Holds the scene load while the deactivation screen shows; that screen's button quits the
        // app.
        while (canvasDeactive.activeSelf)
        {
            yield return null;
        }
        // Then waits until the update prompt is closed by either of its buttons.
        while (canvasUpdate.activeSelf)
        {
            yield return null;
        }

        N5SceneManager.Static.Load();

        yield return null;
    }

    void EVENT_LOADING_PROGRESS( float inProgress )
    {
        this.imageLoading.fillAmount = inProgress;
    }

    void EVENT_UPDATE_APP( )
    {
        canvasUpdate.SetActive(true);
    }

    void EVENT_DEACTIVE_APP()
    {
        canvasDeactive.SetActive(true);
    }

    public void ON_CLICK_UPDATE_YES()
    {
        // Opens the app's store page and closes the prompt, which lets Start continue to the scene
        // load.
        string appId = "com.pelvovel.p007";
        Application.OpenURL( "market://details?id=" + appId );

        this.canvasUpdate.SetActive(false);
    }

    public void ON_CLICK_UPDATE_NO()
    {

        this.canvasUpdate.SetActive(false);
    }

    public void ON_CLICK_DEACTIVE_APP()
    {
        Application.Quit();
    }
}
