/*
 * Chooses whether the main light casts real-time hard shadows and whether the listed tiles receive
 * them, persisting the player's choice in PlayerPrefs. Awake picks the setting and Start applies
 * it to the tiles; EnableRTShadow changes it later and broadcasts the new value.
 */
using UnityEngine;

public class N5LightControl : MonoBehaviour
{
    public static N5LightControl Static = null;

    public Light lightMain;
    public MeshRenderer[] arrayTiles;

    private bool enableRTShadow = true;
    
    void Awake()
    {
        bool rtShadowPrefsHad = PlayerPrefs.HasKey("ENABLE_RT_SHADOW");

        Debug.LogWarning("Processor Count - " + SystemInfo.processorCount);

        if(rtShadowPrefsHad)
        {
            // A saved value of 1 means on; any other saved value means off.
            enableRTShadow = PlayerPrefs.GetInt("ENABLE_RT_SHADOW", 1) == 1 ? true : false;
        }
        else
        {
            // With no saved choice, shadows default to on for four or more processors, or when the
            // count reports 0. This default is not saved, so it is worked out again on every
            // launch.
            enableRTShadow = (SystemInfo.processorCount >= 4 || SystemInfo.processorCount == 0) ? true : false;
        }

        if (enableRTShadow)
        {
            this.lightMain.shadows = LightShadows.Hard;
        }
        else
        {
            this.lightMain.shadows = LightShadows.None;
        }

        N5LightControl.Static = this;
    }

    // Use this for initialization
    void Start()
    {
        foreach (var t in arrayTiles)
        {
            t.receiveShadows = enableRTShadow;
        }
    }

    void OnDestroy()
    {
        N5LightControl.Static = null;
    }

    public void EnableRTShadow(bool inEnable)
    {
        // Only a real change writes the preference, updates the light and tiles, and sends
        // EVENT_CHANGED_RTSHADOW_OPTION with the new value.
        if(inEnable != enableRTShadow)
        {
            PlayerPrefs.SetInt("ENABLE_RT_SHADOW", inEnable?1:0);

            enableRTShadow = inEnable;
            if (inEnable)
            {
                this.lightMain.shadows = LightShadows.Hard;
            }
            else
            {
                this.lightMain.shadows = LightShadows.None;
            }

            LsEventListener.Broadcast("EVENT_CHANGED_RTSHADOW_OPTION", inEnable);

            foreach (var t in arrayTiles)
            {
                t.receiveShadows = enableRTShadow;
            }
        }
    }

    public bool IsEnableRTShadow()
    {
        return enableRTShadow;
    }
}
