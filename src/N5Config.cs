/*
 * Holds game tuning values as public fields of one scene component and publishes it through
 * Static, where other code reads it, such as N5Application's guide checks and N5CollideWall's
 * speed threshold. Awake sets Static and OnDestroy clears it, so readers see null before this
 * component wakes and after it is destroyed. Field initializers are only defaults: values
 * serialized on the scene's component replace them.
 */
using UnityEngine;

public class N5Config : MonoBehaviour
{
    /// <summary>
    /// Compile-time constants, so unlike the fields below they cannot be changed on the component.
    /// </summary>
    public const string constVersion = "6.3(73)";
    public const string constAppId = "com.pelvovel.p007";

    public static N5Config Static = null;

    public float startUIGamePositionTop;
    public float startUIGamePositionBottom;

public Font[] arrayFont;
public int startWave = 1;
public int tileSetTotalCount = 5;
public int tileSetChangeWave = 20;

public int princessHP = 10;
    public int damageMobNormal = 1;
    public int damageMobMiniboss = 2;
    public int damageMobBoss = 3;
    public int baseKillPoint = 10;
public int unitBasePriceBuy = 8;
    public int unitPriceUpgrade = 2600;
public int defaultKnightId = 10001;

public int displayTouchDragTipStage = 10;
public int displayRecallTipStage = 5;
public int displaySkillTipCount1 = 1;
public int displaySkillTipCount2 = 5;
public int displaySkillTipCount3 = 5;
public int displayKnightManageTipCount = 5;
public int displayKnightManageGuideCount = 1;
public int displayMethoUseGuideCount = 1;
public int displaySpearUseGuideCount = 1;
public int displayKnightManageUseGuideCount = 1;
public int displayKnightUpgradeGuideCount = 1;
public int displayCannonGuideCount = 1;
public int displayCannonPurchaseGuideCount = 1;
public int displayCannonUpgradeGuideCount = 1;
public float unitRadius = 1.0f;

public int spellCostGemMetho = 5;
public int spellCostGemSpearTrap = 5;
public int spellCostGoldHeal = 1000;

    public int knightGCCost = 30;

public int stageIntervalPlayWithAd = 20;
    public int stageMaxJump = 101;

public int gotoReviewWaveTime = 5;
public int reviewRewardGem = 5;
public int shareRewardGem = 5;
public int gotoShareWaveTime = 5;
public int adDisplayInterval = 120;

public float maxGuideAngle = 82.5f;
    public int maxPlayOnceEffect = 3;

    public float speedIncreaseTime = 6.0f;
    /// <summary>
    /// Multiplies N5CollideWall's 3.25 z-speed threshold while speed-up is on.
    /// </summary>
    public float speedIncreaseRatio = 3.0f;
    public float recallTipDisplayTime = 15.0f;

    public float fireDelayDefault = 0.15f;
    public float fireDelayMin = 0.01f;

    /// <summary>
    /// 150 and 250 percent are 1.5 and 2.5 times the base damage.
    /// </summary>
    public int criticalDamagePercentMin = 150;
    public int criticalDamagePercentMax = 250;
    public float criticalDamageBasePercent = 0.05f;

    public float monsterMoveDuration = 5.0f;
    public float allClearRewardForGoldSum = 1.0f;
    
    public float startCameraAngleSpeed = 35;
    public float startCameraIdleZoom = 200;
    public float startCameraGameZoom = 305;
    public float startCameraIdleAngle = 30;
    public float startCameraGameAngle = 80;
    public float startUITransitionTime = 1.5f;
    public float startUIIdlePositionTop = 100;
    public float startUIIdlePositionBottom = -420;
    //==================== 스토어 ====================//
    public int storeGemNumberProductFree = 2;
    public int storeGemNumberProduct0 = 10;
    public int storeGemNumberProduct1 = 50;
    public int storeGemNumberProduct2 = 100;
    public int storeGemNumberProduct3 = 300;

    public int storeGoldUseGemForGold0 = 5;
    public int storeGoldUseGemForGold1 = 20;
    public int storeGoldUseGemForGold2 = 50;
    public int storeGoldUseGemForGold3 = 100;

    public int storeGoldGiveGoldForGold0 = 1000;
    public int storeGoldGiveGoldForGold1 = 10000;
    public int storeGoldGiveGoldForGold2 = 100000;
    public int storeGoldGiveGoldForGold3 = 300000;

    public int percentKnightManageImage0 = 10;
    public int percentKnightManageImage1 = 20;
    public int percentKnightManageImage2 = 30;

    public float bombDamageRatio = 0.5f;
    public float bombHpRatio = 1.5f;
    //===============================================//
    public int cannonActiveLevel = 20;
    public float cannonAttackSpeed = 0.5f;
    public float cannonFireAngle = 60;
    /// <summary>
    /// Six entries, the same count as arrayCannonDrumDefenceLevel and arrayCannonSkillType below,
    /// one per cannon slot by index.
    /// </summary>
    public int[] arrayCannonArrangePrice = new int[] { 100, 200, 300, 400, 500, 600 };
    public int cannonCannonballBuyPrice = 1000;
    public int cannonCannonballHaveMax = 10;
    /// <summary>
    /// Ten costs; GetCannonballMaxUpgrade returns this length, and the damage table below has
    /// eleven entries, one more.
    /// </summary>
    public int[] arrayCannonBallUpgradeCost = new int[] { 100, 210, 310, 410, 510, 610, 710, 810, 910, 1010 };
    public int[] arrayCannonBallDamageFromLevel = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
    //===============================================//
    void Awake()
    {
        Static = this;

        // Replaces any value the inspector or initializer gave with int.MaxValue each time the
        // component wakes.
        gotoReviewWaveTime = int.MaxValue;
    }

    void OnDestroy()
    {
        Static = null;
    }
    
    /// <summary>
    /// With the default ten-entry cost table this returns 10, and indexes 0 to 10 of
    /// arrayCannonBallDamageFromLevel all exist.
    /// </summary>
    public int GetCannonballMaxUpgrade()
    {
        return arrayCannonBallUpgradeCost.Length;
    }

    //==================== 기사 관리 창 ====================//
    /// <summary>
    /// List items whose rate and power labels are filled once every this many items.
    /// </summary>
    public int displayKnightPrefabPerFrameCount = 3;
    /// <summary>
    /// Skill-value thresholds of the rate icon on a maxed knight.
    /// </summary>
    public int displayKnightSkillValueRate099 = 99;
    public int displayKnightSkillValueRate100 = 100;
    /// <summary>
    /// Price of the next cannonball of a cannon holding N balls (index N, 0..cannonCannonballHaveMax):
    /// cannonCannonballBuyPrice, and 0 once the cannon is full.
    /// </summary>
    public int[] arrayCannonPrice = new int[] { 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 0 };
    /// <summary>
    /// Per cannon slot: defence-drum level (0 = none) and arrangement type (0 plus, 1 credit, 2 fast, 3 bomb).
    /// </summary>
    public int[] arrayCannonDrumDefenceLevel = new int[] { 1, 0, 0, 0, 0, 0 };
    public int[] arrayCannonSkillType = new int[] { 0, 1, 2, 3, 1, 2 };
}
