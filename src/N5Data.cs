/*
 * Central data access point for the game, reached through the static Static reference that Awake
 * sets and OnDestroy clears. Awake builds the CSV-backed tables for stages, upgrades, levels,
 * language strings, knights, bosses and pets. LoadGameData later fetches the remote configuration
 * and its cross-promotion image. Most public methods read one table cell and convert it, while the
 * knight power and skill helpers add a percent bonus from the upgrade table, found through the
 * knight's Upgrade column. The popup methods show event, new-arrival and cross-promotion panels,
 * driven by flags from the remote configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class N5Data : MonoBehaviour
{
    public static N5Data Static = null;

    N5DataConfig dataConfig;
    N5CSVParserStage dataStageTable;
    /// <summary>
    /// The last stage row GetStageDataFrom found; it is returned in place of a stage number the
    /// table has no row for, and stays null until the first successful lookup.
    /// </summary>
    N5CSVParserStage.Data dataStageTableRecent;
    N5CSVParserLevel dataLevelTable;
    N5CSVParserLanguage dataLanguage;
    /// <summary>
    /// Selects the language column that GetString reads, the suffix of the event popup image name
    /// and the suffix returned by nationPostfix; defaults to English.
    /// </summary>
    public SystemLanguage languageSelected = SystemLanguage.English;
    N5CSVParserKnight dataKnightTable;
    N5CSVParserBoss dataBossTable;
    N5CSVParserPet dataPetTable;
    N5CSVParserUpgrade dataUpgradeTable;

    /// <summary>
    /// Static is set before anything else so later callers such as N5DataConfig.ReadGameData can
    /// reach this instance. The stage table's Load is an iterator run as a coroutine, so it
    /// finishes over later frames, while every other table loads synchronously before Awake
    /// returns.
    /// </summary>
    void Awake()
    {
        Static = this;

        dataConfig = new N5DataConfig();

        dataStageTable = new N5CSVParserStage();
        StartCoroutine(dataStageTable.Load());

        dataUpgradeTable = new N5CSVParserUpgrade();
        dataUpgradeTable.Load();

        dataLevelTable = new N5CSVParserLevel();
        dataLevelTable.Load();

        dataLanguage = new N5CSVParserLanguage();
        dataLanguage.Load();

        dataKnightTable = new N5CSVParserKnight();
        dataKnightTable.Load();

        dataBossTable = new N5CSVParserBoss();
        dataBossTable.Load();

        dataPetTable = new N5CSVParserPet();
        dataPetTable.Load();
    }

    void OnDestroy()
    {
        // Clears the singleton so nothing reaches a destroyed instance through Static.
        Static = null;
    }

    /// <summary>
    /// Does nothing unless the remote config enables the event popup. The popup is activated right
    /// after the download coroutine starts, and CoroutinePopupImage hides it again if the image
    /// times out or fails.
    /// </summary>
    public void PopupEvent(RawImage targetImage, GameObject objectPopup)
    {
        if (dataConfig.isActivePopup)
        {
            string URL = Static.dataConfig.popupImageURL + Static.languageSelected.ToString();
            this.StartCoroutine(this.CoroutinePopupImage(targetImage, URL, objectPopup));
            objectPopup.SetActive(true);
        }
    }

    /// <summary>
    /// Hides every new-arrival panel, then checks the three configured popups in the order 03, 02,
    /// 01, mapped to array slots 2, 1 and 0, so the array needs at least three entries. A popup is
    /// shown when its config flag is on and its saved opt-out time is missing or more than 24 hours
    /// (86400 seconds) old. Each popup that is shown registers its own close handler and makes sure
    /// the root object is active.
    /// </summary>
    public void PopupNewArrive(GameObject objectNewArrivePopupRoot, GameObject[] arrayNewArrivePopup)
    {
        bool isActive = false;
        string textLastTime = null;
        
        foreach (GameObject newArrivePopup in arrayNewArrivePopup)
        {
            newArrivePopup.SetActive(false);
        }
        
        isActive = Static.dataConfig.isActiveNewArrive03;
        textLastTime = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS03", null);
        if (!string.IsNullOrEmpty(textLastTime))
        {
            DateTime lastTime = DateTime.Parse(textLastTime);
            TimeSpan timeSpan = DateTime.Now - lastTime;
            // Example: a stored time 30 hours ago gives 108000 s, which is above 86400, so the
            // flag survives; a time 2 hours ago gives 7200 s and clears it. The &= can never turn
            // a disabled flag on.
            isActive &= (timeSpan.TotalSeconds > 24 * 60 * 60);

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS03" + " - " + timeSpan.TotalSeconds + "(" + 24 * 60 * 60 + ") - " + lastTime);
        }
        if (isActive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE03);
            arrayNewArrivePopup[2].SetActive(true);
            if (objectNewArrivePopupRoot.activeSelf == false)
            {
                objectNewArrivePopupRoot.SetActive(true);
            }
        }

        isActive = Static.dataConfig.isActiveNewArrive02;
        textLastTime = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS02", null);
        if (!string.IsNullOrEmpty(textLastTime))
        {
            DateTime lastTime = DateTime.Parse(textLastTime);
            TimeSpan timeSpan = DateTime.Now - lastTime;
            isActive &= (timeSpan.TotalSeconds > 24 * 60 * 60);

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS02" + " - " + timeSpan.TotalSeconds + "(" + 24 * 60 * 60 + ") - " + lastTime);
        }
        if (isActive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE02);
            arrayNewArrivePopup[1].SetActive(true);
            if (objectNewArrivePopupRoot.activeSelf == false)
            {
                objectNewArrivePopupRoot.SetActive(true);
            }
        }

        isActive = Static.dataConfig.isActiveNewArrive01;
        textLastTime = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", null);
        if (!string.IsNullOrEmpty(textLastTime))
        {
            DateTime lastTime = DateTime.Parse(textLastTime);
            TimeSpan timeSpan = DateTime.Now - lastTime;
            isActive &= (timeSpan.TotalSeconds > 24 * 60 * 60);

            Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS01" + " - " + timeSpan.TotalSeconds + "(" + 24 * 60 * 60 + ") - " + lastTime);
        }
        if (isActive)
        {
            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE01);
            arrayNewArrivePopup[0].SetActive(true);
            if (objectNewArrivePopupRoot.activeSelf == false)
            {
                objectNewArrivePopupRoot.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Builds the image address from popupImageURL, the language enum name and ".jpg", so English
    /// ends the address with "English.jpg". It waits at most 5 seconds of real time, which
    /// Time.timeScale does not slow, and on timeout it disposes the request and hides the popup.
    /// </summary>
    IEnumerator CoroutinePopupImage(RawImage targetImage, string imageURL, GameObject objectPopup)
    {
        string imagePath = Static.dataConfig.popupImageURL + Static.languageSelected.ToString() + ".jpg";
        
        float timeStart = Time.realtimeSinceStartup;
        WWW www = new WWW(imagePath);
        while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 5.0f)
            yield return null;
        if (!www.isDone)
        {
            www.Dispose();
            objectPopup.SetActive(false);
            yield break;
        }
        yield return www;

        // On success the texture is shown and the close handler for the event page is registered;
        // any error hides the popup. The request is disposed on both paths.
        if (string.IsNullOrEmpty(www.error))
        {
            targetImage.texture = www.texture;
            objectPopup.SetActive(true);

            N5SceneManager.Static.RegisterClose(N5GameMaster.Static.ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
        }
        else
        {
            objectPopup.SetActive(false);
        }
        www.Dispose();
    }

    /// <summary>
    /// Opens a separate event address when the app with the package name below is installed, and
    /// the general event address otherwise. Package detection goes through the Android API, so this
    /// path needs an Android player.
    /// </summary>
    public void GotoEventPage()
    {
        if (this.CheckPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL(dataConfig.eventFbTargetURL);
            
        }
        else
        {
            Application.OpenURL(dataConfig.eventTargetURL);
        }
    }

    /// <summary>
    /// True only when the cross promotion is enabled, its texture has finished downloading and the
    /// device reports some network reachability. PopupCross shows textureCross as it is, without
    /// checking these conditions itself.
    /// </summary>
    public bool IsValidCrossPopup()
    {
        return Static.dataConfig.isActiveCross && Static.dataConfig.textureCross != null && Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void PopupCross(RawImage targetImage, GameObject objectPopup)
    {
        targetImage.texture = Static.dataConfig.textureCross;
        objectPopup.SetActive(true);
    }

    public void GotoCrossPage()
    {
        Application.OpenURL(dataConfig.crossTargetURL);
    }

    /// <summary>
    /// Walks the installed packages through JNI. The current activity of UnityPlayer gives the
    /// PackageManager, getInstalledPackages(0) gives a Java list, and each entry's packageName is
    /// compared for an exact match. Each package wrapper is disposed right after its name is read,
    /// and the first match returns true.
    /// </summary>
    bool CheckPackageAppIsPresent(string package)
    {    
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");        
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject apps = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int count = apps.Call<int>("size");
        for (int i = 0; i < count; i++)
        {
            AndroidJavaObject app = apps.Call<AndroidJavaObject>("get", i);
            string packageNew = app.Get<string>("packageName");                        
            app.Dispose();
            if (packageNew.CompareTo(package) == 0)
            {
                return true;                
            }               
        }        
        return false;
    }


    /// <summary>
    /// Falls back to the last row found when the stage number has no row: asking for 5 and then for
    /// a missing 99 returns the row of 5 again. Each successful lookup updates that fallback.
    /// </summary>
    public N5CSVParserStage.Data GetStageDataFrom(int stageNo)
    {
        N5CSVParserStage.Data data = null;

        data = dataStageTable.GetData(stageNo);

        if (data == null)
        {
            data = dataStageTableRecent;
        }
        else
        {
            dataStageTableRecent = data;
        }

        return data;
    }
    
    /// <summary>
    /// The config load must finish first because DownloadCrossImage reads isActiveCross and
    /// crossImageURL, which the load fills in. The image download itself is started without waiting
    /// for it.
    /// </summary>
    public IEnumerator LoadGameData()
    {
        yield return this.StartCoroutine(this.dataConfig.Load());
        this.StartCoroutine(this.dataConfig.DownloadCrossImage());
    }

    public int GetFinalWaveNumber()
    {
        return dataStageTable.GetFinalWaveNumber();
    }

    /// <summary>
    /// Every wave query below reads the stage row of the wave's first stage from
    /// GetStartStageFromWave and returns a default when that row is missing: 1 here and in
    /// GetWaveReward, 0 for theme, type and bomb count, and null for the bomb prefab.
    /// </summary>
    public int GetStartSpawnCount(int waveNo)
    {
        int startCount = 1;

        int startStage = GetStartStageFromWave(waveNo);

        N5CSVParserStage.Data stageData = null;
        stageData = dataStageTable.GetData(startStage);
        if (stageData != null)
        {
            startCount = stageData.startSpawnCount;
        }
        return startCount;
    }

    public int GetWaveReward(int waveNo)
    {
        int reward = 1;

        int startStage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;
        stageData = dataStageTable.GetData(startStage);
        if (stageData != null)
        {
            reward = stageData.waveReward;
        }
        return reward;
    }

    public int GetWaveTheme(int waveNo)
    {
        int theme = 0;

        int startStage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;
        stageData = dataStageTable.GetData(startStage);
        if (stageData != null)
        {
            theme = stageData.theme;
        }
        return theme;
    }

    public N5CSVParserStage.Wave_Type GetWaveType(int waveNo)
    {
        int type = 0;

        int startStage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;
        stageData = dataStageTable.GetData(startStage);
        if (stageData != null)
        {
            type = stageData.type;
        }

        // The stored integer is cast without a range check, so a value that matches no Wave_Type
        // member still comes back as that number.
        return (N5CSVParserStage.Wave_Type)type;
    }

    public int GetBombCountByWave(int waveNo)
    {
        int count = 0;

        int startStage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;
        stageData = dataStageTable.GetData(startStage);
        if (stageData != null)
        {
            count = stageData.bombCount;
        }
        return count;
    }

    public string GetBombPrefabName(int waveNo)
    {
        string prefab = null;

        int startStage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data stageData = null;
        stageData = dataStageTable.GetData(startStage);
        if (stageData != null)
        {
            prefab = stageData.bombPrefab;
        }

        return prefab;
    }

    /// <summary>
    /// A wave's stages come from the stage table's wave list, and its first entry is taken as the
    /// start stage. An empty list is logged as an error before the indexing.
    /// </summary>
    public int GetStartStageFromWave(int waveNo)
    {
        List<int> Line = dataStageTable.GetWaveList(waveNo);

        if (Line.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }

        return Line[0];
    }


    /// <summary>
    /// Counts stages from the first to the last entry of the wave list, so [21, 22, 23, 24] gives
    /// 24 - 21 + 1 = 4. Any gaps between those entries are counted as well.
    /// </summary>
    public int GetWaveLength(int waveNo)
    {
        List<int> Line = dataStageTable.GetWaveList(waveNo);

        if (Line.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }

        return Line[Line.Count - 1] - Line[0] + 1;
    }

    /// <summary>
    /// A membership test against the wave's stage list, so unlike GetWaveLength it respects gaps.
    /// </summary>
    public bool IsThereStageInWave(int waveNo, int stageNo)
    {
        List<int> Line = dataStageTable.GetWaveList(waveNo);

        if (Line.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo + " - " + stageNo);
        }

        return Line.Contains(stageNo);
    }

    public N5DataConfig GetConfig()
    {
        return dataConfig;
    }

    /// <summary>
    /// The level table accessors return -1 when the cell is missing and otherwise parse it, so a
    /// non-numeric cell throws instead of returning -1. Experience is parsed as long and the other
    /// columns as int.
    /// </summary>
    public long GetExpFromLevelTable(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "exp");
        return v == null ? -1 : long.Parse(v); ;
    }

    public int GetHpFromLevelTable(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "HP");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetPowerFromLevelTable_Skill1(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "skill_1_Power");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetCostFromLevelTable_Skill1(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "skill_1_Cost");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetPowerFromLevelTable_Skill2(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "skill_2_Power");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetCostFromLevelTable_Skill2(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "skill_2_Cost");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetPowerFromLevelTable_Skill3(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "skill_3_Power");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetCostFromLevelTable_Skill3(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "skill_3_Cost");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetAdRewardLevelTable(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "ad_reward");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetMaxKnightLevelTable(int inLevel)
    {
        string v = dataLevelTable.GetString(inLevel, "Knight_Max");
        return v == null ? -1 : int.Parse(v); ;
    }

    public int GetUpgradeMax(int inId)
    {
        string v = dataUpgradeTable.GetString(inId, "max_upgrade");
        return v == null ? -1 : int.Parse(v); ;
    }

    /// <summary>
    /// Level 0 or below means no upgrade and gives 0 without a lookup. Otherwise the column is p_
    /// plus a two-digit level, so level 3 reads p_03; a missing cell gives -1.
    /// </summary>
    public int GetUpgradePower(int inId, int inLevel)
    {
        if (inLevel < 1)
        {
            return 0;
        }

        string v = dataUpgradeTable.GetString(inId, "p_" + inLevel.ToString("D2"));
        return v == null ? -1 : int.Parse(v);
    }

    /// <summary>
    /// The skill upgrade columns use the level without padding, so level 3 reads s1_p1_l3, unlike
    /// the two-digit p_ and cost_ columns.
    /// </summary>
    public int GetUpgradeSkillValue_P1(int inId, int inLevel)
    {
        if (inLevel < 1)
        {
            return 0;
        }
        
        string v = dataUpgradeTable.GetString(inId, "s1_p1_l" + string.Format("{0}", inLevel));
        return v == null ? -1 : int.Parse(v);
    }

    public int GetUpgradeSkillValue_P2(int inId, int inLevel)
    {
        if (inLevel < 1)
        {
            return 0;
        }

        string v = dataUpgradeTable.GetString(inId, "s1_p2_l" + string.Format("{0}", inLevel));
        return v == null ? -1 : int.Parse(v);
    }

    public int GetUpgradeSkillValue_P1_2(int inId, int inLevel)
    {
        if (inLevel < 1)
        {
            return 0;
        }

        string v = dataUpgradeTable.GetString(inId, "s2_p1_l" + string.Format("{0}", inLevel));
        return v == null ? -1 : int.Parse(v);
    }

    public int GetUpgradeSkillValue_P2_2(int inId, int inLevel)
    {
        if (inLevel < 1)
        {
            return 0;
        }

        string v = dataUpgradeTable.GetString(inId, "s2_p2_l" + string.Format("{0}", inLevel));
        return v == null ? -1 : int.Parse(v);
    }

    /// <summary>
    /// There is no level guard here, so level 0 looks up cost_00 and level 12 reads cost_12.
    /// </summary>
    public int GetUpgradeCost(int inId, int inLevel)
    {
        string v = dataUpgradeTable.GetString(inId, "cost_" + inLevel.ToString("D2"));
        return v == null ? -1 : int.Parse(v);
    }

    /// <summary>
    /// Looks up the string id in the column named after the selected language enum, so English
    /// reads the English column.
    /// </summary>
    public string GetString(int inID)
    {
        return dataLanguage.GetString(inID, languageSelected.ToString());
    }

    /// <summary>
    /// The table string is used as a composite format, so its {0}, {1} and further placeholders are
    /// filled from args.
    /// </summary>
    public string GetString(int inID, params object[] args)
    {
        return string.Format(GetString(inID), args);
    }

    /// <summary>
    /// Shows the base value at level 0 plus the upgrade gain at inLevel: a base of 40 and 46 at
    /// that level give "40(+6)". A zero or negative gain shows the base alone. The _2 variants
    /// below do the same for the other skill values.
    /// </summary>
    public string GetStringWithSkillValue1(int knightId, int inLevel)
    {
        int firstValue = GetSkillValue1(knightId, 0);
        int power = GetSkillValue1(knightId, inLevel);
        int deltaPower = power - firstValue;
        if (deltaPower > 0)
        {
            return firstValue.ToString() + "(+" + deltaPower + ")";
        }
        else
        {
            return firstValue.ToString();
        }
    }

    public string GetStringWithSkillValue2(int knightId, int inLevel)
    {
        int firstValue = GetSkillValue2(knightId, 0);
        int power = GetSkillValue2(knightId, inLevel);
        int deltaPower = power - firstValue;
        if (deltaPower > 0)
        {
            return firstValue.ToString() + "(+" + deltaPower + ")";
        }
        else
        {
            return firstValue.ToString();
        }
    }

    public string GetStringWithSkillValue1_2(int knightId, int inLevel)
    {
        int firstValue = GetSkillValue1_2(knightId, 0);
        int power = GetSkillValue1_2(knightId, inLevel);
        int deltaPower = power - firstValue;
        if (deltaPower > 0)
        {
            return firstValue.ToString() + "(+" + deltaPower + ")";
        }
        else
        {
            return firstValue.ToString();
        }
    }

    public string GetStringWithSkillValue2_2(int knightId, int inLevel)
    {
        int firstValue = GetSkillValue2_2(knightId, 0);
        int power = GetSkillValue2_2(knightId, inLevel);
        int deltaPower = power - firstValue;
        if (deltaPower > 0)
        {
            return firstValue.ToString() + "(+" + deltaPower + ")";
        }
        else
        {
            return firstValue.ToString();
        }
    }

    public List<string> GetKeyColumnListFromKnightTable()
    {
        return dataKnightTable.GetKeyColumnList();
    }

    public string GetPrefabFromKnightTable(int inID)
    {
        return dataKnightTable.GetString(inID, "Prefabs");
    }

    public int GetPowerFromKnightTable(int inID)
    {
        // Parsed without a try/catch, so a missing or non-numeric Power cell throws to the caller.
        return int.Parse(dataKnightTable.GetString(inID, "Power"));
    }

    /// <summary>
    /// Adds the upgrade percent to the base power: a base of 200 with a 15 percent upgrade gives
    /// 200 + RoundToInt(15 * 200 * 0.01) = 230. Level 0 or below gives the base, because
    /// GetUpgradePower returns 0 there.
    /// </summary>
    public int GetPowerFromKnightTable(int inID, int inLevel)
    {
        int result = 0;
        int commonPowerID = Static.GetUpgradeFromKnightTable(inID);

        int firstPower = GetPowerFromKnightTable(inID);
        result = firstPower + Mathf.RoundToInt(Static.GetUpgradePower(commonPowerID, inLevel) * firstPower * 0.01f);
        return result;
    }

    /// <summary>
    /// The gain over the unupgraded power, so the case above gives 230 - 200 = 30.
    /// </summary>
    public int GetDeltaPowerFromKnightTable(int inID, int inLevel)
    {
        return GetPowerFromKnightTable(inID, inLevel) - GetPowerFromKnightTable(inID, 0);
    }

    public int GetUpgradeFromKnightTable(int inID)
    {
        return int.Parse(dataKnightTable.GetString(inID, "Upgrade"));
    }

    public string GetIconFromKnightTable(int inID)
    {
        return dataKnightTable.GetString(inID, "icon");
    }

    /// <summary>
    /// This and the similar guarded knight accessors catch any lookup or parse exception, log the
    /// id and return -1.
    /// </summary>
    public int GetColorIDFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Color"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetPriceTypeGoldFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Type"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetPriceGoldFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Gold"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetReqLevelFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "req_level"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetReqLevelFromKnightTable2(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "req_level2"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    /// <summary>
    /// Scans every key of the knight table and keeps those whose Type cell equals inType exactly;
    /// string == is an ordinal, case-sensitive comparison.
    /// </summary>
    public List<string> GetKnightListFromType(string inType)
    {
        List<string> source = this.GetKeyColumnListFromKnightTable();
        List<string> result = new List<string>();
        foreach (string key in source)
        {
            string strType = dataKnightTable.GetString(key, "Type");
            if (inType == strType)
            {
                result.Add(key);
            }
        }

        return result;
    }

    public bool IsTypeFromKnightTable(string inType, int inID)
    {
        string strType = dataKnightTable.GetString(inID, "Type");
        return (inType == strType);
    }

    /// <summary>
    /// Shared parser for knight columns given by name. On failure it logs the id and returns -1,
    /// which GetSkillDesc and GetSkillDescRate treat as no skill because they test for values below
    /// 1.
    /// </summary>
    int GetSkillValue(int inID, string textSkillColumn)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, textSkillColumn));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillType(int inID)
    {
        return GetSkillValue(inID, "skill_type");
    }

    /// <summary>
    /// Adds an upgrade percent to the base skill value and rounds the bonus. The 0.001 pushes exact
    /// halves up, because RoundToInt sends a half to the even integer: a base of 50 with 5 percent
    /// gives 2.5, which becomes 3 here instead of 2.
    /// </summary>
    public int GetSkillValue1(int inID, int inLevel)
    {
        int result = 0;
        int commonPowerID = Static.GetUpgradeFromKnightTable(inID);

        int firstValue = GetSkillValue(inID, "skill_value1");
        result = firstValue + Mathf.RoundToInt(0.001f + Static.GetUpgradeSkillValue_P1(commonPowerID, inLevel) * firstValue * 0.01f);
        return result;
    }

    public int GetSkillValue2(int inID, int inLevel)
    {
        int result = 0;
        int commonPowerID = Static.GetUpgradeFromKnightTable(inID);

        int firstValue = GetSkillValue(inID, "skill_value2");
        result = firstValue + Mathf.RoundToInt(0.001f + Static.GetUpgradeSkillValue_P2(commonPowerID, inLevel) * firstValue * 0.01f);
        return result;
    }


    public int GetSkillType_2(int inID)
    {
        return GetSkillValue(inID, "skill_type_2");
    }

    /// <summary>
    /// There is no 0.001 nudge here, so exact halves round to even: a base of 50 with 5 percent
    /// adds 2, where GetSkillValue1 adds 3.
    /// </summary>
    public int GetSkillValue1_2(int inID, int inLevel)
    {
        int result = 0;
        int commonPowerID = Static.GetUpgradeFromKnightTable(inID);

        int firstValue = GetSkillValue(inID, "skill_value1_2");
        result = firstValue + Mathf.RoundToInt(Static.GetUpgradeSkillValue_P1_2(commonPowerID, inLevel) * firstValue * 0.01f);
        return result;
    }

    public int GetSkillValue2_2(int inID, int inLevel)
    {
        int result = 0;
        int commonPowerID = Static.GetUpgradeFromKnightTable(inID);

        int firstValue = GetSkillValue(inID, "skill_value2_2");
        result = firstValue + Mathf.RoundToInt(Static.GetUpgradeSkillValue_P2_2(commonPowerID, inLevel) * firstValue * 0.01f);
        return result;
    }


    public int GetNameFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "name"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillDescFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillDescFromKnightTable2(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text2"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    /// <summary>
    /// A missing or non-numeric display cell gives 0 silently, with no log.
    /// </summary>
    public int GetDisplayLevelKnight(int inID)
    {
        int level = 0;
        try
        {
            level = int.Parse(dataKnightTable.GetString(inID, "display"));
        }
        catch (Exception e)
        {
        }
        return level;
    }

    /// <summary>
    /// True only when the new cell parses to exactly 1; any failure gives false.
    /// </summary>
    public bool IsNewArriveKnight(int inID)
    {
        bool is_new = false;
        try
        {
            is_new = int.Parse(dataKnightTable.GetString(inID, "new")) == 1;
        }
        catch (Exception e)
        {
        }
        return is_new;
    }


    /// <summary>
    /// Sells for a tenth of the gold price, rounded and never below 1. A price of 250 gives 25,
    /// while a failed lookup (-1) rounds to 0 and is raised to 1.
    /// </summary>
    public int GetSellPriceGoldFromKnightTable(int inID)
    {
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGoldFromKnightTable(inID) * 0.1f), 1, int.MaxValue);
    }

    public int GetSellPriceGemFromKnightTable(int inID)
    {
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGemFromKnightTable(inID) * 0.1f), 1, int.MaxValue);
    }

    public int GetPriceGemFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Gem"));
        }
        catch (Exception e)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public Dictionary<int, float> GetKnightGC()
    {
        return dataKnightTable.GetKnightGC();
    }
    
    /// <summary>
    /// Draws a number in 0..9999 and walks the rate dictionary, adding each rate times 100
    /// (truncated) to a running total; the first knight whose total exceeds the draw is chosen.
    /// Rates are thus percents over 10000 slots: rates of 50, 30 and 20 give totals of 5000, 8000
    /// and 10000, so a draw of 6000 picks the second knight. Slot order follows the dictionary's
    /// enumeration order. When the rates add up to no more than the draw, 10001 is returned.
    /// </summary>
    public int ThrowKnightGC() // return knight id
    {
        int result = 10001;

        int rnd = UnityEngine.Random.Range(0, int.MaxValue) % 10000;

        Dictionary<int, float> KnightGC = dataKnightTable.GetKnightGC();
        
        int accumulate = 0;
        foreach (int key in KnightGC.Keys)
        {
            accumulate = (int)(KnightGC[key] * 100) + accumulate;
            if (rnd < accumulate)
            {
                result = key;
                break;
            }
        }
        
        return result;
    }


    /// <summary>
    /// Walks back from toStage to the nearest stage whose jump_gold is at least 1. If stages 5 and
    /// 4 have 0 and stage 3 has 30, asking for 5 returns 30. It returns 0 when toStage is below 1
    /// or no stage down to 1 has gold.
    /// </summary>
    public long CalculateGold(int toStage)
    {
        int gold = 0; 
        for(;gold < 1 && toStage >= 1;)
        {
            N5CSVParserStage.Data stageData = dataStageTable.GetData(toStage);
            gold = stageData.jump_gold;
            toStage = toStage - 1;
        }
        
        return gold;
    }

    public float GetAverageMobCountByStep(int inStage, int stepStage = 10)
    {
        return dataStageTable.AverageMobCountByStep(inStage, stepStage);
    }
    
    public N5CSVParserBoss.Data GetBossData(int inStage)
    {
        return dataBossTable.GetData(inStage);
    }

    /// <summary>
    /// A stage counts as a boss stage when the boss table has a row for it.
    /// </summary>
    public bool IsThereBossStage(int inStage)
    {
        N5CSVParserBoss.Data data = GetBossData(inStage);
        return (data != null);
    }
    

    //==================== 기사 관리 창 ====================//
    /// <summary>
    /// Atlases of the manage-panel portraits: special ("sp") knights and the others.
    /// </summary>
    public UIAtlas atlasManageKnight;
    public UIAtlas atlasManageKnightSpecial;

    /// <summary>
    /// The strongest deployed knight (power at its level), 0 when none is deployed.
    /// </summary>
    public int strongestKnightID
    {
        get { return GetStrongestOf(N5Inven.Static.GetUnitList(), null, false); }
    }

    /// <summary>
    /// The strongest owned knight, deployed or in reserve; 0 when none.
    /// </summary>
    public int GetStrongestKnight()
    {
        return GetStrongestOf(N5Inven.Static.GetUnitList(), N5Inven.Static.GetUnitListReserve(), false);
    }

    /// <summary>
    /// The same search as GetStrongestKnight, limited to sp knights.
    /// </summary>
    public int GetStrongestKnightFromSpecial()
    {
        return GetStrongestOf(N5Inven.Static.GetUnitList(), N5Inven.Static.GetUnitListReserve(), true);
    }

    /// <summary>
    /// Copies the first list, appends the second when one is given, and keeps the unit with the
    /// highest knightPower. Only a strictly greater power replaces the current best, so the first
    /// of several equal units wins. With onlySpecial set, units whose Type is not sp are skipped.
    /// Returns 0 when no unit qualifies.
    /// </summary>
    int GetStrongestOf(List<N5Inven.Unit> inList, List<N5Inven.Unit> inList2, bool onlySpecial)
    {
        int result = 0;
        int best = int.MinValue;
        List<N5Inven.Unit> all = new List<N5Inven.Unit>(inList);
        if (inList2 != null)
            all.AddRange(inList2);
        foreach (N5Inven.Unit unit in all)
        {
            if (onlySpecial && IsTypeFromKnightTable("sp", unit.tableID) == false)
                continue;
            int power = unit.knightPower;
            if (power > best)
            {
                best = power;
                result = unit.tableID;
            }
        }
        return result;
    }

    /// <summary>
    /// Upgrade bonus of the knight at its owned level, in percent of its base power.
    /// </summary>
    public int GetPower(int inID)
    {
        return GetUpgradePower(GetUpgradeFromKnightTable(inID), N5Inven.Static.GetKnightLevel(inID));
    }

    /// <summary>
    /// The list price in the knight's Price_Type currency (0 gold, else gems).
    /// </summary>
    public int GetPriceFromKnightTable(int inID)
    {
        return GetPriceTypeGoldFromKnightTable(inID) == 0 ? GetPriceGoldFromKnightTable(inID) : GetPriceGemFromKnightTable(inID);
    }

    /// <summary>
    /// What buying costs now: gold from req_level2 on, gems below it (as N5Inven.CanBuy).
    /// </summary>
    public int GetPrice(int inID)
    {
        // Gold applies once princessLevel reaches req_level2: with a req_level2 of 20, level 20
        // pays the gold price and level 19 the gem price. A failed req_level2 read gives -1, so
        // gold then always applies.
        bool isGold = N5Inven.Static.princessLevel >= GetReqLevelFromKnightTable2(inID);
        return isGold ? GetPriceGoldFromKnightTable(inID) : GetPriceGemFromKnightTable(inID);
    }

    /// <summary>
    /// An overload that matches the Type cell against any of several types.
    /// </summary>
    public bool IsTypeFromKnightTable(string[] inTypes, int inID)
    {
        string strType = dataKnightTable.GetString(inID, "Type");
        return Array.IndexOf(inTypes, strType) >= 0;
    }

    /// <summary>
    /// Sprite of the knight's skill type: icon_skill_number_N.
    /// </summary>
    public string GetSkillIcon(int inID)
    {
        return "icon_skill_number_" + GetSkillType(inID);
    }

    /// <summary>
    /// The skill text with its values at inLevel (-1: the owned level); "" without a skill.
    /// </summary>
    public string GetSkillDesc(int inID, int inLevel = -1)
    {
        // The description's string id is resolved once for the check and again for formatting, and
        // the first and second skill values fill {0} and {1}.
        if (GetSkillType(inID) < 1 || GetString(GetSkillDescFromKnightTable(inID)) == null)
            return "";
        if (inLevel < 0)
            inLevel = N5Inven.Static.GetKnightLevel(inID);
        return GetString(GetSkillDescFromKnightTable(inID), GetSkillValue1(inID, inLevel), GetSkillValue2(inID, inLevel));
    }

    /// <summary>
    /// The first skill value at the owned level as a rate ("12%"); "" without a skill.
    /// </summary>
    public string GetSkillDescRate(int inID)
    {
        if (GetSkillType(inID) < 1)
            return "";
        return GetSkillValue1(inID, N5Inven.Static.GetKnightLevel(inID)) + "%";
    }

    /// <summary>
    /// sp knights use the special atlas and every other type uses the regular one.
    /// </summary>
    public UIAtlas GetManageKnightAtlasFromTable(int inID)
    {
        return IsTypeFromKnightTable("sp", inID) ? atlasManageKnightSpecial : atlasManageKnight;
    }

    /// <summary>
    /// Suffix of the sprites that differ by the selected language.
    /// </summary>
    public string nationPostfix
    {
        get
        {
            switch (languageSelected)
            {
                case SystemLanguage.Korean: return "kr";
                case SystemLanguage.Japanese: return "jp";
                case SystemLanguage.Chinese: return "cn";
                default: return "en";
            }
        }
    }

    /// <summary>
    /// Combines with nationPostfix, so Japanese gives common_jp and any unlisted language gives
    /// common_en.
    /// </summary>
    public string GetNationCommon()
    {
        return "common_" + nationPostfix;
    }

    //==================== 대포 (cannonNo = slot + 1) ====================//
    public int GetCannonDrumDefenceLevel(int inCannonNo, int inDefault)
    {
        // Cannon numbers are 1-based against the config array, so cannon 3 reads index 2. Numbers
        // outside 1..Length return inDefault.
        int[] levels = N5Config.Static.arrayCannonDrumDefenceLevel;
        return (inCannonNo >= 1 && inCannonNo <= levels.Length) ? levels[inCannonNo - 1] : inDefault;
    }

    /// <summary>
    /// Sprite names are built from the level or the cannon number, so level 2 gives
    /// icon_cannon_drum_defence_2.
    /// </summary>
    public string GetCannonDrumDegenceIconFromTable(int inLevel)
    {
        return "icon_cannon_drum_defence_" + inLevel;
    }

    public string GetCannonIconFromCannonTable(int inCannonNo)
    {
        return "icon_knight_cannon_" + inCannonNo;
    }

    /// <summary>
    /// Arrangement type of the cannon: 0 plus, 1 credit, 2 fast, 3 bomb.
    /// </summary>
    public int GetCannonSkillTypeFromTable(int inCannonNo)
    {
        // Cannon numbers out of range give type 0.
        int[] types = N5Config.Static.arrayCannonSkillType;
        return (inCannonNo >= 1 && inCannonNo <= types.Length) ? types[inCannonNo - 1] : 0;
    }
}
