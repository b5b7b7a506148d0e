/*
 * Runs the UI effects and checks for one game session: the game-over sequence, first-time HUD
 * setup, the level-up presentation, gem and gold gain effects, boss and warning alerts, and the
 * tests that decide whether each spell or command button can be used. END_STATE and
 * CoroutineLevelup change global time. Level-up freezes Time.timeScale and then counts real time
 * with Time.realtimeSinceStartup, so its waits still finish while the game is paused. The message
 * coroutines set onMessage while they run and clear it at the end. The CanSpell* and
 * CanManageKnight checks read player, enemy, spell manager and inventory state together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class N5GameMaster : LsState<N5GameMaster.GameState> {
    /// <summary>
    /// Saves the wave reached before anything else, then stops the per-game polling coroutines.
    /// String-based StopCoroutine only stops coroutines that were started by name. The orbit camera
    /// script stays off while the camera shakes. After 3.5 seconds the shake is removed, the result
    /// is processed and the state machine moves to GOTO_IDLE.
    /// </summary>
    IEnumerator END_STATE() {
        N5Inven.Static.waveRecent   = currentWave;
        N5Application.Static.SaveGameRecent();
        StopCoroutine("CoroutineCheckAlert");
        StopCoroutine("CoroutineCheckSkillButton");
        StopCoroutine("CoroutineKnaightManageButton");
        orbitCamera.enabled                                     = false;
        objectSmokeRoot.SetActive(true);
        tipShoot.SetActive(false);
        imageGameOver.gameObject.SetActive(true);
        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
                
        // iTween.ScaleFrom animates from the given scale back to the current one. The game-over
        // image therefore grows from 10% to full size over 0.5 s with an elastic overshoot.
        Hashtable itweenHashScale                               = LsUtiliTween.AddHash_scale(null, imageGameOver.transform.localScale * 0.1f);
        itweenHashScale                                         = LsUtiliTween.AddHash_time(itweenHashScale, 0.5f);
        itweenHashScale                                         = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutElastic);
        iTween.ScaleFrom(imageGameOver.gameObject, itweenHashScale);

        // Each smoke emitter is cleared before it emits, so a second game over starts from empty
        // smoke.
        ParticleEmitter[] arrayEmitter                          = objectSmokeRoot.GetComponentsInChildren<ParticleEmitter>();
        foreach(ParticleEmitter aEmitter in arrayEmitter) {
            aEmitter.ClearParticles();
            aEmitter.Emit();
        }
        LsEventListener.Broadcast("EVENT_UI_PRINCESS_ENDING");
        
        // The shake is given a 100-second length, but RemoveTweenRecursive below ends it after the
        // 3.5-second wait.
        iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 100.0f);
        yield return new WaitForSeconds(3.5f);

        LsEventListener.Broadcast("EVENT_UI_ENDING_EVENT_ENDED");
        LsUtiliTween.RemoveTweenRecursive(Camera.main.gameObject);
        orbitCamera.enabled                                     = true;

        ProcessGameResult();
        imageGameOver.gameObject.SetActive(false);
        LsEventListener.Broadcast("EVENT_UI_PRINCESS_ANIMATION", "idle");
        SetNextState(GameState.GOTO_IDLE);
        NextState();        
    }

    /// <summary>
    /// Stage, wave and line are read and written only through the secure* holders' Get and Set.
    /// Every use in this class goes through these properties.
    /// </summary>
    int currentStage {
        get {return secureCurrentStage.Get();}
        set {secureCurrentStage.Set(value);}
    }

    int currentWave {
        get {return secureCurrentWave.Get();}
        set {secureCurrentWave.Set(value);}        
    }

    int currentLine {
        get {return secureCurrentLine.Get();}
        set {secureCurrentLine.Set(value);}        
    }

    /// <summary>
    /// TweenScale.Begin sets originScale as the end value. Overwriting from makes the text start at
    /// targetScale and bounce down. With the defaults it shrinks from 1.35x to originScale over
    /// 0.35 s, after inDelay seconds.
    /// </summary>
    public static void PlayEffectTextScaleByNGUITween(Vector3 originScale, UnityEngine.UI.Text inText, float targetScale = 1.35f, float inDelay = 0.0f) {
        TweenScale tweenScale                                   = TweenScale.Begin(inText.gameObject, 0.35f, originScale);
        tweenScale.delay                                        = inDelay;
        tweenScale.from                                         = targetScale * Vector3.one;
        tweenScale.method                                       = UITweener.Method.BounceOut;
    }

    /// <summary>
    /// Same bounce as the Text overload, applied to any GameObject.
    /// </summary>
    public static void PlayEffectTextScaleByNGUITween(Vector3 originScale, GameObject inTarget, float targetScale = 1.35f, float inDelay = 0.0f) {
        TweenScale tweenScale                                   = TweenScale.Begin(inTarget, 0.35f, originScale);
        tweenScale.delay                                        = inDelay;
        tweenScale.from                                         = targetScale * Vector3.one;
        tweenScale.method                                       = UITweener.Method.BounceOut;
    }

    /// <summary>
    /// The text is reset to originScale first, so a call made while an earlier bounce is still
    /// running does not start from a stretched size. Only the y scale is set. For example, origin y
    /// 1 and targetScale 3.5 make the text start 3.5 times taller and bounce back to 1 over 0.35 s.
    /// </summary>
    void PlayEffectTextScale(Vector3 originScale, UnityEngine.UI.Text inText, float targetScale = 1.35f) {
        inText.transform.localScale                             = originScale;
        Hashtable itweenHash                                    = LsUtiliTween.AddHash_y(null, originScale.y * targetScale);
        itweenHash                                              = LsUtiliTween.AddHash_time(itweenHash, 0.35f);
        itweenHash                                              = LsUtiliTween.AddHash_easetype(itweenHash, iTween.EaseType.easeOutBounce);
        iTween.ScaleFrom(inText.gameObject, itweenHash);
    }

    /// <summary>
    /// Puts the in-game HUD into its starting state. The skill and knight buttons start
    /// non-interactable, the ad counters are reset, and the skill costs and powers come from the
    /// current princess level. Wave and stage come from the scene's start wave, and line counters
    /// begin at "1".
    /// </summary>
    void InitUIControl() {
        buttonSkill1.interactable                               = false;
        buttonSkill2.interactable                               = false;
        buttonSkill3.interactable                               = false;
        buttonKnightManage.interactable                         = false;
        haveAdWatch                                             = false;
        watchAdCount                                            = 0;
        SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
        int powerSkill1                                         = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
        SetDigitWithScaling(powerSkill1, textSkillPower1);
        int powerSkill2                                         = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
        SetDigitWithScaling(powerSkill2, textSkillPower2);
        SetDigitWithScaling(0, textSkillPower3);
        SetDigitWithScaling(0, textSkill3);
        textKnightNew.gameObject.SetActive(false);
        // The HP max label copies the current HP text, so the bar starts full.
        textPricessHP.text                                      = princessHP.ToString();
        imagePricessHP.fillAmount                               = 1.0f;
        textPricessHPMax.text                                   = textPricessHP.text;
        currentWave                                             = N5SceneManager.Static.startWave;
        currentStage                                            = N5Data.Static.GetStartStageFromWave(N5SceneManager.Static.startWave);
        textWave.text                                           = N5SceneManager.Static.startWave.ToString();
        textLine.text                                           = "1";
        textWaveLineCurrent.text                                = "1";
        textWaveLineEnd.text                                    = N5Data.Static.GetWaveLength(currentWave).ToString();
        textBest.text                                           = N5Application.Static.saveData.maxWave.ToString();
        textAdWatchReward.text                                  = "?";
        textClearAdRewardGem.text                               = N5Config.Static.storeGemNumberProductFree.ToString();
        TweenEnableButton(buttonSkill1.gameObject,              false, 1.025f);
        TweenEnableButton(buttonSkill2.gameObject,              false, 1.025f);
        TweenEnableButton(buttonSkill3.gameObject,              false, 1.025f);
        TweenEnableButton(buttonKnightManage.gameObject,        false, 1.025f);
        // Gold is shown with a bounce only when the run starts past wave 1. At wave 1 the gold
        // label is left as it is.
        if(N5SceneManager.Static.startWave > 1) {
            SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
            PlayEffectTextScale(originalLocalScaleGold, textGold, 1.35f);
        }
        imageMobMoveTimer.fillAmount                            = 0.0f;
    }

    /// <summary>
    /// Stretches the arrow vertically from half height to full over 0.25 s, then shows it.
    /// </summary>
    void TweenScaleLevelupArrow(GameObject inTarget) {
        TweenScale twScale                                      = TweenScale.Begin(inTarget, 0.25f, Vector3.one);
        twScale.from                                            = new Vector3(1.0f, 0.5f, 1.0f);
        twScale.method                                          = UITweener.Method.Linear;
        inTarget.SetActive(true);
    }

    /// <summary>
    /// Both exit roots are hidden first, so at most one is visible afterwards. With inEnable false,
    /// both stay hidden. When a cross popup is valid, PopupCross is given exitRootWithCross;
    /// otherwise the plain exitRoot is shown.
    /// </summary>
    void EnableExitPopup(bool inEnable) {
        exitRoot.SetActive(false);
        exitRootWithCross.SetActive(false);
        if(inEnable) {
            bool isThereLink                                    = N5Data.Static.IsValidCrossPopup();
            if(isThereLink) {
                N5Data.Static.PopupCross(rawImageCrossPopup, exitRootWithCross);
            }
            else {
                exitRoot.SetActive(true);
            }
        }
    }

    /// <summary>
    /// True while either version of the exit popup is showing.
    /// </summary>
    bool IsEnableExitPopup() {
        return exitRoot.activeSelf || exitRootWithCross.activeSelf;
    }

    /// <summary>
    /// Takes a pooled yellow digit object and attaches it to inParent. With worldPositionStays
    /// false it keeps its local layout relative to the parent. It shows addAmount with the insert
    /// prefix, for example "+25", and starts the small (non-big) effect. The object is returned so
    /// callers can adjust it further.
    /// </summary>
    GameObject AddDigitEffectNormal(Transform inParent, int addAmount, string insert = "+") {
        GameObject aObject                                      = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW_NORMAL");
        aObject.SetActive(true);
        aObject.transform.SetParent(inParent, false);
        N5UIDigitEffect uiAddGold                               = aObject.GetComponent<N5UIDigitEffect>();
        SetDigitWithScaling(addAmount, uiAddGold.textDigit);
        uiAddGold.textDigit.text                                = uiAddGold.textDigit.text.Insert(0, insert);
        uiAddGold.StartEffect(false);
        return aObject;
    }

    /// <summary>
    /// Same as the other overload, but shifts both ends of the object's TweenPosition by offset.
    /// The effect then travels the same path, moved by offset. Objects without a TweenPosition are
    /// left unshifted.
    /// </summary>
    void AddDigitEffectNormal(Transform inParent, int addAmount, Vector3 offset, string insert = "+") {
        GameObject aObject                                      = AddDigitEffectNormal(inParent, addAmount, insert);
        TweenPosition twPos                                     = aObject.GetComponent<TweenPosition>();
        if(twPos) {
            twPos.from                                          += offset;
            twPos.to                                            += offset;
        }
    }

    /// <summary>
    /// Waits 0.25 s of real time, so the effect still plays while timeScale is 0. It then pulses
    /// the gem label in each root that is active and spawns a "+inAmount" pop on each of them.
    /// Finally it rewrites both store gem labels from the inventory and refreshes the rest of the
    /// UI.
    /// </summary>
    IEnumerator CoruotineEffectAddGem(int inAmount) {
        float startTime                                         = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 0.25f) {
            yield return null;    
        }
        if(startRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGem, 1.5f, 0.0f);
        }
        if(gameRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.5f, 0.0f);
        }
        if(storeGemRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGem, 1.5f, 0.0f);
        }
        if(storeGoldRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGem, 1.5f, 0.0f);
        }

        if(storeGemRoot.activeSelf) {
            AddDigitEffectNormal(textStoreGemHaveGem.transform, inAmount, "+");
        }

        if(storeGoldRoot.activeSelf) {
            AddDigitEffectNormal(textStoreGoldHaveGem.transform, inAmount, "+");
        }

        if(startRoot.activeSelf) {
            AddDigitEffectNormal(textHaveGem.transform, inAmount, "+");
        }

        if(gameRoot.activeSelf) {
            AddDigitEffectNormal(textHaveGemInGame.transform, inAmount, "+");
        }

        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
        EVENT_REFRESH_UI();
    }

    /// <summary>
    /// Gold version of the gem effect. It only pulses and pops the two store roots' gold labels
    /// after the 0.25 s real-time delay. It then rewrites both gem and gold labels in both stores
    /// from the inventory.
    /// </summary>
    IEnumerator CoroutineEffectAddGold(int inAmount) {
        float startTime                                         = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 0.25f) {
            yield return null;    
        }

        if(storeGemRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGold, 1.35f, 0.0f);
        }
        if(storeGoldRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGold, 1.35f, 0.0f);
        }
        if(storeGemRoot.activeSelf) {
            AddDigitEffectNormal(textStoreGemHaveGold.transform, inAmount, "+");
        }
        if(storeGoldRoot.activeSelf) {
            AddDigitEffectNormal(textStoreGoldHaveGold.transform, inAmount, "+");
        }
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
        EVENT_REFRESH_UI();
    }

    /// <summary>
    /// Polls for an available ad once per second for as long as the coroutine runs; nothing here
    /// stops it. Both buttons stay disabled until the first poll. WaitForSeconds uses scaled time,
    /// so polling stops while timeScale is 0.
    /// </summary>
    IEnumerator CoroutineAdWatchButton() {
        buttonWatchAd.interactable                              = false;
        buttonSkill3.interactable                               = false;
        textWatchAdReward.text                                  = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
        textWatchAdRewardInGame.text                            = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
        while(true) {
            yield return new WaitForSeconds(1.0f);
            bool isThereAd                                      = LsAdHelper.Static.IsThereAds();
            buttonWatchAd.interactable                          = isThereAd;
            buttonSkill3.interactable                           = isThereAd;
        }
    }

    /// <summary>
    /// Drains listAddGold as a first-in, first-out queue. It shows at most one "+gold" pop per 0.5
    /// s of accumulated scaled time, so bursts of gold are spread out instead of overlapping. For
    /// example, three queued entries appear about 0.5 s apart. Time.deltaTime is 0 when timeScale
    /// is 0, so the queue waits during pauses.
    /// </summary>
    IEnumerator CoroutineAddGoldEffect() {
        float                           timeAccum               = 0.0f;
        while(true) {
            if(timeAccum > 0.5f && listAddGold.Count > 0) {
                timeAccum                                       = 0.0f;
                N5UIDigitEffect.AddGoldData aData               = listAddGold[0];
                // Remove finds the first equal entry, and the head is the first, so this removes
                // index 0.
                listAddGold.Remove(aData);
                GameObject aObject                              = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW");
                aObject.SetActive(true);
                aObject.transform.SetParent(textGold.transform, false);
                N5UIDigitEffect uiAddGold                       = aObject.GetComponent<N5UIDigitEffect>();
                SetDigitWithScaling(aData.goldAmount, uiAddGold.textDigit);
                uiAddGold.textDigit.text                        = uiAddGold.textDigit.text.Insert(0, "+");
                uiAddGold.StartEffect(aData.isBig);
            }
            timeAccum                                           += Time.deltaTime;
            yield return null;
        }
    }


    /// <summary>
    /// Plays the level-up panel as a sequence of steps timed in real time while the game is frozen.
    /// It then restores time and applies the new level to the main HUD. Levels below 2 are raised
    /// to 2 first, so the "previous" level shown is at least 1. For example, level 1 becomes 2 and
    /// the panel shows 1 changing to 2.
    /// </summary>
    IEnumerator CoroutineLevelup() {
        timeScaleOldLevelup                                     = Time.timeScale;
        if(N5Inven.Static.princessLevel < 2) {
            N5Inven.Static.princessLevel                        = 2;
        }
        // The panel first shows the previous level's values and then animates them to the current
        // level, which has already been set.
        int levelCurrent                                        = N5Inven.Static.princessLevel - 1;
        int levelNext                                           = N5Inven.Static.princessLevel;
        textLevelupNext.text                                    = levelCurrent.ToString();
        // SKILL1
        int powerSkill1                                         = N5Data.Static.GetPowerFromLevelTable_Skill1(levelCurrent);
        int powerSkill2                                         = N5Data.Static.GetPowerFromLevelTable_Skill2(levelCurrent);
        int powerSkill1Next                                     = N5Data.Static.GetPowerFromLevelTable_Skill1(levelNext);
        int powerSkill2Next                                     = N5Data.Static.GetPowerFromLevelTable_Skill2(levelNext);
        textLevelupValueSkill1.text                             = powerSkill1.ToString();
        textLevelupValueSkill2.text                             = powerSkill2.ToString();
        textLevelupValueSkill1Next.text                         = powerSkill1Next.ToString();
        textLevelupValueSkill2Next.text                         = powerSkill2Next.ToString();
        textLevelupValueSkill1Next.gameObject.SetActive(true);
        textLevelupValueSkill2Next.gameObject.SetActive(true);
        imageLevelupValueSkill1Arrow.gameObject.SetActive(false);
        imageLevelupValueSkill2Arrow.gameObject.SetActive(false);

        textLevelupDesc1.gameObject.SetActive(false);
        textLevelupDesc2.gameObject.SetActive(false);
        textLevelupDesc3.gameObject.SetActive(false);
        textLevelupDesc4.gameObject.SetActive(false);

        // INSERT VALUE
        textLevelupHave.text                                    = N5Inven.Static.GetHaveKnightActive().ToString();
        textLevelupHaveMax.text                                 = N5Data.Static.GetMaxKnightLevelTable(levelCurrent).ToString();
        textLevelupHealth.text                                  = N5Data.Static.GetHpFromLevelTable(levelCurrent).ToString();

        levelupRoot.SetActive(true);
        LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.LEVEL_UP);
        // This wait runs in scaled time, before the freeze. After this point WaitForSeconds would
        // never finish, so the steps below count Time.realtimeSinceStartup instead.
        yield return new WaitForSeconds(0.25f);
        Time.timeScale                                          = 0f;
        float startTime                                         = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 0.5f) {
            yield return null;
        }
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupNext, 1.35f, 0.0f);
        textLevelupNext.text                                    = levelNext.ToString();
        startTime                                               = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 0.5f) {
            yield return null;
        }
        // The skill lines and arrows are animated only when that skill's power rises at this
        // level. Otherwise that step and its 0.5 s wait are skipped.
        if(powerSkill1Next > powerSkill1) {
            textLevelupDesc1.gameObject.SetActive(true);
            PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc1, 1.35f, 0.0f);
            startTime                                           = Time.realtimeSinceStartup;

            TweenScaleLevelupArrow(imageLevelupValueSkill1Arrow.gameObject);
            while(Time.realtimeSinceStartup - startTime < 0.5f) {
                yield return null;
            }
        }
        if(powerSkill2Next > powerSkill2) {
            textLevelupDesc2.gameObject.SetActive(true);
            PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc2, 1.35f, 0.0f);
            startTime                                           = Time.realtimeSinceStartup;

            TweenScaleLevelupArrow(imageLevelupValueSkill2Arrow.gameObject);
            while(Time.realtimeSinceStartup - startTime < 0.5f) {
                yield return null;
            }
        }
        startTime                                               = Time.realtimeSinceStartup;
        textLevelupDesc3.gameObject.SetActive(true);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc3, 1.35f, 0.0f);
        textLevelupHaveMax.text                                 = N5Data.Static.GetMaxKnightLevelTable(levelNext).ToString();
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHaveMax, 1.5f, 0.0f);
        while(Time.realtimeSinceStartup - startTime < 0.5f) {
            yield return null;
        }
        startTime                                               = Time.realtimeSinceStartup;
        textLevelupDesc4.gameObject.SetActive(true);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc4, 1.35f, 0.0f);
        textLevelupHealth.text                                  = N5Data.Static.GetHpFromLevelTable(levelNext).ToString();
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHealth, 1.5f, 0.0f);
        while(Time.realtimeSinceStartup - startTime < 0.5f) {
            yield return null;
        }

        // Holds the finished panel on screen for 5 seconds of real time.
        startTime                                               = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - startTime < 5.0f) {
            yield return null;
        }

        levelupRoot.SetActive(false);
        // The saved timeScale is restored, but never below 1. A level-up that starts while time is
        // slowed or paused therefore resumes at normal speed.
        Time.timeScale                                          = timeScaleOldLevelup < 1.0f ? 1.0f : timeScaleOldLevelup;
        yield return new WaitForSeconds(0.5f);

        LevelupMainUI();
    }

    /// <summary>
    /// Applies the princess's current level to the HUD and inventory. It plays the particle and
    /// player effects, refreshes the level, max-knight, HP and skill labels with a tall bounce, and
    /// refills HP to the level's table value. It then fills open knight slots from the reserve.
    /// </summary>
    void LevelupMainUI() {
        Vector3 originPos                                       = princessRoot.transform.position;
        particleLevelup.gameObject.SetActive(true);
        particleLevelup.Clear();
        particleLevelup.Play();
        playerScript.LevelupEffect();
        textPrincessLevel.text                                  = N5Inven.Static.princessLevel.ToString();
        textPrincessLevelStart.text                             = textPrincessLevel.text;
        textHaveMax.text                                        = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel).ToString();
        PlayEffectTextScale(Vector3.one, textHaveMax, 3.5f);
        princessHP                                              = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
        textPricessHP.text                                      = princessHP.ToString();
        textPricessHPMax.text                                   = princessHP.ToString();
        imagePricessHP.fillAmount                               = 1.0f;
        PlayEffectTextScale(Vector3.one, textPricessHPMax, 3.5f);
        PlayEffectTextScale(Vector3.one, textPricessHP, 3.5f);
        SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
        int power1                                              = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
        SetDigitWithScaling(power1, textSkillPower1);
        PlayEffectTextScale(Vector3.one, textSkill1, 3.5f);
        PlayEffectTextScale(Vector3.one, textSkillPower1, 3.5f);
        int power2                                              = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
        SetDigitWithScaling(power2, textSkillPower2);
        PlayEffectTextScale(Vector3.one, textSkillPower2, 3.5f);
        // Removes any tweens on the princess and puts it back where it stood before the effects.
        LsUtiliTween.RemoveTweenRecursive(princessRoot);
        princessRoot.transform.position                         = originPos;
        // Reserve
        List<N5Inven.Unit> list                                 = N5Inven.Static.GetUnitList();
        List<N5Inven.Unit> listReserve                          = N5Inven.Static.GetUnitListReserve();
        int maxUnit                                             = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        // Units are taken from the end of the reserve, one per free slot, while the reserve lasts.
        // For example, a max of 5 with 3 units gives 2 slots. If the reserve holds only 1 unit, 1
        // is added and the second pass does nothing.
        int addCount                                            = maxUnit - list.Count;
        if(addCount > 0) {
            for(int i = 0; i < addCount; i++) {
                if(listReserve.Count > 0) {
                    N5Inven.Unit aUnit                          = listReserve[listReserve.Count - 1];
                    N5Inven.Static.AddUnitDirect(aUnit.tableID);
                    listReserve.Remove(aUnit);
                }
            }
        }
        EVENT_REFRESH_UI();
    }

    /// <summary>
    /// Shows the boss alert image loaded from Resources at imagePath, with onMessage set for the
    /// whole run. During ON_GAME it zooms the camera to 195, waits 2 s, then increases the zoom by
    /// 200 per second until it passes the original value, which is then set exactly. From 195 to an
    /// original of 300, that takes about 0.5 s. In any other state it just waits 3 s.
    /// </summary>
    IEnumerator CoroutineBossAlert(string imagePath) {
        onMessage                                               = true;
        bossAlertRoot.SetActive(true);
        Sprite alertSprite                                      = Resources.Load<Sprite>(imagePath);
        imageBossAlert.sprite                                   = alertSprite;
        imageBossAlert.SetNativeSize();
        if(GetState() == N5GameMaster.GameState.ON_GAME) {
            float zoomOriginal                                  = 0.0f;
            // This local orbitCamera hides the class field of the same name inside this method.
            OrbitCamera orbitCamera                             = Camera.main.GetComponent<OrbitCamera>();
            if(orbitCamera) {
                zoomOriginal                                    = orbitCamera.GetZoom();
                orbitCamera.SetZoom(195.0f);
            }
            yield return new WaitForSeconds(2.0f);

            while(true) {
                float zoomCurrent                               = orbitCamera.GetZoom();
                orbitCamera.SetZoom(zoomCurrent + Time.deltaTime * 200.0f);
                if(orbitCamera.GetZoom() > zoomOriginal) {
                    orbitCamera.SetZoom(zoomOriginal);
                    break;
                }
                yield return null;
            }
        }
        else {
            yield return new WaitForSeconds(3.0f);
        }
        GameSaveData saveData                                   = N5Application.Static.saveData;
        // While the meteor guide has been shown fewer times than the configured count, the guide
        // is shown and the count goes up. The player is also given gems equal to the meteor cost,
        // and the save is written.
        if(saveData.guideUseMethoDisplay < N5Config.Static.displayMethoUseGuideCount) {
            rootGuideSkillMetho.SetActive(true);
            saveData.guideUseMethoDisplay++;
            N5Inven.Static.haveGem                              += N5Config.Static.spellCostGemMetho;
            N5Application.Static.Save();
            EVENT_REFRESH_UI();
        }
        bossAlertRoot.SetActive(false);
        onMessage                                               = false;
    }

    /// <summary>
    /// Pops a message image in, keeps it for inDuration seconds, fades it out in 0.1 s and hides
    /// it. onMessage is set for the whole run. Every child graphic's alpha is first reset to 1,
    /// because the previous run of the same image ended faded to 0.
    /// </summary>
    IEnumerator CoroutineMsg(UnityEngine.UI.Image imageMsg, float inDuration) {
        onMessage                                               = true;
        // The one-frame wait means the image is only shown from the next frame.
        yield return null;
        imageMsg.gameObject.SetActive(true);
        UnityEngine.UI.Graphic[] arrayGraphic                   = imageMsg.gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>();
        foreach(UnityEngine.UI.Graphic aGraphic in arrayGraphic) {
            aGraphic.color                                      = new Color(aGraphic.color.r, aGraphic.color.g, aGraphic.color.b, 1.0f);
        }
        Hashtable itweenHashScale                               = LsUtiliTween.AddHash_scale(null, originalLocalScaleAlert * 0.1f);
        itweenHashScale                                         = LsUtiliTween.AddHash_time(itweenHashScale, 0.5f);
        itweenHashScale                                         = LsUtiliTween.AddHash_easetype(itweenHashScale, iTween.EaseType.easeOutElastic);
        iTween.ScaleFrom(imageMsg.gameObject, itweenHashScale);
        yield return new WaitForSeconds(inDuration);
        Hashtable itweenHashAlpha                               = LsUtiliTween.AddHash_alpha(null, 0.0f);
        itweenHashAlpha                                         = LsUtiliTween.AddHash_time(itweenHashAlpha, 0.1f);
        itweenHashAlpha                                         = LsUtiliTween.AddHash_looptype(itweenHashAlpha, iTween.LoopType.none);
        iTween.FadeTo(imageMsg.gameObject, itweenHashAlpha);

        yield return new WaitForSeconds(0.1f);
        // The fade tween is removed before hiding, so it does not carry over to the next time the
        // image is shown.
        LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);
        imageMsg.gameObject.SetActive(false);
        onMessage                                               = false;
    }

    /// <summary>
    /// Restarts the warning image's tweeners from the beginning. It then waits until
    /// forceBreakAlert is set or 100 seconds of scaled time pass, whichever comes first; the
    /// inDuration argument is not used.
    /// </summary>
    IEnumerator CoroutineAlert(float inDuration) {
        onMessage                                               = true;
        imageWarningMobApproach.gameObject.SetActive(true);
        UITweener[] arrayTween                                  = imageWarningMobApproach.gameObject.GetComponents<UITweener>();
        foreach(UITweener uiTweener in arrayTween) {
            uiTweener.ResetToBeginning();
            uiTweener.PlayForward();
        }
        float                           timeAccum               = 0.0f;
        while(true) {
            if(timeAccum > 100.0f || forceBreakAlert) {
                break;
            }
            timeAccum                                           += Time.deltaTime;
            yield return null;
        }
        // The flag is cleared on exit so the next alert is not cut short at once.
        forceBreakAlert                                         = false;
        imageWarningMobApproach.gameObject.SetActive(false);
        onMessage                                               = false;
    }

    /// <summary>
    /// The meteor button is usable only when all of these hold: a monster exists, meteor use is
    /// allowed, this wave's meteor has not been spent, and the spell manager allows it. While the
    /// meteor guide is showing, the button is usable regardless. Gem cost is checked separately in
    /// CanSpellMetho.
    /// </summary>
    bool CanSpellMethoEnableButton() {
        bool isOk                                               = enemyForce.IsThereAnyMonster() &&
                                                                  N5Application.Static.CanUseMetho() &&
                                                                  canSkillMeteoPerWave &&
                                                                  spellManager.CanSpell(N5Spell.Type.METHO);
        isOk                                                    = isOk || rootGuideSkillMetho.activeSelf;
        return isOk;
    }

    bool CanSpellSpearTrapEnableButton() {
        Vector3 target                                          = objectSpearMark.transform.position;
        // The trap slot is the player's x distance from the enemy area's left edge, in steps of 4
        // units. For example, player x 10 and left edge x 2 give floor(8 / 4) = slot 2.
        int spearTrapIndex                                      = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4.0f);
        bool isOk                                               = enemyForce.IsThereAnyMonsterOnSpearTrap(spearTrapIndex) &&
                                                                  canSkillSpearPerWave && 
                                                                  N5Application.Static.CanUseSpear() &&
                                                                  playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE && 
                                                                  spellManager.CanSpell(N5Spell.Type.SPEAR_TRAP);
        // While the spear guide is showing, the button is enabled regardless of the checks above.
        isOk                                                   = isOk || rootGuideSkillSpear.activeSelf;
        return isOk;
    }

    /// <summary>
    /// Adds the gem cost to the button check. A visible guide still needs enough gems here.
    /// </summary>
    bool CanSpellMetho() {
        return CanSpellMethoEnableButton() && 
               (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemMetho);
    }

    bool CanSpellSpearTrap() {
        return CanSpellSpearTrapEnableButton() && 
               (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemSpearTrap);
    }

    /// <summary>
    /// Knight management needs all of these: an idle player, the feature allowed, no tip showing,
    /// the ON_GAME state, and no spell in progress.
    /// </summary>
    bool CanManageKnight() {
        bool isInIdle                                           = playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE;
        return isInIdle && N5Application.Static.CanUseManageKnight() && !tipObject.activeSelf && 
               m_State == GameState.ON_GAME && !spellManager.OnSpell();
    }

    /// <summary>
    /// The heal price is the per-HP cost times the missing HP. For example, max HP 100, current 70
    /// and cost 2 give a gap of 30, so 60 gold is needed. Full HP blocks healing even though the
    /// gold test would pass with a gap of 0.
    /// </summary>
    bool CanSpellHeal() {
        int gap                                                 = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
        return  N5Inven.Static.haveGold >= N5Inven.Static.GetSpellCostHeal() * gap &&
                princessHP < N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) &&
                spellManager.CanSpell(N5Spell.Type.HEAL);
    }
}
