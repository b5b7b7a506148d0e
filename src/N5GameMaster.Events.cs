using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.Events;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    public void OnCheckExplain(CheckEventArgs args)
    {
        Debug.LogWarning("CheckDenied Permission - ");
        Debug.LogWarning("OnCheckExplain - " + args.permission);
        permissionCheck.ShowDialog(args.permission, 0, N5Data.Static.GetString(10113), N5Data.Static.GetString(10112));
        Debug.LogWarning("OnCheckExplain - " + args.permission);
    }
    public void OnCheckAlready(CheckEventArgs args)
    {
        Debug.LogWarning("OnCheckAlready - " + args.permission);

        permissionGranted = true;
    }
    public void OnCheckFailed(ErrorEventArgs args)
    {
        Debug.LogWarning("OnCheckFailed - " + args.permission);
        permissionDenied = true;
    }
    public void OnRequestResult(ResultEventArgs args)
    {
        Debug.LogWarning("OnRequestResult - " + args.requestCode);

        Debug.LogWarning("Denied -----------");
        foreach (var denied_permission in args.denined)
        {
            Debug.LogWarning(denied_permission);
        }

        Debug.LogWarning("Granted -----------");
        foreach (var granted_permission in args.granted)
        {
            if (granted_permission == "android.permission.WRITE_EXTERNAL_STORAGE")
            {
                permissionGranted = true;
            }
            Debug.LogWarning(granted_permission);
        }

        if (!permissionGranted)
        {
            permissionDenied = true;

            knightSharePermission.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_PERMISSION_CLOSE);
        }
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

        Static = null;
    }
    new void OnApplicationPause(bool pauseStatus)
    {
        if (GetState() == GameState.ON_GAME)
        {
            if (pauseStatus)
            {
                if (buttonPause.gameObject.activeSelf)
                {
                    if (!pauseRoot.activeSelf)
                    {
                        if (Time.timeScale > 0)
                        {
                            pauseRoot.SetActive(true);
                        }
                    }
                }
            }
        }
    }

    IEnumerator Signin()
    {
        yield return new WaitForSeconds(2.5f);

        if (!LsGPGS.Static.isLogined)
        {
            Debug.Log("- request sign in...");
            LsGPGS.Static.Login(LoginCallback);
        }
    }

    public void LoginCallback(bool success)
    {
        Debug.Log("- request sign in...");

        buttonLeaderboardResult.interactable = success;
        buttonLogout.interactable = success;
    }

    void Reset()
    {
        N5Application.Static.LoadGaemeRecent();

        gameStarted = false;
        newRecord = false;

        canSkillMeteoPerWave = true;
        canSkillSpearPerWave = true;
        haveReachedFinalWave = false;
        stageGoldSum = 0;
        tipProgress = 0;
        playerShotCount = 0;

        adWatchRewardCurrent = 0;

        N5Inven.Static.Reset();

        playerScript.Reset();
        enemyForce.Reset();

        CallbackFlytoAddExp(0);

        princessHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);

        listNewKnightId.Clear();
        InitUIControl();
        EVENT_REFRESH_UI();
    }

    void ProcessGameResult()
    {
        if (N5Application.Static)
        {
            var saveData = N5Application.Static.saveData;

            var receivedCoinCount = currentWave - 1;

            resultRoot.SetActive(true);
            imageResultNewRecord.gameObject.SetActive(false);
#if UNITY_ANDROID
            imageResultShareIconGoogle.gameObject.SetActive(true);
            imageResultShareIconApple.gameObject.SetActive(false);
#else
            imageResultShareIconGoogle.gameObject.SetActive(false);
            imageResultShareIconApple.gameObject.SetActive(true);
#endif
            textResultStageNo.text = currentWave.ToString();
            textResultStageNoBest.text = (saveData.maxWave < 1) ? "1" : saveData.maxWave.ToString();

            if (newRecord)
            {
                LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
            }

            imageResultNewRecord.gameObject.SetActive(newRecord);
            N5Application.Static.Save();
        }
    }

    IEnumerator CoroutineReview()
    {
        yield return new WaitForSeconds(.5f);

        reviewRoot.SetActive(true);
        reviewIcon.SetActive(false);
        reviewOK.SetActive(false);
        reviewIcon.SetActive(true);
        textReviewMessage.text = N5Data.Static.GetString(10026);
        N5SceneManager.Static.RegisterClose(ON_CLICK_REVIEW_NEXTTIME);
    }

    IEnumerator CoroutineShare()
    {
        yield return new WaitForSeconds(.5f);

        shareRoot.SetActive(true);

        N5SceneManager.Static.RegisterClose(ON_CLICK_INVITE_NO);
    }

    void EVENT_KILL_ENEMY(N5UnitBlock inMob)
    {
        FlyGold(inMob, false, true);
        stageMobKillCount++;
    }

    void EVENT_KILL_ENEMY_BOSS(N5UnitBlock inMob, float inDelay)
    {
        StartCoroutine(CoroutineKillBoss(inMob, inDelay));
        stageMobKillCount++;
        stageOccurBossKill = true;
    }

    public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
    {
    }

    void EVENT_SPELL_START(N5Spell.Type inType)
    {
        if (tipShoot.activeSelf)
        {
            tipShoot.SetActive(false);
        }
    }

    void EVENT_SPELL_END(N5Spell.Type inType)
    {
        needUpdateSkillButton = true;
    }

    void EVENT_SPAWN_KNIGHT_ARRIVE(int inTableId, bool isNew)
    {
        var haveKnight = N5Inven.Static.GetHaveKnight();
        var maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        var overKnight = (haveKnight > maxKnight) ? true : false;

        var saveData = N5Application.Static.saveData;
        //여기에서 체크함. 
        if (overKnight)
        {
            if (saveData.tipKnightManageDisplay < N5Config.Static.displayKnightManageTipCount)

            {
                if (!tipKnightManage.activeSelf)
                {
                    tipKnightManage.SetActive(true);
                    saveData.tipKnightManageDisplay++;
                    N5Application.Static.Save();
                }

            }
            if (saveData.tipKnightManageDisplay > N5Config.Static.displayKnightManageTipCount)

            {
                if (!tipKnightManage.activeSelf)
                {
                    tipKnightManage.SetActive(true);
                    saveData.tipKnightManageDisplay++;
                    N5Application.Static.Save();
                }
            }

            if (saveData.guideUseKnightManageDisplay < N5Config.Static.displayKnightManageUseGuideCount)
            {
                if (playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE || playerScript.GetState() == N5UnitPlayer.PlayerState.AIM)
                {
                    rootGuideKnightManageButton.SetActive(true);
                    playerScript.CancelAim();
                }
                else
                {
                    enableGuideKnightManage = true;
                }

                saveData.guideUseKnightManageDisplay++;
                N5Application.Static.Save();
            }
        }
        else
        {
            if (tipKnightManage.activeSelf)
            {
                tipKnightManage.SetActive(false);
            }
        }

        PlayEffectTextScale(originalLocalScaleAttack, textHave, 1.35f);
        PlayEffectTextScale(Vector3.one, textKnightManagePower, 1.35f);

        if (isNew && !listNewKnightId.Contains(inTableId))
        {
            if (!textKnightNew.gameObject.activeSelf)
            {
                textKnightNew.gameObject.SetActive(true);
            }

            listNewKnightId.Add(inTableId);
            StartCoroutine("CoroutineKnightArriveTip", inTableId);
        }

        EVENT_REFRESH_UI();
    }

    IEnumerator CoroutineKnightArriveTip(int tableId)
    {
        knightArriveTip.SetActive(true);
        var tweenPosition = knightArriveTip.GetComponent<TweenPosition>();
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();

        var iconPath = "Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(tableId);
        Sprite knightSprite = Resources.Load<Sprite>(iconPath);

        knightArriveIcon.sprite = knightSprite;
        knightArriveIcon.SetNativeSize();
        knightArrivePower.text = N5Data.Static.GetPowerFromKnightTable(tableId).ToString();

        yield return new WaitForSeconds(3.5f);

        tweenPosition.PlayReverse();
        yield return new WaitForSeconds(1f);
        knightArriveTip.SetActive(false);

    }

    IEnumerator CoroutineKillBoss(N5UnitBlock inMob, float inDelay)
    {

        yield return new WaitForSeconds(inDelay);

        FlyGold(inMob, true, false);


        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(.1f);
        FlyGold(inMob, true, true);
    }

    void FlyGold(N5UnitBlock inMob, bool isBig, bool needGoldPlus)
    {
        var mobScore = N5Inven.Static.GetKillPoint(inMob.GetLevel(), inMob.typeMob, currentStage, currentWave);

        var earnedGold = LsObjectPool.Static.Take("SCORE_N");
        earnedGold.SetActive(true);
        earnedGold.transform.SetParent(scoreRoot, false);
        var playScore = earnedGold.GetComponent<N5UIScore>();

        var killPos = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inMob.transform.position);

        earnedGold.transform.position = killPos;

        stageGoldSum += mobScore;

        playScore.FlyTo(mobScore, killPos, transformGold.position, isBig, needGoldPlus, 0.85f);
    }

    void FlyGold(int inGold, Vector3 fromPosition, bool isBig, bool needGoldPlus)
    {
        var mobScore = inGold;

        var earnedGold = LsObjectPool.Static.Take("SCORE_N");
        earnedGold.SetActive(true);
        earnedGold.transform.SetParent(scoreRoot, false);
        var playScore = earnedGold.GetComponent<N5UIScore>();

        var killPos = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, fromPosition);

        earnedGold.transform.position = killPos;


        playScore.FlyTo(mobScore, killPos, transformGold.position, isBig, needGoldPlus, 0.85f);
    }

    void FlytoUnitAdd(Vector3 inFrom, int unitTableID)
    {
        var flytoOb = LsObjectPool.Static.Take("ADD_UNIT");
        flytoOb.SetActive(true);
        flytoOb.transform.SetParent(scoreRoot, false);
        var play = flytoOb.GetComponent<N5UIFlyto>();
        play.Fly(textHave.transform.position, inFrom, 1f, 2f, CallbackFlytoAddUnit, unitTableID);
    }

    void CallbackFlytoAddUnit(int inParam)
    {
        PlayEffectTextScale(originalLocalScaleAttack, textHave, 1.35f);

        N5Inven.Static.AddUnitInGame(inParam);
        EVENT_REFRESH_UI();
    }

    void FlytoAddExp(Vector3 inFrom, int inExp)
    {
        var flytoOb = LsObjectPool.Static.Take("AD_DIGIT");
        flytoOb.SetActive(true);
        flytoOb.transform.SetParent(scoreRoot, false);
        var play = flytoOb.GetComponent<N5UIFlyto>();
        play.textFly.text = "+" + inExp.ToString();

        var fromPosition = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inFrom);

        play.Fly(textExpCurrent.transform.position, fromPosition, 1f, 2f, CallbackFlytoAddExp, inExp);
    }

    void CallbackFlytoAddExp(int inParam)
    {
        int currLevel = N5Inven.Static.princessLevel;
        long currExp = N5Inven.Static.princessExp;
        long currStart = N5Data.Static.GetExpFromLevelTable(currLevel);
        long currEnd = N5Data.Static.GetExpFromLevelTable(currLevel + 1);
        long prevEnd = 0;
        if (currLevel > 1)
        {
            prevEnd = N5Data.Static.GetExpFromLevelTable(currLevel - 1);
        }

        N5Inven.Static.princessExp += inParam;

        imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - prevEnd) / (currStart - prevEnd);

        PlayEffectTextScale(Vector3.one, textExpCurrent, 1.35f);

        EVENT_REFRESH_UI();
    }

    void RefreshExpGauge()
    {
    }

    void CallbackFlytoAdWatch(int inParam)
    {
        haveAdWatch = true;
        adWatchRewardCurrent = N5Inven.Static.GetWatchAdReward(N5Inven.Static.princessLevel);
        SetDigitWithScaling(adWatchRewardCurrent, textAdWatchReward);
        PlayEffectTextScale(originalLocalScaleAdReward, textAdWatchReward, 1.35f);
    }

    public static void SetDigitWithScaling(long inDigit, Text textTarget)
    {
        long DigitLevel1 = inDigit / 1000;
        long DigitLevel2 = inDigit / 1000000;
        long DigitLevel3 = inDigit / 1000000000;
        long DigitLevel4 = inDigit / 1000000000000;

        if (DigitLevel4 > 0)
        {
            float result = inDigit / 1000000000000f;
            textTarget.text = string.Format("{0:F1}T", result);
        }
        else if (DigitLevel3 > 0)
        {
            float result = inDigit / 1000000000f;
            textTarget.text = string.Format("{0:F1}B", result);
        }
        else if (DigitLevel2 > 0)
        {
            float result = inDigit / 1000000f;
            textTarget.text = string.Format("{0:F1}M", result);
        }
        else if (DigitLevel1 > 0)
        {
            float result = inDigit / 1000f;
            textTarget.text = string.Format("{0:F1}K", result);
        }
        else
        {
            textTarget.text = inDigit.ToString();
        }


    }

    public static void SetDigitWithScaling(long inDigit, out string outText)
    {
        long DigitLevel1 = inDigit / 1000;
        long DigitLevel2 = inDigit / 1000000;
        long DigitLevel3 = inDigit / 1000000000;
        long DigitLevel4 = inDigit / 1000000000000;

        if (DigitLevel4 > 0)
        {
            float result = inDigit / 1000000000000f;
            outText = string.Format("{0:F1}T", result);
        }
        else if (DigitLevel3 > 0)
        {
            float result = inDigit / 1000000000f;
            outText = string.Format("{0:F1}B", result);
        }
        else if (DigitLevel2 > 0)
        {
            float result = inDigit / 1000000f;
            outText = string.Format("{0:F1}M", result);
        }
        else if (DigitLevel1 > 0)
        {
            float result = inDigit / 1000f;
            outText = string.Format("{0:F1}K", result);
        }
        else
        {
            outText = inDigit.ToString();
        }


    }

    public void EVENT_ADD_GOLD(int addGold, bool isBig, bool needGoldPlus)
    {
        if (needGoldPlus)
        {
            N5Inven.Static.haveGold += addGold;
        }

        SetDigitWithScaling(N5Inven.Static.haveGold, textGold);

        PlayEffectTextScale(originalLocalScaleGold, textGold, 2.5f);
        needUpdateSkillButton = true;
        LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.GAIN_GOLD);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);

        if (needGoldPlus)
        {
            listAddGold.Add(new N5UIDigitEffect.AddGoldData(isBig, addGold));
        }
    }

    public void EVENT_ADD_GEM(int addGem)
    {
        N5Inven.Static.haveGem += addGem;
        N5Application.Static.Save();
        SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGem);

        EVENT_REFRESH_UI();

        StartCoroutine("CoruotineEffectAddGem", addGem);

        needUpdateSkillButton = true;
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
    }

    void EVENT_SET_DAMAGE(int inDamage)
    {
        StopCoroutine("CoroutineAddHp");
        StartCoroutine("CoroutineAddHp", -inDamage);

        if (m_State != GameState.END)
        {
            if (princessHP == 0)
            {
                LsEventListener.Broadcast("EVENT_END_OF_GAME");
            }
        }

        GameObject delayedDisplay = LsObjectPool.Static.Take("DIGIT_EFFECT_RED");
        delayedDisplay.SetActive(true);
        delayedDisplay.transform.SetParent(textPricessHP.transform, false);
        delayedDisplay.transform.localPosition = Vector3.zero;
        N5UIDigitEffect play = delayedDisplay.GetComponent<N5UIDigitEffect>();
        SetDigitWithScaling(inDamage, play.textDigit);
        play.textDigit.text = play.textDigit.text.Insert(0, "-");
        play.StartEffect(false);
    }

    void EVENT_RECOVER_HP()
    {
        var needHealAmount = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
        N5Inven.Static.haveGold -= N5Inven.Static.GetSpellCostHeal() * needHealAmount;

        StopCoroutine("CoroutineAddHp");
        StartCoroutine("CoroutineAddHp", needHealAmount);
    }

    IEnumerator CoroutineAddHp(int addHp)
    {
        int targetHp = princessHP + addHp;
        if (targetHp > N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel))
        {
            targetHp = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
        }
        if (targetHp < 0)
        {
            targetHp = 0;
        }

        var HpCurrent = (float)princessHP;
        var targetHpFloat = (float)targetHp;

        princessHP = targetHp;

        var needHealAmount = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;

        SetDigitWithScaling(needHealAmount, textSkillPower3);
        SetDigitWithScaling((long)N5Inven.Static.GetSpellCostHeal() * needHealAmount, textSkill3);

        while (true)
        {
            HpCurrent = Mathf.Lerp(HpCurrent, targetHpFloat, Time.deltaTime * 10);
            if (Mathf.Abs(HpCurrent - targetHpFloat) < 0.01f)
            {
                HpCurrent = targetHp;
                break;
            }

            textPricessHP.text = ((int)HpCurrent).ToString();
            imagePricessHP.fillAmount = HpCurrent / N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
            yield return null;
        }

        textPricessHP.text = princessHP.ToString();
        imagePricessHP.fillAmount = (float)princessHP / N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
    }

    void EVENT_UI_SET_MOBMOVE_TIMER(float inTime, float inDuration)
    {
        if (m_State == GameState.ON_GAME)
        {
            var timeMark = imageTimerMark.transform.localPosition;

            if (inTime < 0)
            {
                imageMobMoveTimer.fillAmount = 0;
                timeMark.x = 280;
                imageTimerMark.transform.localPosition = timeMark;
                imageTimerMarkRed.gameObject.SetActive(true);

                TweenScale tweenScale = TweenScale.Begin(imageTimerMarkRed.gameObject, 0.35f, Vector3.one);
                tweenScale.from = Vector3.one * 1.35f;
                tweenScale.method = UITweener.Method.EaseIn;

                //빨강표시
                if (objectTimerHurryUp.activeSelf)
                {
                    objectTimerHurryUp.SetActive(false);
                }
            }
            else
            {
                var value = 1 - inTime / inDuration;
                imageMobMoveTimer.fillAmount = value;
                timeMark.x = value * 280;
                imageTimerMark.transform.localPosition = timeMark;

                if (imageTimerMarkRed.gameObject.activeSelf)
                {
                    imageTimerMarkRed.gameObject.SetActive(false);
                }

                if (inTime < 2)
                {
                    if (!objectTimerHurryUp.activeSelf)
                    {
                        objectTimerHurryUp.SetActive(true);

                        var tween = objectTimerHurryUp.GetComponents<UITweener>();

                        foreach (var item in tween)
                        {
                            item.ResetToBeginning();
                            item.PlayForward();
                        }
                    }
                }
                else
                {
                    if (objectTimerHurryUp.activeSelf)
                    {
                        objectTimerHurryUp.SetActive(false);
                    }
                }
            }
        }
    }

    void EVENT_REFRESH_UI()
    {
        var haveKnight = N5Inven.Static.GetHaveKnight();
        var maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);


        SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGold);

        SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGemInGame);
        SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);

        SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
        SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
        textHave.text = haveKnight.ToString();
        textHaveMax.text = maxKnight.ToString();
        var oringalTextColor = new Color(1f, 0.973f, 0.824f);

        textHave.color = (haveKnight > maxKnight) ? Color.red : oringalTextColor;
        textHaveSlash.color = (haveKnight > maxKnight) ? Color.red : oringalTextColor;
        textHaveMax.color = (haveKnight > maxKnight) ? Color.red : oringalTextColor;
        SetDigitWithScaling(N5Inven.Static.haveGold, textGold);

        var expEndOfLevel = N5Data.Static.GetExpFromLevelTable(N5Inven.Static.princessLevel);
        textPrincessLevel.text = (N5Inven.Static.princessLevel < 0) ? "MAX" : N5Inven.Static.princessLevel.ToString();
        textPrincessLevelStart.text = textPrincessLevel.text;

        textExpCurrent.text = N5Inven.Static.princessExp.ToString();
        textExpTarget.text = expEndOfLevel.ToString();

        int knightManagePower = N5Inven.Static.GetAttackPower();

        textKnightManagePower.text = "<color=#ffffff>PWR </color><color=#FFF8D2>" + knightManagePower.ToString() + "</color>";

        SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
        SetDigitWithScaling(N5Inven.Static.GetSpellCostSpearTrap(), textSkill2);
    }

    void EVENT_END_OF_GAME()
    {
        SetNextState(GameState.END);
    }

    void EVENT_MONSTER_APPROACH_WARNING(bool inEnable)
    {
        if (inEnable)
        {
            forceBreakAlert = false;
            StopCoroutine("CoroutineAlert");
            StartCoroutine("CoroutineAlert", 1.75f);
            tipShoot.SetActive(false);
        }
        else
        {
            if (imageWarningMobApproach.gameObject.activeSelf)
            {
                forceBreakAlert = true;
            }
        }

        StartCoroutine("CoroutineSpearGuideDisplay");
    }

    IEnumerator CoroutineSpearGuideDisplay()
    {
        float timeStart = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - timeStart < 0.2f)
        {
            yield return null;
        }

        var saveData = N5Application.Static.saveData;
        if (currentWave == 2 && currentLine == 3 && saveData.guideUseSpearDisplay < N5Config.Static.displaySpearUseGuideCount)
        {
            rootGuideSkillSpear.SetActive(true);
            saveData.guideUseSpearDisplay++;
            N5Inven.Static.haveGem += N5Config.Static.spellCostGemSpearTrap;


            N5Application.Static.Save();

            EVENT_REFRESH_UI();

            playerScript.CancelAim();
        }
    }

    void EVENT_UI_MSG_BOSS_ALERT(string imagePath)
    {
        StartCoroutine("CoroutineBossAlert", imagePath);
    }

    void EVENT_NEXT_WAVE(int inWave, bool alreadyFinal)
    {
        currentWave = inWave;

        canSkillMeteoPerWave = true;
        canSkillSpearPerWave = true;
        haveReachedFinalWave = alreadyFinal;
        SetNextState(GameState.BREAK);
    }

    void EVENT_NEXT_STAGE(int inStage)
    {
        stageGoldSum = 0;
        stageMobKillCount = 0;
        stageOccurBossKill = false;

        currentStage = inStage;
        currentLine = currentStage - N5Data.Static.GetStartStageFromWave(currentWave) + 1;
        int waveLength = N5Data.Static.GetWaveLength(currentWave);

        currentLine = (currentLine > waveLength) ? waveLength : currentLine;

        textLine.text = currentLine.ToString();
        textWaveLineCurrent.text = currentLine.ToString();
        textWaveLineEnd.text = waveLength.ToString();

        needUpdateSkillButton = true;
    }

    void EVENT_START_GAME()
    {
        objectSmokeRoot.SetActive(false);
        SetNextState(GameState.GOTO_READY);
    }

    void EVENT_GOTO_IDLE()
    {
        objectSmokeRoot.SetActive(false);
        SetNextState(GameState.GOTO_IDLE);
    }

    void EVENT_ALL_CLEAR()
    {
        var allClearGold = Mathf.RoundToInt(stageGoldSum * N5Config.Static.allClearRewardForGoldSum);
        EVENT_ADD_GOLD(allClearGold, true, true);
    }

    void EVENT_UI_MSG_GOOD(Vector3 inPosition)
    {
        if (onMessage)
        {
            return;
        }

        imageMsgGood.transform.position = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inPosition);
        StartCoroutine(CoroutineMsg(imageMsgGood, 0.75f));
    }

    void EVENT_UI_MSG_NICE(Vector3 inPosition)
    {
        if (onMessage)
        {
            return;
        }

        imageMsgNice.transform.position = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inPosition);
        StartCoroutine(CoroutineMsg(imageMsgNice, 0.5f));
    }

    void EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState inState)
    {
        if (m_State != GameState.ON_GAME)
        {
            return;
        }


        if (inState == N5UnitPlayer.PlayerState.IDLE)
        {
            bool displayShootTip = gameStarted && enemyForce.IsThereAnyMonster()
                                    && !onMessage && currentWave == 1
                                    && playerShotCount < N5Config.Static.displayTouchDragTipStage
                                    && !tipShoot.activeSelf && !spellManager.OnSpell()
                                    && !imageWarningMobApproach.gameObject.activeSelf;

            if (displayShootTip)
            {
                tipShoot.SetActive(true);
            }

            if (enableGuideKnightManage)
            {
                rootGuideKnightManageButton.SetActive(true);
                enableGuideKnightManage = false;
            }
        }

        if (inState == N5UnitPlayer.PlayerState.AIM)
        {
            if (imageWarningMobApproach.gameObject.activeSelf)
            {
                forceBreakAlert = true;
            }


            if (tipShoot.activeSelf)
            {
                tipShoot.SetActive(false);
            }
        }

        if (inState == N5UnitPlayer.PlayerState.ATTACK)
        {
            playerShotCount++;
        }

    }

    void EVENT_ADD_EXP(int inAddExp, Vector3 inFromPosition)
    {
        int currLevel = N5Inven.Static.princessLevel;
        long currExp = N5Inven.Static.princessExp;
        long currStart = N5Data.Static.GetExpFromLevelTable(currLevel);
        long currEnd = N5Data.Static.GetExpFromLevelTable(currLevel + 1);
        long prevEnd = 0;

        if (currLevel > 1)
        {
            prevEnd = N5Data.Static.GetExpFromLevelTable(currLevel - 1);
        }

        if (currExp + inAddExp >= currStart)
        {
            if (currEnd < 0)
            {
                N5Inven.Static.princessExp = currStart;
                imageGaugeExp.fillAmount = 1;
                EVENT_REFRESH_UI();
            }
            else
            {
                N5Inven.Static.princessLevel++;
                N5Inven.Static.princessExp += inAddExp;

                Analytics.CustomEvent("user_level_up", new Dictionary<string, object>
                    {
                      { "levelup", N5Inven.Static.princessLevel}
                    });

                if (LsGPGS.Static)
                {
                    LsGPGS.Static.ReportAchievementLevel(N5Inven.Static.princessLevel);
                }

                imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - currStart) / (currEnd - currStart);
                StartCoroutine("CoroutineLevelup");
            }
        }
        else
        {
            FlytoAddExp(inFromPosition, inAddExp);
        }
    }

    void EVENT_APPLY_FOOTHOLD_TEXTURE(Material materialFoothold)
    {
        if (materialFoothold)
        {
            materialFoothold.SetTexture("_MainTex", arrayLevelFoothold[currentTileSet]);
        }
    }

    void EVENT_DISPLAY_RECALL_TIP(bool inEnable)
    {
        if (inEnable)
        {
            if (!tipRecall.activeSelf)
            {
                tipRecall.SetActive(true);
            }
        }
        else
        {
            if (tipRecall.activeSelf)
            {
                tipRecall.SetActive(false);
            }
        }
    }

    void EVENT_STORE_INITIALIZED()
    {
        buttonShopGem.interactable = true;
    }

    void EVENT_STORE_BUY_GEM(int slotIndex)
    {
        var addedGemAmount = LsIApManager.Static.GetGiveGemFromGemStore(slotIndex);
        StartCoroutine("CoruotineEffectAddGem", addedGemAmount);

        N5Inven.Static.haveGem += addedGemAmount;
        N5Application.Static.Save();

        buttonSkill1.interactable = false;
        buttonSkill2.interactable = false;
        needUpdateSkillButton = true;
        StartCoroutine("CoroutineDelayedStoreGemActivate");
        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    void EVENT_STORE_BUY_GEM_FAIL()
    {
        StartCoroutine("CoroutineDelayedStoreGemActivate");
        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    void EVENT_UPGRADE_KNIGHT(int knightId)
    {
        StopCoroutine("CoroutineUpgradeDone");
        StartCoroutine("CoroutineUpgradeDone", knightId);
    }
}
