using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class N5Application : MonoBehaviour
{
    public const int APP_SCREEN_WIDTH = 720;
    public const int APP_SCREEN_HEIGHT = 1280;

    public static N5Application Static;
    bool clearedPlayerPref = false;
    public GameSaveData saveData { get; set; }

    public static Vector2 ScreenRatioInEditor()
    {
        return new Vector2(Screen.width / (float)APP_SCREEN_WIDTH, Screen.height / (float)APP_SCREEN_HEIGHT);
    }

    void Awake()
    {
        Application.targetFrameRate = 60;

        EncryptedPlayerPrefs.keys = new string[] {
            "KEY_PLACEHOLDER_1",
            "KEY_PLACEHOLDER_2",
            "KEY_PLACEHOLDER_3",
            "KEY_PLACEHOLDER_4",
            "KEY_PLACEHOLDER_5",
            "KEY_PLACEHOLDER_6",
            "KEY_PLACEHOLDER_7"
        };

        Screen.SetResolution(APP_SCREEN_WIDTH, APP_SCREEN_HEIGHT, true);

        Static = this;

        // Language
        int language = PlayerPrefs.GetInt("LANGUAGE", -1);
        if (language < 0)
        {
            if (Application.systemLanguage == SystemLanguage.Korean)
                N5Data.Static.languageSelected = SystemLanguage.Korean;
            else if (Application.systemLanguage == SystemLanguage.Spanish)
                N5Data.Static.languageSelected = SystemLanguage.Spanish;
            else if (Application.systemLanguage == SystemLanguage.Chinese)
                N5Data.Static.languageSelected = SystemLanguage.Chinese;
            else if (Application.systemLanguage == SystemLanguage.Japanese)
                N5Data.Static.languageSelected = SystemLanguage.Japanese;
            else if (Application.systemLanguage == SystemLanguage.French)
                N5Data.Static.languageSelected = SystemLanguage.French;
            else if (Application.systemLanguage == SystemLanguage.Italian)
                N5Data.Static.languageSelected = SystemLanguage.Italian;
            else if (Application.systemLanguage == SystemLanguage.German)
                N5Data.Static.languageSelected = SystemLanguage.German;
            else if (Application.systemLanguage == SystemLanguage.Portuguese)
                N5Data.Static.languageSelected = SystemLanguage.Portuguese;
            else if (Application.systemLanguage == SystemLanguage.Turkish)
                N5Data.Static.languageSelected = SystemLanguage.Turkish;
            else
                N5Data.Static.languageSelected = SystemLanguage.English;
            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
        }
        else
            N5Data.Static.languageSelected = (SystemLanguage)language;

        saveData = new GameSaveData();
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (!clearedPlayerPref)
        {
            Save();
        }

        Static = null;
    }

    IEnumerator Start()
    {
#if UNITY_5_3_OR_NEWER
        Debug.Log("Current Unity version is UNITY_5_3_OR_NEWER");
#endif
        Load(null);

        LoadGaemeRecent();

        yield return new WaitForSeconds(1.0f);

        FB.Init(FBInitCallback, null);
    }

    void OnApplicationPause(bool pauseStatus)
    {
    }

    protected void FBInitCallback()
    {
        FB.ActivateApp();
        Debug.Log("FB.Init() completed.");
    }

    protected void HandleResult(IResult result)
    {
        if (result == null)
        {
            Debug.LogError("Null Response\n");
            return;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("Error - Check log for details - " + result.Error);
        }
        else if (result.Cancelled)
        {
            Debug.LogError("Cancelled - Check log for details - " + result.RawResult);
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            Debug.LogError("Success - check log for details - " + result.RawResult);
        }
        else
        {
            // Share succeeded without postID
            Debug.LogError("Empty Response");
        }
    }

    void Update()
    {
    }

    public void Save()
    {
        saveData.SaveToPlayerPrefs();
    }
    
    public void BackupToCloud()
    {
        if (LsGPGS.Static && LsGPGS.Static.isLogined && Application.internetReachability != NetworkReachability.NotReachable)
        {
            byte[] byteArraySaveData = System.Text.Encoding.Default.GetBytes(saveData.DataToString());

            if (LsGPGS.Static && LsGPGS.Static.isLogined)
                LsGPGS.Static.SavedGame("N05_savedata", byteArraySaveData, delegateGameSave);
        }
        else
        {
            delegateGameSave(false);
        }
    }

    IEnumerator CoroutineBackupIOS()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3.5f));
    }

    public void RestoreFromCloud()
    {
        if (LsGPGS.Static && LsGPGS.Static.isLogined && Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (LsGPGS.Static && LsGPGS.Static.isLogined)
                LsGPGS.Static.OpenGame("N05_savedata", delegateGameLoad);
        }
        else
        {
            delegateGameLoad(null);
        }
    }

    IEnumerator CoroutineRestoreIOS()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3.5f));
    }

    public void SaveGameRecent()
    {
        saveData.SaveGameRecent();
    }

    public void delegateGameSave(bool success)
    {
        Debug.LogWarning("delegateGameSave - Success - " + success);
        LsEventListener.Broadcast("EVENT_BACKUP_SAVE", success);
    }

    public void Load(Action<GameSaveData> inCallback)
    {
        saveData.LoadFromPlayerPrefs();

        if (inCallback != null)
            inCallback(saveData);
    }
    
    public void LoadGaemeRecent()
    {
        saveData.LoadGameRecent();
    }

    public void delegateGameLoad(byte[] arrayData)
    {
        if (arrayData != null)
        {
            string jsonString = System.Text.Encoding.Default.GetString(arrayData);
            bool success = saveData.StringToData(jsonString);
            LsEventListener.Broadcast("EVENT_BACKUP_LOAD", success);
        }
        else
        {
            Debug.LogWarning("delegateGameLoad - Fail");
            LsEventListener.Broadcast("EVENT_BACKUP_LOAD", false);
        }
    }

    public IEnumerator WaitforSecondUnscaled(float inTime)
    {
        float timeAccum = 0;
        while(timeAccum < inTime)
        {
            timeAccum += Time.unscaledDeltaTime;
            yield return null;
        }
    }

    public bool IsDoneTip()
    {
        return saveData.doneTip > 0;
    }

    public void DoneTip()
    {
        saveData.doneTip++;
        Save();
    }
    
    bool onSlowTime;
    public void SlowTime(float inDuration, float inTimeScale)
    {
        if(!onSlowTime)
            StartCoroutine(CoroutineSlowTime(inDuration, inTimeScale));
    }

    public IEnumerator CoroutineSlowTime(float inDuration, float inTimeScale)
    {
        onSlowTime = true;

        float timeScaleOld = Time.timeScale;
        Time.timeScale = inTimeScale;

        float timeStart = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - timeStart < inDuration)
        {
            yield return null;
        }
        Time.timeScale = timeScaleOld < 1 ? 1 : timeScaleOld;

        onSlowTime = false;
    }
    public bool CanUseMetho()
    {
        return saveData.guideUseMethoDisplay >= N5Config.Static.displayMethoUseGuideCount || N5Inven.Static.princessLevel > 3;
    }
    public bool CanUseSpear()
    {
        return saveData.guideUseSpearDisplay >= N5Config.Static.displaySpearUseGuideCount || N5Inven.Static.princessLevel > 1;
    }
    public bool CanManageKnight()
    {
        return saveData.guideKnightManageRemoveDisplay >= N5Config.Static.displayKnightManageGuideCount;
    }
    public bool CanUseManageKnight()
    {
        return saveData.guideUseKnightManageDisplay >= N5Config.Static.displayKnightManageUseGuideCount || N5Inven.Static.princessLevel > 1;
    }
}
