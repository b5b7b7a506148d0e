using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.GameState> {
    /// <summary>
    /// When true, Start does not call StartGame, while the rest of the launch sequence still runs.
    /// </summary>
    public bool testFxMode;

    public Transform transformSpawnPlayer;
    public Transform transformGold;

    public GameObject objectSmokeRoot; //사용되지 않음
    public GameObject objectSpearMark; //사용되지 않음

    public int currentTileSet;
    public GameObject[] arrayLevelGrahpic;
    public Texture[] arrayLevelFoothold;

    /// <summary>
    /// The order follows the cannon slots that the slot buttons refer to.
    /// </summary>
    public Transform[] arrayTransformCannon;


    [HideInInspector]
    public N5UnitPlayer playerScript;

    [HideInInspector]
    public N5EnemyForce enemyForce;

    private bool gameStarted;
    private bool newRecord;

    private int stageGoldSum;
    private int stageMobKillCount;
    private bool stageOccurBossKill;

    private N5SpellManager spellManager;
    private OrbitCamera orbitCamera;

    //현재 진행을 보여주는 숫자. 게임 시작 공간에서 0, 게임 시작으로 갈때 1, 몬스터를 웨이브 설치로 갈때 2, 전투 장소에서 3, 전투에서 승리하면 4
    private int tipProgress;

    //보상 광고 누적치
    private int adWatchRewardCurrent;

    private int princessHP;
    private int playerShotCount;

    //게임 튜토리얼에서 안내 메시지 카운트. 게임 중인 상태에서 2개의 튜토리얼 메시지를 다 본 다음에는 이 값을 highest로 해서 게임 시작으로 보내게 됨
    private int tipClearCount;

    //한 웨이브에서 운석을 쓸 수 있었는가? 웨이브가 바뀌면 false가 됐다가 운석을 사용하면 true가 됨
    private bool canSkillMeteoPerWave = true;

    //한 웨이브에서 강습을 쓸 수 있었는가? 웨이브가 바뀌면 false가 됐다가 강습을 사용하면 true가 됨
    private bool canSkillSpearPerWave = true;

    private bool haveReachedFinalWave;
    private bool forceBreakAlert;
    private bool enableGuideKnightManage;

    private bool permissionGranted;
    private bool permissionDenied;
    private AndroidPermission permissionCheck;

    /// <summary>
    /// These collections are created at field initialisation, so they are non-null even before
    /// Awake runs.
    /// </summary>
    private List<N5UIDigitEffect.AddGoldData> listAddGold = new List<N5UIDigitEffect.AddGoldData>();
    private List<int> listNewKnightId = new List<int>();

    private bool onPressed;
    private bool onClicked;
    private bool aimStarted;
    private float lockAccum;
    private Vector3 clickPosition;
    private Vector3 movePosition;
    private Vector3 movePositionPrev;
    private Vector3 releasePosition;
    /// <summary>
    /// This field holds the drag offset between input positions during aiming.
    /// </summary>
    private Vector3 positionDelata;

    public Text textVersion;
    public Text textGold;
    public Text textHave;
    public Text textHaveSlash;
    public Text textHaveMax;

    public Image imageGameLogo;
    public Image imageGameLogoKorean;
    public Image imageGameLogoTileChange;
    public Image imageGameLogoKoreanTileChange;

    public Image imageTileChange;
    public GameObject tileChangeBonus;

    public Image imageGoldBG;

    public Text textBest;
    public Text textPrincessLevel;
    public Text textPrincessLevelStart;
    public Text textExpCurrent;
    public Text textExpTarget;
    public Text textWave;
    public Text textLine;
    public Text textWaveLineCurrent;
    public Text textWaveLineEnd;
    public Image imageGaugeExp;
    public Image imageReady;
    public Image imageGameStart;
    public Image imageGameOver;
    public Image imageMsgGood;
    public Image imageMsgNice;
    public Image imageWarningMobApproach;
    public Button buttonPause;
    public Image imageAdWatchRewardBG;
    public Text textAdWatchReward;

    public Button buttonSkill1;
    public Text textSkill1;
    public Text textSkillPower1;
    public Button buttonSkill2;
    public Text textSkill2;
    public Text textSkillPower2;
    public Button buttonSkill3;
    public Text textSkill3;
    public Text textSkillPower3;
    public GameObject tipSkill1;
    public GameObject tipSkill2;
    public GameObject tipSkill3;
    public GameObject tipKnightManage;
    public GameObject tipKnightUpgrade;
    public GameObject tipKnightUpgrade1;
    public Text textKnightManagePower;
    public Text textKnightNew;
    public GameObject tipKnightManageRemove;

    //기량관리 메뉴에서 영웅 선택 후 출격을 하면 페이지를 최상단으로 되돌리기 위해 사용
    public ScrollRect scrollRectKnightManage;
    public Image imageKnightManage0, imageKnightManage1, imageKnightManage2; //순번별 선택되어 있는 기사의 아이콘 이미지

    public GameObject eventPopupRoot;
    public RawImage rawImagePopup;
    public RawImage rawImageCrossPopup;
    public GameObject rootArrivePopup; //기사가 새로 생길 때 출현하는 팝업의 최상위 오브젝트
    public GameObject[] arrayArrivePopup; //기사 랜덤별 팝업들. 순서가 중요함(기사 데이터에 쓰이는 순서대로)
    public Toggle[] arrayToggleNewArriveNoPopup; //기사가 새로 왔을 때, 팝업 띄우지 않도록 하는 체크박스. 기사 데이터에 쓰이는 순서대로
    public Image[] arrayTipOnClear;
    public ParticleSystem particleLevelup;

    public GameObject startRoot;
    public GameObject gameRoot;
    public GameObject pauseRoot;
    public GameObject reviewRoot;
    public GameObject shareRoot;
    public GameObject storeGemRoot;
    public GameObject storeGoldRoot;
    public GameObject exitRoot;
    public GameObject exitRootWithCross;
    public GameObject topRoot;
    public GameObject bottomRoot;
    public GameObject prefabCanvasPlay;
    public GameObject princessRoot;
    public GameObject canvasRestart;
    public GameObject reviewIcon;
    public GameObject reviewOK;
    public Text textReviewMessage;
    public Transform scoreRoot;
    public RectTransform canvasRoot;

    public GameObject canvasSetting;
    public GameObject canvasLanguage;
    public Button buttonLogout;
    public Button buttonLeaderboardResult;
    public Button buttonContinue;
    public Button buttonDatabakcup;
    public Button buttonDataRestore;
    public Button buttonSettingClose;
    public GameObject backupMessageRoot;
    public GameObject backupWarnRoot;
    public Text textBackupMessage;
    public Toggle toggleBGM_On;
    public Toggle toggleBGM_Off;
    public Toggle toggleFxSound_On;
    public Toggle toggleFxSound_Off;
    public Toggle toggleQuality_High;
    public Toggle toggleQuality_Low;
    public Dropdown dropDownLanguage;

    public GameObject tipShoot;
    public GameObject tipRecall;

    public Text textPricessHP;
    public Text textPricessHPMax;
    public Image imagePricessHP;
    public Image imageMobMoveTimer;
    public Image imageTimerMark;
    public Image imageTimerMarkRed;
    public GameObject objectTimerHurryUp;

    public GameObject clearRoot;
    public Image imageClearTitleEng;
    public Image imageClearTitleKor;

    public Text textClearStageNo;
    public Text textClearBestScore;
    public Image imageClearNewRecord;
    public Image imageClearShareIconGoogle;
    public Image imageClearShareIconApple;
    public Button buttonClearNext;
    public Button buttonClearOK;
    public Text textClearMessage; //성공했을 때
    public Text textClearFailMessage; //실패 했을 때, 이걸 클리어 옆에 "FAIL"로 표시하고 클리어 메시지에는 실패 메시지로
    public Text textClearAdRewardGem;
    public Button buttonClearWatchAd;
    public Text textClearReward;

    public GameObject resultRoot;
    public Text textResultStageNo;
    public Text textResultStageNoBest;
    public Image imageResultNewRecord;
    public Image imageResultShareIconGoogle;
    public Image imageResultShareIconApple;

    public GameObject bossAlertRoot; //보스의 경우만 true로 켜고 끌 것
    public Image imageBossAlert; //보스 나품별 아이콘이 알림창에 뜬다

    public GameObject levelupRoot;
    public Text textLevelupNext; //다음 레벨업까지 몬스터 몇 마리가 남았는지
    public Text textLevelupValueSkill1; //운석 스킬 데미지
    public Text textLevelupValueSkill1Next;
    public Image imageLevelupValueSkill1Arrow;
    public Text textLevelupValueSkill2; //강습 스킬 데미지
    public Text textLevelupValueSkill2Next;
    public Image imageLevelupValueSkill2Arrow;
    public Text textLevelupHave;
    public Text textLevelupHaveMax;
    public Text textLevelupHealth; //_maxHealth
    public Text textLevelupDesc1; //도시 체력이 2 회복되었습니다!
    public Text textLevelupDesc2; //도시 체력 최대치가 5 상승했습니다!
    public Text textLevelupDesc3; //몬스터 수 표시
    public Text textLevelupDesc4; //몬스터 수 표시

    //튜토리얼 중 화살표 표시 및 설명
    public GameObject tipObject; //튜토리얼 최상위 오브젝트
    public Image imagetipFinger; //손가락 화살표 오브젝트
    public Image imagetipTouch; //손가락 터치 이미지
    public Image imagetipDrag; //손가락 드래그 이미지
    public Image imagetipFire; //섬광 불꽃 이미지

    public GameObject knightObject;

    //기사를 교체하는 버튼
    public Button buttonKnightManage;

    //기사 풀에서 선택된 것을 취소하는 버튼
    public Button buttonKnightManageDelete;
    public Text textKnightPower;
    public Text textKnightNumber;

    //할 수 있는 기사가 몇 명인가
    public Text textKnightNumberTotal;

    public GameObject rootKnightView;
    public GameObject rootCannonballView;
    public GameObject knightContents;
    public GameObject knightTemplate;
    public GameObject cannonBallContents;
    public GameObject cannonBallTemplate;
    public GameObject knightTemplateSpecial;
    public GameObject knightArriveTip;

    //왼쪽에서 오른쪽으로, 좌포대, 중앙, 우포대
    public Button[] arrayButtonCannonSlot;
    /// <summary>
    /// Indexes match arrayButtonCannonSlot, left cannon to right cannon.
    /// </summary>
    public Image[] arrayImageCannonSlot;
    public Sprite spriteCannonOccufied;
    public Sprite spriteCannonEmpty;
    public GameObject cannonBuyConfirm; //포대 구입 확인창. 캔버스 최상위 부분 오브젝트
    public Image imageKnightManageHeroIcon;
    public Image imageKnightManageCannonIcon;
    public Text textCannonNonActiveMessage; //포대가 비었을 때 보여주는 문장

    //구입 가격. 포대 업그레이드할 때는 이 텍스트를 사용하지 않으므로, 업그레이드할 때는 알아서 값을 대입시켜주니 하드코딩하지 말 것
    public Text textCannonBuyPrice;

    //팝업
    public Image knightArriveIcon; //캔버스 최상위 부분에 있는 기사 팝업부의 영웅 얼굴
    public Text knightArrivePower; //캔버스 최상위 부분에 있는 기사 팝업부의 전력치 수치(숫자 카운트 효과를 적용하니, C# 변수는 n5_card.power 방식으로 처리할 것
    public GameObject knightSharePermission;
    public GameObject knightSpecialDetail; //신규 기사 등장 때 이 팝업이 뜸
    public Text textKnightSpecialDetailName;
    public Text textKnightSpecialDetail;
    public Text textKnightSpecialDetail2;
    public Text textKnightSpecialDetailPower;
    public Text textKnightSpecialDetailPowerUp;
    public Image imageKnightSpecialDetailLevel;
    public Image imageKnightSpecialDetailPowerup;
    public Image imageKnightSpecialDetail; //캔버스 최상위 부분에 있는 기사 팝업부의 XX길드 형태 멤버 등장 팝업
    public N5UIDialogUpgrade dialogUpgrade;
    public RectTransform transformKnightSpecialDetail;

    //용병 관리 창에서 보유 기사들 중에 출격 리스트에 넣어둔 것인지의 체크
    public Toggle toggleJoinWar;

    public Text textHaveGem;
    public Text textHaveGold;
    public Text textHaveGemInGame;
    public Text textHaveGoldInGame;
    public Text textKnightManageGoldHave;
    public Text textKnightManageGemHave;
    public Button buttonShopGem;
    public Button buttonWatchAd;
    public Text textWatchAdReward;
    public Text textWatchAdRewardInGame;

    public Button buttonStoreGemWatchAd;
    public Image imageStoreGemWatchAd;
    public Text textStoreGemHaveGem;
    public Text textStoreGemHaveGold;
    public Text textStoreGemNumberFree;
    public Text textStoreGemNumber0;
    public Text textStoreGemNumber1;
    public Text textStoreGemNumber2;
    public Text textStoreGemNumber3;
    public Text textStoreGemPrice0;
    public Text textStoreGemPrice1;
    public Text textStoreGemPrice2;
    public Text textStoreGemPrice3;
    public Text textStoreGemAdRemainTime;
    public GameObject objectStoreGemFrontLayer;

    public Button buttonStoreGoldWatchAd;
    public Image imageStoreGoldWatchAd;
    public Text textStoreGoldHaveGem;
    public Text textStoreGoldHaveGold;
    public Text textStoreGoldNumberFree;
    public Text textStoreGoldChangeGold0;
    public Text textStoreGoldChangeGold1;
    public Text textStoreGoldChangeGold2;
    public Text textStoreGoldChangeGold3;
    public Text textStoreGoldUseGem0;
    public Text textStoreGoldUseGem1;
    public Text textStoreGoldUseGem2;
    public Text textStoreGoldUseGem3;
    public Button buttonStoreGoldChangeGold0;
    public Button buttonStoreGoldChangeGold1;
    public Button buttonStoreGoldChangeGold2;
    public Button buttonStoreGoldChangeGold3;
    public Image imageStoreGoldChangeGold0;
    public Image imageStoreGoldChangeGold1;
    public Image imageStoreGoldChangeGold2;
    public Image imageStoreGoldChangeGold3;
    public Text textStoreGoldAdRemainTime;

    public GameObject rootGuideKnightManage;
    public GameObject rootGuideSkillMetho;
    public GameObject rootGuideSkillSpear;
    public GameObject rootGuideKnightManageButton;
    public GameObject rootGuideCannonManage;
    public GameObject rootGuideCannonPurchase;
    public GameObject rootGuideCannonUpgrade;

    //용사들 중 하나가 포대에 타서 발사하는 GC 모드
    public GameObject rootGC;
    public Animator animGCStart;
    public Animator animGCEnd;
    public Image imageGCKnight;
    public Text textGCKnightPower;
    public Text textGCKnightCost;

    public Animator animGetSpecial; //특수 기사를 얻었을 때만 연출되는 오브젝트. 레어 기사 버튼 무력화를 방지하기 위해 GC 이펙트 오브젝트와 별도로 처리
    public Image imageGetSpecialKnightIcon;
    public Text textGetSpecialName;
    public Text textGetSpecialAttack;
    public Text textGetSpecialDesc;
    public Text textGetSpecialDesc2;

    public Animator animUpgradeDone;
    public Image imageUpgradeDoneIcon;
    public Image imageSecondArrow;
    public Image imageStarBefore;
    public Image imageStarAfter;
    public Text textUpgradeDoneTitle;
    public Text textUpgradeDoneAttackPrev;
    public Text textUpgradeDoneAttack;
    public Text textUpgradeDoneDescPrev;
    public Text textUpgradeDoneDesc;
    public Text textUpgradeDoneDesc2Prev;
    public Text textUpgradeDoneDesc2;
    public Button buttonCloseUpgradeDone;

    public Image imageBackupIOS;
    public Image imageBackupAndroid;
    public Image imageRestoreIOS;
    public Image imageRestoreAndroid;
    public Button buttonLeaderBoardIOS;
    public Button buttonLeaderBoardAndroid;
    public Button buttonAchievementIOS;
    public Button buttonAchievementAndroid;

    public Toggle toggleKnightDisplayNormal;
    public Toggle toggleKnightDisplaySpecial;
    public Toggle toggleKnightDisplayCannon;
    public Text textKnightDisplayNormalNewArrive;
    public Text textKnightDisplaySpecialNewArrive;

    /*
        선택된 기사의 구성 요소 구분
        0 = 데이터의 n5_npc에 있는 전체 기사  
        1 = 영입으로 오픈되는 스페셜 기사    
        2 = 포대
    */
    private KnightDisplay knightDisplay = KnightDisplay.NORMAL;

    //최근에 영입한 기사의 ID
    private int kinghtGetRecentID = -1;

    /*
        C# 변수 저장소에 직접 쓰지 않고 UI 버튼에서 참조하기 위한 변수 선언.
        -1은 미선택(또는 취소) 상태, 0,1,2는 각각 포대 1,2,3의 구매 또는 업그레이드 의미
    */
    private int cannonRecentSelected;

    //용병이 가진 게 전력치가 몇인지
    private int knightPowerOnManage;

    //용병이 몇 명인지
    private int knightNumberOnManage;

    //가장 전력치가 높은 용병은 누구인지
    private int knightStrongestOnManage;

    private Vector3 originalLocalScaleGold;
    private Vector3 originalLocalScaleAttack;
    private Vector3 originalLocalScaleWave;
    private Vector3 originalLocalScaleAlert;
    private Vector3 originalLocalScaleAdReward;
    private bool onMessage;
    private bool onFireballMark;
    private bool needUpdateSkillButton;
    private bool haveAdWatch;
    private bool needGobackStore;
    private bool onArrangeKnightItem;

    //hp와 달리 게임 시작용 기본값을 gold에서 배정하지 않고 여기서 배치
    private NorionGuard.CSecureVar<int> secureCurrentStage = new NorionGuard.CSecureVar<int>();
    private NorionGuard.CSecureVar<int> secureCurrentWave = new NorionGuard.CSecureVar<int>();
    private NorionGuard.CSecureVar<int> secureCurrentLine = new NorionGuard.CSecureVar<int>();
    private int watchAdCount;
    private float timeScaleOldLevelup;
    private float timeScaleOldKnightManage;
    private float timeScaleOldAdPopup;
    private float timeScaleOldShop;

    private List<GameObject> listFireballMarkTemp = new List<GameObject>();
    private List<int> listKnightHaveID = new List<int>();
    /// <summary>
    /// Keyed by knight ID. A duplicate ID cannot be added twice with Add.
    /// </summary>
    private Dictionary<int, int> dicKnightHaveID = new Dictionary<int, int>();
    private Dictionary<int, int> dicKnightHaveIDReserve = new Dictionary<int, int>();
    /// <summary>
    /// Keyed by knight ID, one list item per ID.
    /// </summary>
    private Dictionary<int, N5UIListItemKnight> dicListItemKnight = new Dictionary<int, N5UIListItemKnight>();
    private List<N5UIListItemCannonball> listListItemCannonball = new List<N5UIListItemCannonball>();


    /// <summary>
    /// There is one shared instance for other scripts to reach. It is set in Awake.
    /// </summary>
    public static N5GameMaster Static = null;

    /// <summary>
    /// Listeners are registered in Awake because Unity runs every Awake in a loaded scene before
    /// any Start. An event broadcast from another object's Start therefore already reaches this
    /// one. The registrations take string names, so a misspelled event name is not caught at
    /// compile time.
    /// </summary>
    void Awake() {
        LsEventListener.AddListener("EVENT_KILL_ENEMY", this);
        LsEventListener.AddListener("EVENT_KILL_ENEMY_BOSS", this);
        LsEventListener.AddListener("EVENT_REFRESH_UI", this);
        LsEventListener.AddListener("EVENT_END_OF_GAME", this);
        LsEventListener.AddListener("EVENT_ADD_GOLD", this);
        LsEventListener.AddListener("EVENT_ADD_GEM", this);
        LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);
        LsEventListener.AddListener("EVENT_NEXT_STAGE", this);
        LsEventListener.AddListener("EVENT_NEXT_WAVE", this);
        LsEventListener.AddListener("EVENT_START_GAME", this);
        LsEventListener.AddListener("EVENT_GOTO_IDLE", this);
        LsEventListener.AddListener("EVENT_ALL_CLEAR", this);
        LsEventListener.AddListener("EVENT_UI_MSG_NICE", this);
        LsEventListener.AddListener("EVENT_UI_MSG_GOOD", this);
        LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
        LsEventListener.AddListener("EVENT_SET_DAMAGE", this);
        LsEventListener.AddListener("EVENT_RECOVER_HP", this);
        LsEventListener.AddListener("EVENT_UI_SET_MOBMOVE_TIMER", this);
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_ARRIVE", this);
        LsEventListener.AddListener("EVENT_SPELL_START", this);
        LsEventListener.AddListener("EVENT_SPELL_END", this);
        LsEventListener.AddListener("EVENT_ADD_EXP", this);
        LsEventListener.AddListener("EVENT_UI_MSG_BOSS_ALERT", this);
        LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_TEXTURE", this);
        LsEventListener.AddListener("EVENT_DISPLAY_RECALL_TIP", this);
        LsEventListener.AddListener("EVENT_STORE_INITIALIZED", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GEM", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GOLD", this);
        LsEventListener.AddListener("EVENT_UI_EXIT", this);
        LsEventListener.AddListener("EVENT_BACKUP_SAVE", this);
        LsEventListener.AddListener("EVENT_BACKUP_LOAD", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GEM_FAIL", this);
        LsEventListener.AddListener("EVENT_UPGRADE_KNIGHT", this);
        LsEventListener.AddListener("EVENT_OPEN_STORE_GOLD", this);
        LsEventListener.AddListener("EVENT_OPEN_STORE_GEM", this);
        LsEventListener.AddListener("EVENT_UPGRADE_KNIGHT_CLOSE", this);
        LsEventListener.AddListener("EVENT_PLACE_CANNON", this);
        LsEventListener.AddListener("EVENT_UI_KNIGHT_MANAGE_POWER", this);

        // Base scales are captured in Awake, before any Start or Update can animate these texts,
        // so later effects have an unscaled value to return to.
        originalLocalScaleGold = textGold.transform.localScale;
        originalLocalScaleAttack = textHave.transform.localScale;
        originalLocalScaleAlert = textWave.transform.localScale;
        originalLocalScaleAdReward = textAdWatchReward.transform.localScale;

        // Both components are looked up on this same GameObject, and each is null if it is not
        // attached there.
        enemyForce = gameObject.GetComponent<N5EnemyForce>();
        spellManager = gameObject.GetComponent<N5SpellManager>();

        textVersion.text = "v" + N5Config.constVersion; //네이밍 규칙: 마켓 버전(내부 버전)으로 표기하자

        //레벨 그래픽에 있는 substance 텍스처에 영향을 주기 때문에, 시작하자마자 값을 불변으로 고정시켜서 바뀌지 않도록 시작하자
        foreach (GameObject eachChild in arrayLevelGrahpic) {
            eachChild.transform.localPosition = Vector3.zero;
        }

        // Static is assigned last in Awake, so another script reading N5GameMaster.Static in its
        // own Awake may still see null, because Unity does not fix the Awake order between
        // objects. From Start onward it is set. A second N5GameMaster would overwrite it with
        // whichever Awake ran last.
        Static = this;
    }

    /// <summary>
    /// Unity runs Start as a coroutine here. All setup happens in the first frame, and the single
    /// yield at the end only finishes the coroutine one frame later.
    /// </summary>
    IEnumerator Start() {
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        //최초 1회는 인트로 연출용
        orbitCamera = Camera.main.GetComponent<OrbitCamera>();
        // The idle angle is applied before StartGame runs below.
        orbitCamera._y = N5Config.Static.startCameraIdleAngle;

        //importantTest에서 실기기에서 업적 0 나오는 현상 수정을 위해 추가
        buttonLeaderboardResult.interactable = LsGPGS.Static.isLogined;

        // All title images are switched off first, so exactly one language set is left active
        // after the branch below.
        imageGameLogo.gameObject.SetActive(false);
        imageGameLogoKorean.gameObject.SetActive(false);
        imageGameLogoTileChange.gameObject.SetActive(false);
        imageGameLogoKoreanTileChange.gameObject.SetActive(false);
        imageClearTitleEng.gameObject.SetActive(false);
        imageClearTitleKor.gameObject.SetActive(false);
        // Every platform that is not Android, the editor included, gets the iOS backup, restore,
        // leaderboard and achievement variants.
        bool isAndroid = Application.platform == RuntimePlatform.Android;
        imageBackupIOS.gameObject.SetActive(!isAndroid);
        imageBackupAndroid.gameObject.SetActive(isAndroid);
        imageRestoreIOS.gameObject.SetActive(!isAndroid);
        imageRestoreAndroid.gameObject.SetActive(isAndroid);
        buttonLeaderBoardIOS.gameObject.SetActive(!isAndroid);
        buttonLeaderBoardAndroid.gameObject.SetActive(isAndroid);
        buttonAchievementIOS.gameObject.SetActive(!isAndroid);
        buttonAchievementAndroid.gameObject.SetActive(isAndroid);

        //조건 분기식 제목

        if (N5Data.Static.languageSelected == SystemLanguage.Korean) {
            imageGameLogoKorean.gameObject.SetActive(true);
            imageClearTitleKor.gameObject.SetActive(true);
            imageGameLogoKoreanTileChange.gameObject.SetActive(true);
        } else {
            imageGameLogo.gameObject.SetActive(true);
            imageClearTitleEng.gameObject.SetActive(true);
            imageGameLogoTileChange.gameObject.SetActive(true);
        }

        //=== 로그인 강화 시작===
        LsGPGS.Static.Initialize();
        //=== 로그인 강화 끝===

        if (testFxMode == false) {
            StartGame();
        }

        // The coroutine is started by name. It needs an IEnumerator method called Signin on this
        // class, and renaming that method breaks this only at run time. A coroutine started by
        // string can be stopped only with StopCoroutine("Signin").
        StartCoroutine("Signin");

        //기존의 테스트게임에서 가져다 쓰는 것이면 문제가 없을 것
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        //퍼미션 확인용
        permissionCheck = new AndroidPermission();
        permissionCheck.Init();
        // The callbacks are attached after Init. Any callback that Init itself raised would find
        // these actions still unset.
        permissionCheck.OnCheckExplainAction = OnCheckExplain;
        permissionCheck.OnCheckNonExplainAction = OnCheckNonExplain;
        permissionCheck.OnCheckAlreadyAction = OnCheckAlready;
        permissionCheck.OnCheckFailedAction = OnCheckFailed;
        permissionCheck.OnResultAction = OnRequestResult;

        // The three skill button effects are stopped at launch, before any wave has started.
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
        LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

        yield return null;
    }

    //옵션창에서 [인앱 백업 기능 사용하기]에서 수동으로 허가받을 때 액션 페이지(AndroidPermission.cs의 REQUEST_CODE가 서로 다르면 충돌하니, 요청별 순번에 주의할 것)
    private void CheckStoragePermission() {
        // Request code 0 is shared with the re-request in OnCheckNonExplain, so both paths report
        // through OnRequestResult under the same code.
        permissionCheck.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE", 0);
    }

    //해당 퍼미션에 대해 "다시 묻지 않기"가 선택되어 있는 경우에만 true로 돌아온다
    public void OnCheckNonExplain(CheckEventArgs args) {
        Debug.LogWarning("OnCheckNonExplain" + args.permission);
        // The same permission is asked for again with code 0. Its answer comes back through
        // OnRequestResult, like a first request would.
        permissionCheck.RequestPermission(args.permission, 0);
    }
}
