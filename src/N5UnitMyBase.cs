/*
 * Moves a launched knight or cannonball by steering its Rigidbody directly. Fire starts the FIRE
 * state; each frame there, the velocity is flattened to the xz plane and rescaled to speed times
 * speedRatio, and the height is pinned to the launch height. Leaving the field or flying past
 * maxFlyTime switches to RETURN. RETURN and WALK make the body kinematic and move the transform
 * straight to the owner, then report to the owning N5UnitPlayer and return the object to the pool.
 * Setup or SetupCannonball must run before Fire, since owner, damage and skills come only from
 * them.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 발사된 기사 (대포알도 같은 클래스). 중력 없는 동적 Rigidbody + SphereCollider 로 일정한 속도로 날며
/// 벽과 몬스터에 튕긴다. 근처 벽(N5CollideWallNear)에 닿으면 착지해 플레이어에게 알리고 풀로 돌아간다.
/// 스킬 번호 (knight 표 skill_type): 1 CRITICAL, 2 CLONE, 3 JUMP_OVER, 4 STUN, 5 TRANSFER.
/// </summary>
public class N5UnitMyBase : N5Unit<N5UnitMyBase.MyBaseState>
{
    public enum MyBaseState
    {
        READY = 0,
        FIRE,
        RETURN,
        WALK,
        END,
    }

    /// <summary>
    /// Values match the table's skill_type numbers, so ToSkillType can cast the stored int straight
    /// to this enum.
    /// </summary>
    public enum SkillType
    {
        NONE = 0,
        CRITICAL,
        CLONE,
        JUMP_OVER,
        STUN,
        TRANSFER,
        END,
    }

    public float speed = 40.0f;
    public float walkSpeed = 20.0f;
    public float maxFlyTime = 30.0f;

    // 일반 기사의 "몬스터 치명타" 확률(0~1)과 배율
    [HideInInspector] public float buffCriticalChance;
    [HideInInspector] public float buffCriticalDamage = 1.0f;

    [HideInInspector] public int tableId;
    [HideInInspector] public bool isClone;
    [HideInInspector] public bool isCannonball;

    private N5UnitPlayer owner;
    private Collider colliderCache;
    private int level;
    private int damage;
    private bool isSpecial;
    private SkillType skillType1;
    private SkillType skillType2;
    /// <summary>
    /// Scales only the flight speed. RETURN moves at speed times 2 and WALK at walkSpeed, and
    /// neither is affected by speed-up.
    /// </summary>
    private float speedRatio = 1.0f;
    private float flyHeight;
    /// <summary>
    /// landed is set in the physics callback and read by FIRE_STATE on a later frame. lastVelocity
    /// keeps the last flight velocity, so a stalled body or a jump-over can resume it.
    /// </summary>
    private bool landed;
    private Vector3 lastVelocity;

    protected new void Awake()
    {
        base.Awake();
        colliderCache = GetComponent<Collider>();
    }

    protected new void OnEnable()
    {
        base.OnEnable();
        // Cleared so a unit reused from the pool does not end its next flight at once.
        landed = false;
        SetNextState(MyBaseState.READY);
    }

    static SkillType ToSkillType(int inValue)
    {
        // Anything outside 1 to 5, such as 0, 6 or a negative table value, maps to NONE.
        if (inValue > 0 && inValue < (int)SkillType.END)
            return (SkillType)inValue;
        return SkillType.NONE;
    }

    public void Setup(N5UnitPlayer inOwner, int inTableId, bool inClone)
    {
        owner = inOwner;
        tableId = inTableId;
        isClone = inClone;
        isCannonball = false;

        level = N5Inven.Static.GetKnightLevel(inTableId);
        damage = N5Data.Static.GetPowerFromKnightTable(inTableId, level);
        isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", inTableId);
        // Only special knights take skills from the table. Normal knights keep NONE in both slots
        // but get the base critical chance below.
        skillType1 = isSpecial ? ToSkillType(N5Data.Static.GetSkillType(inTableId)) : SkillType.NONE;
        skillType2 = isSpecial ? ToSkillType(N5Data.Static.GetSkillType_2(inTableId)) : SkillType.NONE;

        buffCriticalChance = N5Config.Static.criticalDamageBasePercent;
        buffCriticalDamage = 1.0f;
    }

    public void SetupCannonball(N5UnitPlayer inOwner, int inDamage)
    {
        owner = inOwner;
        tableId = 0;
        isClone = false;
        isCannonball = true;
        level = 0;
        damage = inDamage;
        isSpecial = false;
        skillType1 = skillType2 = SkillType.NONE;
        // Cannonballs have no skills and no critical chance, so every GetSkillValue call returns 0
        // for them.
        buffCriticalChance = 0.0f;
        buffCriticalDamage = 1.0f;
    }

    public int GetBaseDamage()
    {
        return damage;
    }

    public bool IsSpecialKnight()
    {
        return isSpecial;
    }

    public bool HaveSkill(SkillType inType)
    {
        // A clone never reports CLONE, which keeps clones from spawning further clones.
        if (inType == SkillType.NONE || (inType == SkillType.CLONE && isClone))
            return false;
        return skillType1 == inType || skillType2 == inType;
    }

    /// <summary>
    /// CRITICAL, STUN, TRANSFER, JUMP_OVER, CLONE: 확률(%).
    /// </summary>
    public int GetSkillValue_1(SkillType inType)
    {
        if (inType == SkillType.NONE)
            return 0;
        // Slot one is checked first, so a skill present in both slots reads slot one's table
        // value.
        if (skillType1 == inType)
            return N5Data.Static.GetSkillValue1(tableId, level);
        if (skillType2 == inType)
            return N5Data.Static.GetSkillValue1_2(tableId, level);
        return 0;
    }

    /// <summary>
    /// CRITICAL: 피해 배율(%), TRANSFER: 단계별 감소율(%), CLONE: 분신 수.
    /// </summary>
    public int GetSkillValue_2(SkillType inType)
    {
        if (inType == SkillType.NONE)
            return 0;
        if (skillType1 == inType)
            return N5Data.Static.GetSkillValue2(tableId, level);
        if (skillType2 == inType)
            return N5Data.Static.GetSkillValue2_2(tableId, level);
        return 0;
    }

    public Vector3 GetDirection()
    {
        return lastVelocity.normalized;
    }

    public void SetSpeedUp(bool inEnable)
    {
        // Takes effect on the next FIRE frame, because FIRE_STATE rescales the velocity with
        // CurrentSpeed every frame.
        speedRatio = inEnable ? N5Config.Static.speedIncreaseRatio : 1.0f;
    }

    float CurrentSpeed()
    {
        return speed * speedRatio;
    }

    /// <summary>
    /// 현재 위치에서 inDirection(xz) 으로 날아간다.
    /// </summary>
    public void Fire(Vector3 inDirection)
    {
        // The launch height becomes the fixed height for the whole flight and for the return.
        flyHeight = transformCache.position.y;
        landed = false;

        if (colliderCache)
            colliderCache.enabled = true;
        rigidBodyCache.isKinematic = false;
        rigidBodyCache.useGravity = false;

        inDirection.y = 0.0f;
        // A direction with no horizontal part, such as straight up, falls back to +z.
        if (inDirection.sqrMagnitude < 0.0001f)
            inDirection = Vector3.forward;
        lastVelocity = inDirection.normalized * CurrentSpeed();
        rigidBodyCache.velocity = lastVelocity;

        Goto(MyBaseState.FIRE);
    }

    /// <summary>
    /// 날고 있으면 플레이어에게 곧장 돌아온다 (충돌 없이).
    /// </summary>
    public void Retreat()
    {
        // Only a flying unit is recalled. A unit already returning or walking is left alone.
        if (m_State == MyBaseState.FIRE)
            SetNextState(MyBaseState.RETURN);
    }

    /// <summary>
    /// 필드에 풀려난 기사: 잠시 뒤 플레이어에게 걸어가 합류한다.
    /// </summary>
    public void WalkTo()
    {
        flyHeight = transformCache.position.y;
        // With the collider off and the body kinematic, the walking knight passes through blocks
        // and monsters and is moved only by MoveToOwner.
        if (colliderCache)
            colliderCache.enabled = false;
        rigidBodyCache.velocity = Vector3.zero;
        rigidBodyCache.isKinematic = true;
        Goto(MyBaseState.WALK);
    }

    /// <summary>
    /// 점프 스킬: 확률이 맞으면 블록 너머 빈 타일로 건너가 원래 방향으로 계속 난다.
    /// </summary>
    public void TryJumpOver(N5UnitBlock inTarget)
    {
        if (m_State != MyBaseState.FIRE || !HaveSkill(SkillType.JUMP_OVER))
            return;
        // Random.Range(0, int.MaxValue) % 100 gives 0 to 99, so a skill value of 30 jumps on rolls
        // 0 to 29, about 30 percent of the time.
        if (Random.Range(0, int.MaxValue) % 100 >= GetSkillValue_1(SkillType.JUMP_OVER))
            return;

        N5EnemyForce enemyForce = N5GameMaster.Static ? N5GameMaster.Static.enemyForce : null;
        if (!enemyForce)
            return;

        // Forward means the target lies at a larger z than the knight, so the search looks past it
        // in the direction of travel.
        bool isForward = transformCache.position.z < inTarget.transform.position.z;
        Vector3 position = enemyForce.FindJumpOverPosition(transformCache.position, inTarget, isForward);
        // Vector3.zero means no free tile was found, and the knight then bounces as usual.
        if (position == Vector3.zero)
            return;

        transformCache.position = position;
        // After the teleport, the knight flies on with the velocity it had before the hit.
        rigidBodyCache.velocity = lastVelocity;
    }

    void OnCollisionEnter(Collision inCollision)
    {
        if (m_State != MyBaseState.FIRE || landed)
            return;

        if (inCollision.collider.GetComponent<N5CollideWallNear>() || inCollision.gameObject.GetComponent<N5CollideWallNear>())
        {
            // 풀 반환은 다음 프레임 FIRE_STATE 에서 (물리 처리 중에 끄지 않는다)
            landed = true;
            rigidBodyCache.velocity = Vector3.zero;
        }
    }

    bool IsOutOfField(Vector3 inPosition, out bool isBehind)
    {
        // Behind means more than 8 units behind the owner in z. Without an owner, a unit is never
        // behind.
        isBehind = owner && inPosition.z < owner.transform.position.z - 8.0f;
        N5EnemyForce enemyForce = N5GameMaster.Static ? N5GameMaster.Static.enemyForce : null;
        if (!enemyForce)
            return isBehind;

        Vector3 leftTop = enemyForce.leftTop.position;
        float width = N5EnemyForce.constTileNumberWidth * N5EnemyForce.constTileWidth;
        // The field box is the tile grid from leftTop, widened by 8 units on the left, on the
        // right and past the far edge. For example, leftTop.x 0 and a width of 50 allow x from -8
        // to 58.
        return isBehind || inPosition.x < leftTop.x - 8.0f || inPosition.x > leftTop.x + width + 8.0f || inPosition.z > leftTop.z + 8.0f;
    }

    void Arrive(bool isLanded)
    {
        // END is set first, so the unit is out of FIRE and RETURN before the owner is told and the
        // object goes back to the pool.
        SetNextState(MyBaseState.END);
        if (owner)
            owner.OnKnightBack(this, isLanded);
        LsObjectPool.Static.Return(gameObject);
    }

    bool MoveToOwner(float inSpeed)
    {
        Vector3 target = owner ? owner.transform.position : transformCache.position;
        target.y = flyHeight;
        transformCache.position = Vector3.MoveTowards(transformCache.position, target, inSpeed * Time.deltaTime);
        // Arrival means being within 1 unit, by squared distance below 1. Without an owner, the
        // target is the unit's own spot, so it arrives at once.
        return (transformCache.position - target).sqrMagnitude < 1.0f;
    }

    #region FIRE
    IEnumerator FIRE_STATE()
    {
        float timeAccum = 0.0f;
        while (m_State == MyBaseState.FIRE)
        {
            if (landed)
            {
                Arrive(true);
                yield break;
            }

            // 튕긴 뒤에도 같은 속력, 수평 유지
            Vector3 velocity = rigidBodyCache.velocity;
            velocity.y = 0.0f;
            // A body stopped dead by a collision resumes with the previous velocity instead of
            // staying at rest.
            if (velocity.sqrMagnitude < 0.0001f)
                velocity = lastVelocity;
            lastVelocity = velocity.normalized * CurrentSpeed();
            rigidBodyCache.velocity = lastVelocity;

            Vector3 position = transformCache.position;
            if (position.y != flyHeight)
            {
                position.y = flyHeight;
                transformCache.position = position;
            }

            bool isBehind;
            if (IsOutOfField(position, out isBehind))
            {
                // Passing behind the owner counts as a landing and ends the flight at once.
                // Leaving sideways or past the far edge starts the return instead.
                if (isBehind)
                {
                    Arrive(true);
                    yield break;
                }
                SetNextState(MyBaseState.RETURN);
            }

            timeAccum += Time.deltaTime;
            // Caps a flight that keeps bouncing inside the field. With the default of 30, a knight
            // still flying after 30 seconds is called back.
            if (timeAccum > maxFlyTime)
                SetNextState(MyBaseState.RETURN);

            yield return null;
        }

        NextState();
    }
    #endregion
    #region RETURN
    IEnumerator RETURN_STATE()
    {
        // The return ignores collisions and moves at twice the base speed, without the speed-up
        // ratio.
        if (colliderCache)
            colliderCache.enabled = false;
        rigidBodyCache.velocity = Vector3.zero;
        rigidBodyCache.isKinematic = true;

        while (m_State == MyBaseState.RETURN)
        {
            if (MoveToOwner(speed * 2.0f))
                break;
            yield return null;
        }

        // Arrive(false) is not a landing, so a returned unit never sets the owner's next fire
        // position.
        Arrive(false);
    }
    #endregion
    #region WALK
    IEnumerator WALK_STATE()
    {
        // The freed knight stays in place for half a second before it starts walking.
        yield return new WaitForSeconds(0.5f);

        while (m_State == MyBaseState.WALK)
        {
            if (MoveToOwner(walkSpeed))
                break;
            yield return null;
        }

        // Unlike a flight, a walk reports through OnAddUnitArrive, which adds the knight to the
        // inventory.
        SetNextState(MyBaseState.END);
        if (owner)
            owner.OnAddUnitArrive(this);
        LsObjectPool.Static.Return(gameObject);
    }
    #endregion
}
