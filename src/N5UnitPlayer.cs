/*
 * Drives one shot from input to the enemy's turn through state coroutines. Input calls StartAim,
 * Drag and Attack to move from IDLE to AIM to ATTACK. ATTACK fires the cannons, then the fire list
 * one knight per delay, and WAIT polls until no fired unit, cannon volley or clone request is
 * left. MOVE_FORWARD_START slides to the recorded landing x, and MOVE_FORWARD reports the end and
 * returns to IDLE. Fired units call back OnKnightBack or OnAddUnitArrive, and listFired,
 * listAddUnit and listCloneRequest are the state shared by those callbacks, the event handlers and
 * the coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 플레이어(발사대). 터치 화면 좌표로 조준(시작점에서 끈 방향)하고, 놓으면 출전 기사들을
/// 발사 간격마다 차례로 쏜다. 대포도 함께 쏜다. 모두 돌아오면 처음 착지한 기사의 x 로 옮겨가고
/// EVENT_ATTACK_STATE_END 를 보낸다. MOVE_FORWARD_START 이후가 "이동 중" (N5EnemyForce 타이머가 이 순서에 의존).
/// 자식에 N5GuideLine 이 있으면 조준선으로 쓴다. 기사 prefab 은 knight 표 Prefabs 이름으로 풀에서 꺼낸다.
/// </summary>
public class N5UnitPlayer : N5Unit<N5UnitPlayer.PlayerState>
{
    public enum PlayerState
    {
        IDLE = 0,
        AIM,
        ATTACK,
        WAIT,
        MOVE_FORWARD_START,
        MOVE_FORWARD,
        END,
    }

    /// <summary>
    /// Holds a queued clone shot until Update fires it as a clone through FireKnight.
    /// </summary>
    struct CloneRequest
    {
        public int tableId;
        public Vector3 position;
        public Vector3 direction;
    }

    public const string constPrefabCannon = "CANNON";
    public const string constPrefabCannonball = "CANNONBALL";

    // 발사 위치 (플레이어 기준)
    public Vector3 fireOffset = new Vector3(0.0f, 2.0f, 2.0f);
    public float moveSpeed = 60.0f;
    // 이보다 짧게 끌면 조준이 정해지지 않는다 (픽셀)
    public float minDragLength = 20.0f;
    // 조준 가능한 바닥: 필드 좌우/앞으로 이만큼, 플레이어 뒤로 groundMarginBack 까지
    public float groundMargin = 8.0f;
    public float groundMarginBack = 16.0f;
    /// <summary>
    /// Counts clones across all clone events of one attack; cloneCount is reset when ATTACK starts.
    /// </summary>
    public int maxCloneCount = 30;
    public ParticleSystem particleLevelup;

    private N5GuideLine guideLine;
    private Vector3 aimStartScreen;
    private Vector3 aimDirection = Vector3.forward;
    private bool aimValid;
    private bool aimLocked;
    private bool dontRetreat;
    private bool retreatRequested;
    private bool speedupOn;
    private bool recallTipOn;
    /// <summary>
    /// hasLanding and landingX record the first non-cannonball landing of the current attack, and
    /// MOVE_FORWARD_START moves there.
    /// </summary>
    private bool hasLanding;
    /// <summary>
    /// Remembered so PlaceCannon can reapply the last choice to cannons it adds.
    /// </summary>
    private bool hideCannonDigit = true;
    private float landingX;
    private float timeShot;
    private int cloneCount;
    private int killCountShot;
    /// <summary>
    /// Number of CoroutineFireCannon runs still going. WAIT does not finish while it is above zero.
    /// </summary>
    private int cannonFiring;

    private List<N5UnitMyBase> listFired = new List<N5UnitMyBase>();
    private List<N5UnitMyBase> listAddUnit = new List<N5UnitMyBase>();
    private List<CloneRequest> listCloneRequest = new List<CloneRequest>();
    private Dictionary<int, GameObject> dicCannon = new Dictionary<int, GameObject>();

    protected new void Awake()
    {
        base.Awake();
        guideLine = GetComponentInChildren<N5GuideLine>(true);

        // Listening starts in Awake and stops only in OnDestroy, not on disable, which is why each
        // handler tests activeInHierarchy.
        LsEventListener.AddListener("EVENT_UNIT_RETREAT", this);
        LsEventListener.AddListener("EVENT_CLONE_KNIGHT", this);
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);
        LsEventListener.AddListener("EVENT_KILL_ENEMY", this);
    }

    protected new void OnEnable()
    {
        base.OnEnable();
        StopAllCoroutines();
        // Starts over in IDLE each time the player is enabled.
        Goto(PlayerState.IDLE);
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void Update()
    {
        // Clone requests gathered since the last frame are fired together, then cleared. A list
        // emptied by a retreat fires nothing.
        if (listCloneRequest.Count == 0)
            return;

        foreach (CloneRequest request in listCloneRequest)
            FireKnight(request.tableId, request.position, request.direction, true);
        listCloneRequest.Clear();
    }

    /// <summary>
    /// 새 판: 필드의 기사를 모두 거두고 IDLE 로.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();

        // Units go back to the pool without OnKnightBack, so no landing is recorded. The lists are
        // cleared afterwards rather than edited while being iterated.
        foreach (N5UnitMyBase unit in listFired)
        {
            if (unit)
                LsObjectPool.Static.Return(unit.gameObject);
        }
        foreach (N5UnitMyBase unit in listAddUnit)
        {
            if (unit)
                LsObjectPool.Static.Return(unit.gameObject);
        }
        listFired.Clear();
        listAddUnit.Clear();
        listCloneRequest.Clear();

        aimValid = aimLocked = retreatRequested = hasLanding = false;
        cannonFiring = 0;
        SetSpeedUp(false);
        DisplayRecallTip(false);

        if (guideLine)
            guideLine.SetNextState(N5GuideLine.GuideLineState.DISABLE);

        // On an inactive player, only the next state is stored, and OnEnable goes to IDLE once it
        // is shown.
        if (gameObject.activeInHierarchy)
            Goto(PlayerState.IDLE);
        else
            SetNextState(PlayerState.IDLE);
    }

    public void StartGame()
    {
        Reset();
    }

    public void SetDontRetreat(bool inDontRetreat)
    {
        dontRetreat = inDontRetreat;
    }

    public bool IsThereAddUnitInField()
    {
        // Units already returned to the pool or destroyed are dropped before counting.
        listAddUnit.RemoveAll(unit => !unit || !unit.gameObject.activeInHierarchy);
        return listAddUnit.Count > 0;
    }

    public void LevelupEffect()
    {
        if (particleLevelup)
        {
            particleLevelup.gameObject.SetActive(true);
            particleLevelup.Clear();
            particleLevelup.Play();
        }
    }

    #region Aim
    public bool CanConrolAim()
    {
        return m_State == PlayerState.IDLE;
    }

    /// <summary>
    /// 화면 좌표의 광선이 바닥(플레이어 높이의 평면)의 필드 범위에 닿는가.
    /// </summary>
    public bool IsHitGround(Vector3 inScreenPosition)
    {
        Camera mainCamera = Camera.main;
        if (!mainCamera)
            return false;

        Ray ray = mainCamera.ScreenPointToRay(inScreenPosition);
        if (Mathf.Abs(ray.direction.y) < 0.0001f)
            return false;

        // Intersects the ray with the level plane at the player's y. A camera at y 30 with
        // direction.y -0.5 and the player at y 0 gives (0 - 30) / -0.5 = 60.
        float distance = (transform.position.y - ray.origin.y) / ray.direction.y;
        // A negative distance means the plane is behind the camera; a nearly level ray never meets
        // it.
        if (distance < 0.0f)
            return false;

        Vector3 point = ray.origin + ray.direction * distance;
        N5EnemyForce enemyForce = GetEnemyForce();
        // Without an enemy force, any hit on the plane counts.
        if (!enemyForce)
            return true;

        Vector3 leftTop = enemyForce.leftTop.position;
        float width = N5EnemyForce.constTileNumberWidth * N5EnemyForce.constTileWidth;
        // Accepted area: x within groundMargin of the grid's sides, z less than groundMargin past
        // leftTop.z, and z no more than groundMarginBack behind the player.
        return point.x > leftTop.x - groundMargin && point.x < leftTop.x + width + groundMargin
            && point.z < leftTop.z + groundMargin && point.z > transform.position.z - groundMarginBack;
    }

    public bool StartAim(Vector3 inScreenPosition)
    {
        if (m_State != PlayerState.IDLE && m_State != PlayerState.AIM)
            return false;

        aimStartScreen = inScreenPosition;
        // Every new touch starts unresolved. Until a drag passes minDragLength, Attack treats the
        // shot as cancelled.
        aimValid = false;
        aimLocked = false;
        aimDirection = Vector3.forward;
        SetNextState(PlayerState.AIM);

        if (guideLine)
        {
            guideLine.UpdateAimDirection(0.0f);
            guideLine.Aiming();
        }
        return true;
    }

    /// <summary>
    /// 시작점에서 현재 점으로의 화면 벡터가 발사 방향 (위 = 앞, 오른쪽 = +x), ±maxGuideAngle 로 제한.
    /// </summary>
    public void Drag(Vector3 inScreenPosition)
    {
        if (m_State != PlayerState.AIM || aimLocked)
            return;

        Vector3 delta = inScreenPosition - aimStartScreen;
        // A short drag leaves the last direction and validity unchanged, so a small jitter after a
        // valid drag does not cancel the aim.
        if (delta.magnitude < minDragLength)
            return;

        float maxAngle = N5Config.Static.maxGuideAngle;
        // Atan2(x, y) measures from screen up, so a drag straight up is 0 degrees and rightward is
        // positive. A delta of (100, 100) gives 45 before clamping to maxGuideAngle.
        float degree = Mathf.Clamp(Mathf.Atan2(delta.x, delta.y) * Mathf.Rad2Deg, -maxAngle, maxAngle);
        // Tan of the angle over a unit z step rebuilds the ground direction. 45 degrees gives (1,
        // 0, 1), normalized to about (0.71, 0, 0.71).
        aimDirection = new Vector3(Mathf.Tan(degree * Mathf.Deg2Rad), 0.0f, 1.0f).normalized;
        aimValid = true;

        if (guideLine)
            guideLine.UpdateAimDirection(degree);
    }

    public void LockAim(bool inLock)
    {
        // While locked, Drag ignores input and keeps the current direction. StartAim and Attack
        // clear the lock.
        aimLocked = inLock;
    }

    public void CancelAim()
    {
        aimValid = false;
        aimLocked = false;

        if (guideLine)
            guideLine.SetNextState(N5GuideLine.GuideLineState.DISABLE);

        if (m_State == PlayerState.AIM)
            SetNextState(PlayerState.IDLE);
    }

    /// <summary>
    /// 조준 중이 아니면 아무것도 안 한다. 조준이 정해지지 않았으면 취소.
    /// </summary>
    public void Attack()
    {
        if (m_State != PlayerState.AIM)
            return;

        if (guideLine)
            guideLine.SetNextState(N5GuideLine.GuideLineState.DISABLE);

        SetNextState(aimValid ? PlayerState.ATTACK : PlayerState.IDLE);
        aimLocked = false;
    }
    #endregion

    #region Knight
    N5EnemyForce GetEnemyForce()
    {
        return N5GameMaster.Static ? N5GameMaster.Static.enemyForce : null;
    }

    Vector3 GetFirePosition()
    {
        return transform.position + fireOffset;
    }

    List<int> GetFireList()
    {
        List<int> listId = new List<int>();
        List<int> listExclude = N5Inven.Static.GetUnitIdListExclude();
        foreach (N5Inven.Unit unit in N5Inven.Static.GetUnitList())
        {
            if (!listExclude.Contains(unit.tableID))
                listId.Add(unit.tableID);
        }
        // With every owned knight excluded, or none owned, the default knight is used, so the fire
        // list is never empty.
        if (listId.Count == 0)
            listId.Add(N5Config.Static.defaultKnightId);
        return listId;
    }

    N5UnitMyBase TakeUnit(string inPrefabName)
    {
        GameObject go = LsObjectPool.Static.Take(inPrefabName);
        if (!go)
            return null;

        N5UnitMyBase unit = go.GetComponent<N5UnitMyBase>();
        // An object without N5UnitMyBase goes straight back to the pool, and null is returned.
        if (!unit)
            LsObjectPool.Static.Return(go);
        return unit;
    }

    N5UnitMyBase FireKnight(int inTableId, Vector3 inPosition, Vector3 inDirection, bool isClone)
    {
        N5UnitMyBase unit = TakeUnit(N5Data.Static.GetPrefabFromKnightTable(inTableId));
        if (!unit)
            return null;

        // Position is set before Setup and Fire, since Fire takes the current height as the flight
        // height. Setup comes before Fire so damage and skills are in place.
        unit.transform.position = inPosition;
        unit.gameObject.SetActive(true);
        unit.Setup(this, inTableId, isClone);
        unit.SetSpeedUp(speedupOn);
        unit.Fire(inDirection);
        listFired.Add(unit);
        return unit;
    }

    /// <summary>
    /// 기사(대포알 포함)가 착지했거나 소환되어 돌아왔다. 처음 착지한 위치가 다음 발사 위치.
    /// </summary>
    public void OnKnightBack(N5UnitMyBase inUnit, bool isLanded)
    {
        listFired.Remove(inUnit);
        // Only the first knight landing of an attack counts. Cannonballs and recalled units never
        // set it.
        if (isLanded && !hasLanding && !inUnit.isCannonball)
        {
            hasLanding = true;
            landingX = inUnit.transform.position.x;
        }
    }

    /// <summary>
    /// 필드에서 풀려난 기사가 도착: 인벤에 넣고 EVENT_SPAWN_KNIGHT_ARRIVE.
    /// </summary>
    public void OnAddUnitArrive(N5UnitMyBase inUnit)
    {
        listAddUnit.Remove(inUnit);

        int tableId = inUnit.tableId;
        // isNew is read before AddUnitInGame; otherwise the knight would already count as owned.
        bool isNew = !N5Inven.Static.HaveAlreadyKnight(tableId);
        N5Inven.Static.AddUnitInGame(tableId);
        LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", tableId, isNew);
    }

    void SetSpeedUp(bool inEnable)
    {
        // EVENT_UNIT_SPEEDUP is sent only when the value actually changes.
        if (speedupOn == inEnable)
            return;

        speedupOn = inEnable;
        foreach (N5UnitMyBase unit in listFired)
        {
            if (unit)
                unit.SetSpeedUp(inEnable);
        }
        LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", inEnable);
    }

    void DisplayRecallTip(bool inEnable)
    {
        if (recallTipOn == inEnable)
            return;

        recallTipOn = inEnable;
        LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", inEnable);
    }

    float ClampFieldX(float inX)
    {
        N5EnemyForce enemyForce = GetEnemyForce();
        if (!enemyForce)
            return inX;

        // Clamps to the centres of the first and last tile columns. Leftmost x 0, tile width 10
        // and 5 columns give a range of 5 to 45.
        float left = enemyForce.leftTop.position.x + N5EnemyForce.constTileWidth * 0.5f;
        float right = left + N5EnemyForce.constTileWidth * (N5EnemyForce.constTileNumberWidth - 1);
        return Mathf.Clamp(inX, left, right);
    }

    bool OnShot()
    {
        return m_State == PlayerState.ATTACK || m_State == PlayerState.WAIT;
    }

    void EVENT_UNIT_RETREAT()
    {
        // Ignored outside ATTACK and WAIT, and while dontRetreat is set.
        if (!gameObject.activeInHierarchy || dontRetreat || !OnShot())
            return;

        retreatRequested = true;
        // Pending clones are dropped so nothing new launches after the recall. ATTACK_STATE and
        // CoroutineFireCannon also stop on retreatRequested.
        listCloneRequest.Clear();
        foreach (N5UnitMyBase unit in listFired)
        {
            if (unit)
                unit.Retreat();
        }
        DisplayRecallTip(false);
    }

    /// <summary>
    /// 분신: 확률(스킬값1 %)이 맞으면 스킬값2 개의 분신을 맞은 자리에서 방향을 틀어 쏜다 (다음 프레임).
    /// </summary>
    void EVENT_CLONE_KNIGHT(N5UnitMyBase inSource)
    {
        if (!gameObject.activeInHierarchy || !inSource || inSource.isClone || !OnShot() || retreatRequested)
            return;
        // Uses the same percent roll as the jump-over skill: a skill value of 25 clones on rolls 0
        // to 24.
        if (Random.Range(0, int.MaxValue) % 100 >= inSource.GetSkillValue_1(N5UnitMyBase.SkillType.CLONE))
            return;

        // Each success makes at least one clone, and the loop stops once maxCloneCount clones are
        // queued in this attack. With 28 already made and a value of 5, only 2 more are queued.
        int count = Mathf.Max(1, inSource.GetSkillValue_2(N5UnitMyBase.SkillType.CLONE));
        for (int i = 0; i < count && cloneCount < maxCloneCount; i++, cloneCount++)
        {
            CloneRequest request;
            request.tableId = inSource.tableId;
            request.position = inSource.transform.position;
            // Each clone turns a random -45 to 45 degrees from the source's flight direction.
            request.direction = Quaternion.Euler(0.0f, Random.Range(-45.0f, 45.0f), 0.0f) * inSource.GetDirection();
            listCloneRequest.Add(request);
        }
    }

    void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
    {
        if (!gameObject.activeInHierarchy)
            return;

        N5UnitMyBase unit = TakeUnit(N5Data.Static.GetPrefabFromKnightTable(tableId));
        if (!unit)
            return;

        // Freed knights are placed at fire height, which WalkTo then keeps as their walking
        // height.
        inPosition.y = GetFirePosition().y;
        unit.transform.position = inPosition;
        unit.gameObject.SetActive(true);
        unit.Setup(this, tableId, false);
        unit.WalkTo();
        listAddUnit.Add(unit);
    }

    void EVENT_KILL_ENEMY(N5UnitBlock inMob)
    {
        // Kills count only during ATTACK and WAIT; killCountShot resets when ATTACK starts.
        if (!gameObject.activeInHierarchy || !OnShot())
            return;

        killCountShot++;
        // 한 번 쏴서 셋을 잡으면 GOOD
        if (killCountShot == 3)
            LsEventListener.Broadcast("EVENT_UI_MSG_GOOD", inMob.transform.position);
    }
    #endregion

    #region Cannon
    /// <summary>
    /// 인벤의 대포마다 대포 오브젝트를 두고 EVENT_PLACE_CANNON(transform, slot) 으로 자리를 받는다.
    /// </summary>
    public void PlaceCannon()
    {
        List<N5Inven.Cannon> listCannon = N5Inven.Static.GetCannonList();

        // Keys are copied so entries can be removed while looping. Cannons whose slot left the
        // inventory or whose object was destroyed are dropped.
        List<int> listSlot = new List<int>(dicCannon.Keys);
        foreach (int slot in listSlot)
        {
            if (N5Inven.Static.GetCannonFromSlot(slot) == null || !dicCannon[slot])
            {
                if (dicCannon[slot])
                    LsObjectPool.Static.Return(dicCannon[slot]);
                dicCannon.Remove(slot);
            }
        }

        foreach (N5Inven.Cannon cannon in listCannon)
        {
            GameObject cannonObject;
            if (!dicCannon.TryGetValue(cannon.cannonSlot, out cannonObject))
            {
                cannonObject = LsObjectPool.Static.Take(constPrefabCannon);
                if (!cannonObject)
                    continue;
                dicCannon[cannon.cannonSlot] = cannonObject;
                cannonObject.SetActive(true);
            }
            // Sent for new and kept cannons alike.
            LsEventListener.Broadcast("EVENT_PLACE_CANNON", cannonObject.transform, cannon.cannonSlot);
        }

        HideCannonDamageDigit(hideCannonDigit);
    }

    /// <summary>
    /// 대포의 피해 숫자(자식 Text: 대포알 피해 합)를 숨기거나 보인다.
    /// </summary>
    public void HideCannonDamageDigit(bool inHide)
    {
        hideCannonDigit = inHide;
        foreach (KeyValuePair<int, GameObject> pair in dicCannon)
        {
            if (!pair.Value)
                continue;
            Text text = pair.Value.GetComponentInChildren<Text>(true);
            if (!text)
                continue;
            // Shows the sum of the cannon's ball damages; balls at levels 0 and 2 show
            // arrayCannonBallDamageFromLevel[0] plus [2].
            text.text = GetCannonDamage(N5Inven.Static.GetCannonFromSlot(pair.Key)).ToString();
            text.gameObject.SetActive(!inHide);
        }
    }

    static int GetCannonballDamage(N5Inven.CannonBall inBall)
    {
        int[] arrayDamage = N5Config.Static.arrayCannonBallDamageFromLevel;
        // Levels beyond the table use its last entry, and negative levels use its first.
        return arrayDamage[Mathf.Clamp(inBall.level, 0, arrayDamage.Length - 1)];
    }

    static int GetCannonDamage(N5Inven.Cannon inCannon)
    {
        int damage = 0;
        if (inCannon != null)
        {
            foreach (N5Inven.CannonBall ball in inCannon.GetBallList())
                damage += GetCannonballDamage(ball);
        }
        return damage;
    }

    void FireCannons()
    {
        foreach (N5Inven.Cannon cannon in N5Inven.Static.GetCannonList())
        {
            GameObject cannonObject;
            // The ball list is copied, so inventory changes during the volley do not alter the
            // loop.
            if (dicCannon.TryGetValue(cannon.cannonSlot, out cannonObject) && cannonObject && cannon.GetBallList().Count > 0)
                StartCoroutine(CoroutineFireCannon(cannonObject.transform, new List<N5Inven.CannonBall>(cannon.GetBallList())));
        }
    }

    /// <summary>
    /// 대포알을 cannonAttackSpeed 초마다 하나씩, 앞쪽 cannonFireAngle 부채꼴 안의 무작위 방향으로 쏜다.
    /// </summary>
    IEnumerator CoroutineFireCannon(Transform inCannon, List<N5Inven.CannonBall> inListBall)
    {
        // The counter rises before the first wait, so WAIT sees the volley as pending from the
        // start. A break still reaches the decrement below.
        cannonFiring++;
        foreach (N5Inven.CannonBall ball in inListBall)
        {
            // The wait comes before each ball, so the first ball leaves cannonAttackSpeed seconds
            // after the shot.
            yield return new WaitForSeconds(N5Config.Static.cannonAttackSpeed);
            // A retreat, leaving ATTACK and WAIT, or a destroyed cannon stops the rest of the
            // volley.
            if (retreatRequested || !OnShot() || !inCannon)
                break;

            N5UnitMyBase unit = TakeUnit(constPrefabCannonball);
            if (!unit)
                break;

            Vector3 position = inCannon.position;
            position.y = GetFirePosition().y;
            // cannonFireAngle is the full fan width; 60 gives directions from -30 to 30 degrees
            // around +z.
            float halfAngle = N5Config.Static.cannonFireAngle * 0.5f;
            Vector3 direction = Quaternion.Euler(0.0f, Random.Range(-halfAngle, halfAngle), 0.0f) * Vector3.forward;

            unit.transform.position = position;
            unit.gameObject.SetActive(true);
            unit.SetupCannonball(this, GetCannonballDamage(ball));
            unit.SetSpeedUp(speedupOn);
            unit.Fire(direction);
            listFired.Add(unit);
        }
        cannonFiring--;
    }
    #endregion

    #region State
    IEnumerator IDLE_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", PlayerState.IDLE);
        while (m_State == PlayerState.IDLE)
        {
            yield return null;
        }
        NextState();
    }

    IEnumerator AIM_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", PlayerState.AIM);
        while (m_State == PlayerState.AIM)
        {
            yield return null;
        }
        NextState();
    }

    IEnumerator ATTACK_STATE()
    {
        // Per-shot counters reset at the start of each attack, before anything is fired.
        hasLanding = false;
        retreatRequested = false;
        cloneCount = 0;
        killCountShot = 0;
        timeShot = 0.0f;

        LsEventListener.Broadcast("EVENT_PLAYER_STATE", PlayerState.ATTACK);
        LsEventListener.Broadcast("EVENT_PLAYER_FIRED");

        FireCannons();

        List<int> listId = GetFireList();
        // 기사가 많으면 간격을 줄여 한 번의 발사가 약 2초 안에 끝나게
        float fireDelay = Mathf.Clamp(2.0f / listId.Count, N5Config.Static.fireDelayMin, N5Config.Static.fireDelayDefault);
        // The aim is captured once, so every knight of the shot uses the same direction.
        Vector3 direction = aimDirection;

        foreach (int tableId in listId)
        {
            if (m_State != PlayerState.ATTACK || retreatRequested)
                break;

            FireKnight(tableId, GetFirePosition(), direction, false);

            float timeAccum = 0.0f;
            while (timeAccum < fireDelay)
            {
                timeAccum += Time.deltaTime;
                // timeShot keeps growing through WAIT, so speed-up and recall-tip times count from
                // the start of the attack.
                timeShot += Time.deltaTime;
                yield return null;
            }
        }

        // Moves to WAIT only if nothing else changed the state in the meantime.
        if (m_State == PlayerState.ATTACK)
            SetNextState(PlayerState.WAIT);
        NextState();
    }

    IEnumerator WAIT_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", PlayerState.WAIT);

        // The recall tip is offered only when the best wave is at most displayRecallTipStage, or
        // when there is no application object.
        bool canShowRecallTip = N5Application.Static == null
            || N5Application.Static.saveData.maxWave <= N5Config.Static.displayRecallTipStage;

        while (m_State == PlayerState.WAIT)
        {
            // Pooled units that went inactive without calling back are dropped here too.
            listFired.RemoveAll(unit => !unit || !unit.gameObject.activeInHierarchy);
            // The shot is over only when no unit is flying, no cannon volley is running and no
            // clone is queued.
            if (listFired.Count == 0 && cannonFiring <= 0 && listCloneRequest.Count == 0)
            {
                SetNextState(PlayerState.MOVE_FORWARD_START);
                break;
            }

            timeShot += Time.deltaTime;
            if (timeShot > N5Config.Static.speedIncreaseTime)
                SetSpeedUp(true);
            if (canShowRecallTip && !retreatRequested && timeShot > N5Config.Static.recallTipDisplayTime)
                DisplayRecallTip(true);

            yield return null;
        }

        // Speed-up and the tip are switched off on every exit from WAIT.
        SetSpeedUp(false);
        DisplayRecallTip(false);
        NextState();
    }

    IEnumerator MOVE_FORWARD_START_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", PlayerState.MOVE_FORWARD_START);

        if (hasLanding)
        {
            Vector3 target = transform.position;
            target.x = ClampFieldX(landingX);
            // Moves only in x, to the clamped landing x. Without a landing, the player stays where
            // it is.
            while (m_State == PlayerState.MOVE_FORWARD_START && transform.position != target)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, moveSpeed * Time.deltaTime);
                yield return null;
            }
        }

        if (m_State == PlayerState.MOVE_FORWARD_START)
            SetNextState(PlayerState.MOVE_FORWARD);
        NextState();
    }

    IEnumerator MOVE_FORWARD_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAYER_STATE", PlayerState.MOVE_FORWARD);

        N5EnemyForce enemyForce = GetEnemyForce();
        // ALL_CLEAR needs at least one kill in this shot, so a shot at an already empty field
        // sends nothing.
        if (killCountShot > 0 && enemyForce && !enemyForce.IsThereAnyMonster())
            LsEventListener.Broadcast("EVENT_ALL_CLEAR");

        if (m_State == PlayerState.MOVE_FORWARD)
            SetNextState(PlayerState.IDLE);

        // 한 번의 공격이 끝났다 (적의 턴으로)
        LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");
        NextState();
        yield break;
    }
    #endregion
}
