using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.Analytics;

#if USE_NGUI
#else
using UnityEngine.SceneManagement;
#endif

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    public void ON_CLICK_STORE_GOLD()
    {
        storeGoldRoot.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GOLD_CLOSE);

        storeGemRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_CLOSE);

        buttonStoreGoldWatchAd.interactable = LsAdHelper.Static.IsThereAds();
        imageStoreGoldWatchAd.color = LsAdHelper.Static.IsThereAds() ? Color.white : Color.gray;

        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
        SetDigitWithScaling(N5Config.Static.storeGemNumberProductFree, textStoreGoldNumberFree);

        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(0), textStoreGoldChangeGold0);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(1), textStoreGoldChangeGold1);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(2), textStoreGoldChangeGold2);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(3), textStoreGoldChangeGold3);

        textStoreGoldUseGem0.text = "" + LsIApManager.Static.GetUseGemFromGoldStore(0);
        textStoreGoldUseGem1.text = "" + LsIApManager.Static.GetUseGemFromGoldStore(1);
        textStoreGoldUseGem2.text = "" + LsIApManager.Static.GetUseGemFromGoldStore(2);
        textStoreGoldUseGem3.text = "" + LsIApManager.Static.GetUseGemFromGoldStore(3);

        if (Time.timeScale > 0)
        {
            timeScaleOldKnightManage = Time.timeScale;
        }
        Time.timeScale = 0f;


        StopCoroutine("CoroutineAdDisplayTimeCheckGold");
        StartCoroutine("CoroutineAdDisplayTimeCheckGold");
    }

    IEnumerator CoroutineAdDisplayTimeCheckGold()
    {
        buttonStoreGoldWatchAd.interactable = false;
        imageStoreGoldWatchAd.color = buttonStoreGoldWatchAd.interactable ? Color.white : Color.gray;

        N5Application.Static.saveData.LoadAdDisplayTime();

        //display...
        buttonStoreGoldWatchAd.interactable = LsAdHelper.Static.IsThereAds();

        while (true)
        {
            string strFreeAdTime = N5Application.Static.saveData.GetRemainAdDisplayTime();

            if (!LsAdHelper.Static.IsThereAds())
            {
                textStoreGoldAdRemainTime.text = "NO MORE AD";
                buttonStoreGoldWatchAd.interactable = false;
            }
            else if (strFreeAdTime != null)
            {
                textStoreGoldAdRemainTime.text = strFreeAdTime;
                buttonStoreGoldWatchAd.interactable = false;
            }
            else
            {
                textStoreGoldAdRemainTime.text = "FREE";
                buttonStoreGoldWatchAd.interactable = true;
            }

            imageStoreGoldWatchAd.color = buttonStoreGoldWatchAd.interactable ? Color.white : Color.gray;

            yield return null;
        }
    }

    public void ON_CLICK_STORE_GOLD_CLOSE()
    {
        storeGoldRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GOLD_CLOSE);

        Time.timeScale = timeScaleOldKnightManage < 1 ? 1 : timeScaleOldKnightManage;

        StopCoroutine("CoroutineAdDisplayTimeCheckGold");

        if (needGobackStore)
        {
            needGobackStore = false;
            ON_CLICK_KNIGHT_MANAGE();
        }
    }

    public void ON_CLICK_STORE_GOLD_BUY0()
    {
        if (N5Inven.Static.haveGem < LsIApManager.Static.GetUseGemFromGoldStore(0))
        {
            ON_CLICK_STORE_GEM();
            return;
        }

        EVENT_STORE_BUY_GOLD(0);
    }

    public void ON_CLICK_STORE_GOLD_BUY1()
    {
        if (N5Inven.Static.haveGem < LsIApManager.Static.GetUseGemFromGoldStore(1))
        {
            ON_CLICK_STORE_GEM();
            return;
        }

        EVENT_STORE_BUY_GOLD(1);
    }

    public void ON_CLICK_STORE_GOLD_BUY2()
    {
        if (N5Inven.Static.haveGem < LsIApManager.Static.GetUseGemFromGoldStore(2))
        {
            ON_CLICK_STORE_GEM();
            return;
        }

        EVENT_STORE_BUY_GOLD(2);
    }

    public void ON_CLICK_STORE_GOLD_BUY3()
    {
        if (N5Inven.Static.haveGem < LsIApManager.Static.GetUseGemFromGoldStore(3))
        {
            ON_CLICK_STORE_GEM();
            return;
        }

        EVENT_STORE_BUY_GOLD(3);
    }

    public void ON_CLICK_STORE_GEM()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        storeGemRoot.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_CLOSE);

        storeGoldRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GOLD_CLOSE);

        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
        textStoreGemNumberFree.text = "" + N5Config.Static.storeGemNumberProductFree;
        textStoreGemNumber0.text = "" + LsIApManager.Static.GetGiveGemFromGemStore(0);
        textStoreGemNumber1.text = "" + LsIApManager.Static.GetGiveGemFromGemStore(1);
        textStoreGemNumber2.text = "" + LsIApManager.Static.GetGiveGemFromGemStore(2);
        textStoreGemNumber3.text = "" + LsIApManager.Static.GetGiveGemFromGemStore(3);

        textStoreGemPrice0.text = LsIApManager.Static.GetPriceFromGemStore(0).ToString();
        textStoreGemPrice1.text = LsIApManager.Static.GetPriceFromGemStore(1).ToString();
        textStoreGemPrice2.text = LsIApManager.Static.GetPriceFromGemStore(2).ToString();
        textStoreGemPrice3.text = LsIApManager.Static.GetPriceFromGemStore(3).ToString();

        if (Time.timeScale > 0)
        {
            timeScaleOldKnightManage = Time.timeScale;
        }
        Time.timeScale = 0f;

        StopCoroutine("CoroutineAdDisplayTimeCheckGem");
        StartCoroutine("CoroutineAdDisplayTimeCheckGem");
    }

    IEnumerator CoroutineAdDisplayTimeCheckGem()
    {
        buttonStoreGemWatchAd.interactable = false;
        imageStoreGemWatchAd.color = buttonStoreGemWatchAd.interactable ? Color.white : Color.gray;

        N5Application.Static.saveData.LoadAdDisplayTime();

        //display...
        buttonStoreGemWatchAd.interactable = LsAdHelper.Static.IsThereAds();

        while (true)
        {
            string strFreeAdTime = N5Application.Static.saveData.GetRemainAdDisplayTime();

            if (!LsAdHelper.Static.IsThereAds())
            {
                textStoreGemAdRemainTime.text = "NO MORE AD";
                buttonStoreGemWatchAd.interactable = false;
            }
            else if (strFreeAdTime != null)
            {
                textStoreGemAdRemainTime.text = strFreeAdTime;
                buttonStoreGemWatchAd.interactable = false;
            }
            else
            {
                textStoreGemAdRemainTime.text = "FREE";
                buttonStoreGemWatchAd.interactable = true;
            }

            imageStoreGemWatchAd.color = buttonStoreGemWatchAd.interactable ? Color.white : Color.gray;

            yield return null;
        }
    }

    public void ON_CLICK_STORE_GEM_CLOSE()
    {
        storeGemRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_CLOSE);

        Time.timeScale = timeScaleOldKnightManage < 1 ? 1 : timeScaleOldKnightManage;

        StopCoroutine("CoroutineAdDisplayTimeCheckGem");

        if (needGobackStore)
        {
            needGobackStore = false;
            ON_CLICK_KNIGHT_MANAGE();
        }
    }

    public void CallbackAdsFinishedStore(bool isComplete)
    {
        if (isComplete)
        {            
            N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
            N5Application.Static.Save();

            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);

            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);

            EVENT_REFRESH_UI();
            StartCoroutine("CoruotineEffectAddGem", N5Config.Static.storeGemNumberProductFree);
            // 일단 저장.
            N5Application.Static.saveData.SaveADDisplayTime();

            // 광고 보기 불가 상태로
            buttonClearWatchAd.interactable = false;

            Analytics.CustomEvent("AD_Played", new Dictionary<string, object>
                {
                    { "how",  3} // store
                });
        }
    }

    public void CallbackAdsFinishedClear(bool isComplete)
    {
        if (isComplete)
        {
            N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
            N5Application.Static.Save();

            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);

            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);

            EVENT_REFRESH_UI();
            StartCoroutine("CoruotineEffectAddGem", N5Config.Static.storeGemNumberProductFree);

                        // 광고 보기 불가 상태로
            buttonClearWatchAd.interactable = false;

            Analytics.CustomEvent("AD_Played", new Dictionary<string, object>
                {
                    { "how",  4}//CLEAR
                });
        }
    }

    public void ON_CLICK_STORE_GEM_FREE()
    {
        LsAdHelper.Static.PlayAds(CallbackAdsFinishedStore);
    }

    public void ON_CLICK_STORE_GEM_BUY0()
    {
        LsIApManager.Static.BuyProductID("gem_01");

        objectStoreGemFrontLayer.SetActive(true);

        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    public void ON_CLICK_STORE_GEM_BUY1()
    {
        LsIApManager.Static.BuyProductID("gem_02");

        objectStoreGemFrontLayer.SetActive(true);

        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    public void ON_CLICK_STORE_GEM_BUY2()
    {
        LsIApManager.Static.BuyProductID("gem_03");

        objectStoreGemFrontLayer.SetActive(true);

        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    public void ON_CLICK_STORE_GEM_BUY3()
    {
        LsIApManager.Static.BuyProductID("gem_04");

        objectStoreGemFrontLayer.SetActive(true);

        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    IEnumerator CoroutineDeactiveStoreGemFrontLayer()
    {
        float timeStart = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - timeStart < 10f)
        {
            yield return null;
        }

        objectStoreGemFrontLayer.SetActive(false);
    }

    public void ON_CLICK_EXIT_CONFIRM()
    {
        Debug.Log("Application Quitted..");
        Application.Quit();
    }

    public void ON_CLICK_EXIT_CANCEL()
    {
        EnableExitPopup(false);
    }


    IEnumerator CoroutineDisableBackupButton()
    {
        buttonDatabakcup.interactable = false;
        buttonDataRestore.interactable = false;
        buttonSettingClose.interactable = false;

        yield return new WaitForSeconds(5f);

        buttonDatabakcup.interactable = true;
        buttonDataRestore.interactable = true;
        buttonSettingClose.interactable = true;
    }

    public void ON_CLICK_SETTING_BACKUP()
    {
        if (LsGPGS.Static.isLogined)
        {
            N5Application.Static.BackupToCloud();
        }
        else
        {
            StartCoroutine(Signin());

            backupMessageRoot.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);

            textBackupMessage.text = N5Data.Static.GetString(10120);
        }
        
        StartCoroutine("CoroutineDisableBackupButton");
    }

    public void ON_CLICK_SETTING_RESTORE()
    {
        backupWarnRoot.SetActive(true);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);

        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
    }

    public void ON_CLICK_SETTING_BACKUP_CLOSE()
    {
        backupMessageRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
    }

    public void ON_CLICK_SETTING_BACKUP_WARN_OK()
    {
        if (LsGPGS.Static.isLogined)
            N5Application.Static.RestoreFromCloud();
        else
        {
            StartCoroutine(Signin());
        }
        
        StartCoroutine("CoroutineDisableBackupButton");

        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
        backupWarnRoot.SetActive(false);
    }

    public void ON_CLICK_SETTING_BACKUP_WARN_CANCEL()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
        backupWarnRoot.SetActive(false);
    }

    public void ON_CLICK_GOTO_EVENT_PAGE()
    {        
        N5Data.Static.GotoEventPage();

        ON_CLICK_GOTO_EVENT_PAGE_CLOSE();
    }

    public void ON_CLICK_GOTO_EVENT_PAGE_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
        eventPopupRoot.SetActive(false);
    }

    public void ON_CLICK_GOTO_CROSS_PAGE()
    {
        N5Data.Static.GotoCrossPage();
    }

    public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_01(bool isActive)
    {
        if (arrayToggleNewArriveNoPopup[0].isOn)
        {
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", DateTime.Now.ToString());
        }
        else
        {
            PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS01");
        }
    }
    public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_02(bool isActive)
    {
        if (arrayToggleNewArriveNoPopup[1].isOn)
        {
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS02", DateTime.Now.ToString());
        }
        else
        {
            PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS02");
        }
    }
    public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_03(bool isActive)
    {
        if (arrayToggleNewArriveNoPopup[2].isOn)
        {
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS03", DateTime.Now.ToString());
        }
        else
        {
            PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS03");
        }
    }
    public void ON_CLICK_NEW_ARRIVE_CLOSE01()
    {
        arrayArrivePopup[0].SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE01);

        TweenScale ts = TweenScale.Begin(arrayArrivePopup[1].gameObject, 0.25f, Vector3.one);
        ts.method = UITweener.Method.EaseInOut;
        ts.from = Vector3.one * 0.25f;

        ts = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
        ts.method = UITweener.Method.EaseInOut;
        ts.from = Vector3.one * 0.25f;
    }
    public void ON_CLICK_NEW_ARRIVE_CLOSE02()
    {
        arrayArrivePopup[1].SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE02);

        TweenScale ts = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
        ts.method = UITweener.Method.EaseInOut;
        ts.from = Vector3.one * 0.25f;
    }
    public void ON_CLICK_NEW_ARRIVE_CLOSE03()
    {
        arrayArrivePopup[2].SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE03);
    }

    IEnumerator CoroutineRefreshKnightManage(List<N5Inven.Unit> listInven)
    {
        N5SceneManager.Static.protectESC = true;
        toggleKnightDisplayNormal.interactable = false;
        toggleKnightDisplaySpecial.interactable = false;
        toggleKnightDisplayCannon.interactable = false;

        onArrangeKnightItem = true;
        
        timeScaleOldKnightManage = Time.timeScale;

        Time.timeScale = 0;
        SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
        SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
        SetDigitWithScaling(N5Config.Static.knightGCCost, textGCKnightCost);

        listKnightHaveID.Clear();

        dicKnightHaveID.Clear();
        dicKnightHaveIDReserve.Clear();
        dicListItemKnight.Clear();
        listListItemCannonball.Clear();

        bool isKnightView = knightDisplay == KnightDisplay.NORMAL || knightDisplay == KnightDisplay.SPECIAL;

        buttonKnightManageDelete.interactable = knightDisplay == KnightDisplay.NORMAL;
        
        rootCannonballView.SetActive(!isKnightView);
        rootKnightView.SetActive(isKnightView);

        StopCoroutine("CoroutineKnightDisplay");
        StopCoroutine("CoroutineCannonDisplay");

        RefreshKnightManagePowerSection();

        {
            foreach (N5Inven.Unit unit in listInven)
            {
                int haveCount = 0;
                if (dicKnightHaveID.ContainsKey(unit.tableID))
                {
                    haveCount = dicKnightHaveID[unit.tableID];
                }
                else
                {
                    dicKnightHaveID.Add(unit.tableID, 0);
                    dicKnightHaveIDReserve.Add(unit.tableID, 0);
                }
                haveCount++;
                dicKnightHaveID[unit.tableID] = haveCount;

                if (!listKnightHaveID.Contains(unit.tableID))
                {
                    listKnightHaveID.Add(unit.tableID);
                }
            }

            List<N5Inven.Unit> listInvenReserve = N5Inven.Static.GetUnitListReserve();
            foreach (N5Inven.Unit unit in listInvenReserve)
            {
                int haveCount = 0;
                if (dicKnightHaveIDReserve.ContainsKey(unit.tableID))
                {
                    haveCount = dicKnightHaveIDReserve[unit.tableID];
                }
                else
                {
                    dicKnightHaveIDReserve.Add(unit.tableID, 0);
                    dicKnightHaveID.Add(unit.tableID, 0);
                }
                haveCount++;
                dicKnightHaveIDReserve[unit.tableID] = haveCount;

                if (!listKnightHaveID.Contains(unit.tableID))
                {
                    listKnightHaveID.Add(unit.tableID);
                }
            }


            // 전투력순 정렬
            listKnightHaveID.Sort((int leftId, int rightId) =>
            {
                // sp는 구별할 필요 있음, 밀어서 획득하고 싶으면 트레이닝에 넣어라.
                bool leftSp = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
                bool rightSp = N5Data.Static.IsTypeFromKnightTable("sp", rightId);

                if (leftSp != rightSp)
                {
                    return rightSp ? 1 : -1;
                }

                return N5Data.Static.GetPowerFromKnightTable(rightId).CompareTo(N5Data.Static.GetPowerFromKnightTable(leftId));
            });
        }

        if(isKnightView)
            yield return StartCoroutine("CoroutineKnightDisplay");
        else
            yield return StartCoroutine("CoroutineCannonDisplay");

        onArrangeKnightItem = false;
        listNewKnightId.Clear();
        N5SceneManager.Static.protectESC = false;
        toggleKnightDisplayNormal.interactable = true;
        toggleKnightDisplaySpecial.interactable = true;
        toggleKnightDisplayCannon.interactable = true;

        if (tipKnightUpgrade.activeSelf)
        {
            kinghtGetRecentID = GetKnightLevelZeroForTutorial();
            StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
        }
    }
}
