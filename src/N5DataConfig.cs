/*
 * Holds the game's remote configuration. Load fetches a config document and then a data document
 * over HTTP, parses each with the XMLParserIf methods, and copies attributes into the public
 * fields, N5Config and N5Data's knight rates. The config document decides whether the app stays
 * active and whether a newer store version exists, and both are announced through LsEventListener
 * broadcasts. The data document supplies the popup, cross-promotion and new-arrival settings.
 * DownloadCrossImage must run after Load, since it reads isActiveCross and crossImageURL, which
 * ReadGameData sets.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class N5DataConfig : XMLParserIf
{
    public string version;
    /// <summary>
    /// The local version as an integer, set by CheckVersion; it stays 0 until a config document
    /// parses successfully.
    /// </summary>
    public int versionINT;
    /// <summary>
    /// Starts true, so the app counts as active when offline or when the config fetch fails.
    /// </summary>
    public bool isActiveGame = true;
    public bool isActivePopup;
    public string popupImageURL;
    public string eventTargetURL;
    public string eventFbTargetURL;
    public bool isActiveCross;
    public string crossImageURL;
    public string crossTargetURL;
    public string crossImageURL_IOS;
    public string crossTargetURL_IOS;
    /// <summary>
    /// Set only after a successful image download, and null until then.
    /// </summary>
    public Texture2D textureCross;
    public bool isActiveNewArrive01;
    public bool isActiveNewArrive02;
    public bool isActiveNewArrive03;

    /// <summary>
    /// Does nothing without network reachability. A timeout on the config fetch ends the coroutine,
    /// so the data fetch is skipped, while an error response only skips the config parsing and
    /// moves on to the data fetch.
    /// </summary>
    public IEnumerator Load()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // A counter saved in PlayerPrefs is appended as a query string and incremented on each
            // load, giving ?4 this time and ?5 the next. Each run thus requests an address it has
            // not used before, so an HTTP cache cannot answer with an older copy.
            int n = PlayerPrefs.GetInt("N5DataConfig_Magic", 0);
            string postfixMagic = "?" + n;
            n = n + 1;
            PlayerPrefs.SetInt("N5DataConfig_Magic", n);

            float timeStart = Time.realtimeSinceStartup;
            WWW www = new WWW("http://www.config-server.example/root/p007/config.xml" + postfixMagic);
            while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 5.0f)
                yield return null;
            if (!www.isDone)
            {
                www.Dispose();
                yield break;
            }
            yield return www;

            if (www.error == null)
            {
                this.Parse(www.text);

                // An active attribute of 0 or less marks the app inactive and broadcasts the
                // deactivation event.
                isActiveGame= GetAttributeINT("ROOT", "active") > 0;
                if (!isActiveGame)
                    LsEventListener.Broadcast("EVENT_DEACTIVE_APP");

                version = GetAttributeSTRING("ROOT", "store_version");
                // Both versions drop dots and parentheses before the comparison, so "1.2(3)"
                // becomes "123".
                string versionLocal = "6.3(73)".Replace(".", string.Empty);
                versionLocal = versionLocal.Replace("(", string.Empty);
                versionLocal = versionLocal.Replace(")", string.Empty);
                string versionServer = version.Replace(".", string.Empty);
                versionServer = versionServer.Replace("(", string.Empty);
                versionServer = versionServer.Replace(")", string.Empty);

                this.CheckVersion(versionLocal, versionServer);
            }
            www.Dispose();

            timeStart = Time.realtimeSinceStartup;
            www = new WWW("http://www.config-server.example/root/p007/data.xml" + postfixMagic);
            while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 5.0f)
                yield return null;
            if (!www.isDone)
            {
                www.Dispose();
                yield break;
            }
            yield return www;
            if (String.IsNullOrEmpty(www.error))
            {
                this.ClearAll();
                this.Parse(www.text);

                ReadGameData();
            }
            www.Dispose();
        }

        yield return null;
    }

    /// <summary>
    /// Runs only when the cross promotion is enabled and the network is reachable. A timeout or
    /// error leaves textureCross unchanged, so IsValidCrossPopup stays false if the texture was
    /// never set.
    /// </summary>
    public IEnumerator DownloadCrossImage()
    {
        if (isActiveCross &&
            Application.internetReachability != NetworkReachability.NotReachable)
        {
            string imagePath = crossImageURL;

            float timeStart = Time.realtimeSinceStartup;
            WWW www = new WWW(imagePath);
            while (!www.isDone && Time.realtimeSinceStartup - timeStart <= 5.0f)
                yield return null;
            if (!www.isDone)
            {
                www.Dispose();
                yield break;
            }
            yield return www;

            if (String.IsNullOrEmpty(www.error))
            {
                textureCross = www.texture;
            }
            www.Dispose();
        }

        yield return null;
    }

    /// <summary>
    /// Parses both digit strings as int, and the update event fires only when the server number is
    /// strictly greater, such as 124 against a local 123. A parse failure is caught and logged,
    /// which leaves versionINT unchanged and sends no event.
    /// </summary>
    void CheckVersion(string versionLocal, string versionServer)
    {
        try
        {
            int intVersionLocal = int.Parse(versionLocal);
            int intVersionServer = int.Parse(versionServer);
            versionINT = intVersionLocal;

            if (intVersionServer > intVersionLocal)
            {
                LsEventListener.Broadcast("EVENT_UPDATE_APP");
            }

            Debug.Log("N5DataConfig download success.. - " + version);
        }
        catch (Exception e)
        {
            Debug.LogError("N5DataConfig.CheckVersion");
            Debug.LogError("N5DataConfig.CheckVersion");
            Debug.LogError("N5DataConfig.CheckVersion");
            Debug.LogError("N5DataConfig.CheckVersion");
            Debug.LogError("N5DataConfig.CheckVersion");
        }
    }

    /// <summary>
    /// Reads the gacha cost and rates, then the popup, cross and new-arrival settings. An exception
    /// anywhere is caught and logged, so fields assigned before the failing line keep their new
    /// values and the rest keep their old ones.
    /// </summary>
    void ReadGameData()
    {
        try
        {
            N5Config.Static.knightGCCost = GetAttributeINT("GLOBAL", "knight_gc_cost");
            Debug.Log("knight_gc_cost - " + N5Config.Static.knightGCCost);
            List<XMLAttribute> attributeList = GetAttributeList("KNIGHT_GC");
            {
                Dictionary<int, float> knightGCDic = N5Data.Static.GetKnightGC();

                // The keys are copied into a list so the dictionary is not modified while its own
                // key collection is being enumerated. Every rate is zeroed first, so knights
                // absent from the document end at 0.
                List<int> keys = new List<int>(knightGCDic.Keys);
                foreach(int i in keys)
                {
                    knightGCDic[i] = 0.0f;
                }

                foreach (XMLAttribute attribute in attributeList)
                {
                    // Attribute names carry a p before the id, so p10003 becomes 10003. The value
                    // is parsed with the invariant culture, so a dot decimal works under any
                    // locale. Ids not already in the dictionary are ignored.
                    string strID = attribute.name.Replace("p", string.Empty);
                    int id = int.Parse(strID);

                    float rate = float.Parse(attribute.value, System.Globalization.CultureInfo.InvariantCulture);
                    
                    if (knightGCDic.ContainsKey(id))
                    {
                        knightGCDic[id] = rate;
                    }

                }
            }


            isActivePopup = GetAttributeINT("EVENT/POPUP01", "active") > 0;
            popupImageURL = GetAttributeSTRING("EVENT/POPUP01", "image_url");
            eventTargetURL = GetAttributeSTRING("EVENT/POPUP01", "target_url");
            eventFbTargetURL = GetAttributeSTRING("EVENT/POPUP01", "target_fb_url");

            isActiveCross = GetAttributeINT("CROSS/CROSS01", "active") > 0;
            crossImageURL = GetAttributeSTRING("CROSS/CROSS01", "image_url");
            crossTargetURL = GetAttributeSTRING("CROSS/CROSS01", "target_url");


            isActiveNewArrive01 = GetAttributeINT("NEW_ARRIVE/POPUP01", "active") > 0;
            isActiveNewArrive02 = GetAttributeINT("NEW_ARRIVE/POPUP02", "active") > 0;
            isActiveNewArrive03 = GetAttributeINT("NEW_ARRIVE/POPUP03", "active") > 0;

            // Cross promotion is turned off after parsing for every language except Korean, which
            // also stops DownloadCrossImage from fetching the image.
            if (N5Data.Static.languageSelected != SystemLanguage.Korean)
            {
                isActiveCross = false;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("N5DataConfig.ReadGameData");
            Debug.LogError("N5DataConfig.ReadGameData");
            Debug.LogError("N5DataConfig.ReadGameData");
            Debug.LogError("N5DataConfig.ReadGameData");
            Debug.LogError("N5DataConfig.ReadGameData");
        }
    }
}
