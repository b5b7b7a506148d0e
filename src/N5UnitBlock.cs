/*
 * Resolves collisions against a block enemy and tracks its health, its on-screen feedback and its
 * stun and death states. A collision is first checked against the shield sides; a shield hit plays
 * a block popup and deals no damage. Otherwise damage comes from the colliding unit, may be scaled
 * by a critical roll, and may trigger the knight's clone, jump-over, stun or transfer skills
 * before Damage lowers health. Awake records the original transforms and OnEnable restores them,
 * so a pooled block can be reused. The static timestamps throttle the block and hit effects across
 * every block at once, not per block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Block enemy driven by the N5Unit state machine over BlockState; each state's coroutine is named after
/// the state with a _STATE suffix.
/// </summary>
public class N5UnitBlock : N5Unit<N5UnitBlock.BlockState>
{
    public enum Type
    {
        NORMAL = 0,
        LEADER,
        BOSS,
        JAIL,
        REDIRECTOR,
        GOLD,
        BOMB,
        END,
    }

    public enum DamagedBy
    {
        NORMAL = 0,
        THUNDER,
        SPEAR_TRAP,
        FIREBALL,
        END,
    }

    public enum ShieldDirection
    {
        FRONT = 0,
        RIGHT,
        BACK,
        LEFT
    }

    public enum BlockState
    {
        READY = 0,
        ALIVE,
        DEAD_CAMERA,
        DEAD,
        CRASH_WALL,
        STUN,
        END,
    }

    private const float constBlockSkipTime = 0.2f;
    /// <summary>
    /// Used both as the minimum gap between hit squash effects and as the length of that squash
    /// tween and each transfer step.
    /// </summary>
    private const float constDemageSkipTime = 0.1f;

    /// <summary>
    /// Static, so a hit on one block within 0.1 s of a hit on any other block skips the squash and
    /// hit sound.
    /// </summary>
    private static float prevDemageTime;
    private static float prevBlockTime = 0;

    public bool applyToon = true;

    /// <summary>
    /// Footprint in tiles; Awake uses it to size the shield bands.
    /// </summary>
    public int sizeOfTileX = 1;
    public int sizeOfTileY = 1;

    public Type typeMob;

    public UnityEngine.UI.Text textHP;
    public UnityEngine.UI.Text textDamage;
    public UnityEngine.UI.Image imageHP;

    public GameObject graphicRoot;
    public GameObject footHold;
    public GameObject footHoldShadow;

    // 방패 처리
    public float shieldSideRatio = 0.1f;
    /// <summary>
    /// Each listed side blocks hits that land in its band along that edge; an empty list means no
    /// shield.
    /// </summary>
    public List<ShieldDirection> listShield;
    /// <summary>
    /// Distance from the centre, in local space, beyond which a contact counts as hitting a shield
    /// side; set once in Awake.
    /// </summary>
    float checkShieldSizeX;
    float checkShieldSizeZ;

    // 타일 좌표
    [HideInInspector]
    public int tileX;
    [HideInInspector]
    public int tileZ;

    // 충돌 시 충격 벡터
    [HideInInspector]
    public Vector3 impactVector;

    protected int level;

    /// <summary>
    /// Three floating damage numbers, so up to three can show at once; when all three are busy a
    /// new number is not shown.
    /// </summary>
    protected N5UIDamageDigit[] arrayDamageDigit;

    /// <summary>
    /// These backups are taken once in Awake, before any tween, so OnEnable, the jump tweens and
    /// the stun state can put the graphics back.
    /// </summary>
    protected Vector3 scaleBackup;
    protected Vector3 scaleBackupGraphic;
    protected Quaternion rotationBackupGraphic;
    protected Vector3 positionGraphicRoot;

    protected Animator animatorControl;
    protected Vector3 eulerAngleBackup;

    protected N5FxControl[] arrayFx;

    // 마지막 충돌 Object
    protected GameObject recentCollideObject;

    // 죽은 친구
    protected DamagedBy damagedBy;

    // 아군 패턴
    protected Material materialFoothold;
    protected MeshRenderer[] arrayMeshRenerer;

    protected BoxCollider boxCollider;

    protected void Awake()
    {
        base.Awake();

        scaleBackup = transform.localScale;
        scaleBackupGraphic = graphicRoot.transform.localScale;
        positionGraphicRoot = graphicRoot.transform.localPosition;
        rotationBackupGraphic = graphicRoot.transform.localRotation;
        eulerAngleBackup = transformCache.eulerAngles;

        arrayFx = GetComponentsInChildren<N5FxControl>();
        animatorControl = GetComponentInChildren<Animator>();

        if (textDamage)
        {
            // Overflow keeps long numbers on one line instead of wrapping.
            textDamage.horizontalOverflow = HorizontalWrapMode.Overflow;

            // The first slot reuses textDamage itself; the other two are disabled copies parented
            // next to it.
            arrayDamageDigit = new N5UIDamageDigit[3];

            arrayDamageDigit[0] = textDamage.gameObject.AddComponent<N5UIDamageDigit>();

            UnityEngine.UI.Text text = Object.Instantiate<UnityEngine.UI.Text>(textDamage);
            text.transform.SetParent(textDamage.transform.parent, false);
            text.enabled = false;
            arrayDamageDigit[1] = text.gameObject.AddComponent<N5UIDamageDigit>();

            text = Object.Instantiate<UnityEngine.UI.Text>(textDamage);
            text.transform.SetParent(textDamage.transform.parent, false);
            text.enabled = false;
            arrayDamageDigit[2] = text.gameObject.AddComponent<N5UIDamageDigit>();
        }

        Renderer renderer = footHold.GetComponent<Renderer>();
        if (renderer)
            materialFoothold = renderer.material;

        arrayMeshRenerer = gameObject.GetComponentsInChildren<MeshRenderer>();

        // With a tile width of 10, one tile and ratio 0.1 give a total of 10 and a band of 1, so
        // the threshold is 5 - 1 = 4 and local x beyond ±4 counts as a side hit.
        float totalSizeX = sizeOfTileX * N5EnemyForce.constTileWidth;
        float shieldSizeX = totalSizeX * shieldSideRatio;
        float totalSizeZ = sizeOfTileY * N5EnemyForce.constTileDepth;
        float shieldSizeZ = totalSizeZ * shieldSideRatio;

        checkShieldSizeX = (totalSizeX * 0.5f) - shieldSizeX;
        checkShieldSizeZ = (totalSizeZ * 0.5f) - shieldSizeZ;
    }

    protected void OnEnable()
    {
        base.OnEnable();

        // 체력 표시
        if (textHP)
            textHP.enabled = true;

        // Kinematic, so hits never push the block, but dynamic bodies hitting it still raise
        // OnCollisionEnter.
        rigidBodyCache.isKinematic = true;
        rigidBodyCache.useGravity = false;

        // 일단 죽었을 때 트윈 다 지운다
        LsUtiliTween.RemoveTweenRecursive(gameObject);

        // Mob Layer Setting
        LsUtil.SetLayerReculsively(gameObject, LayerMask.NameToLayer("enemy"));

        transformCache.localScale = scaleBackup;
        graphicRoot.transform.localPosition = positionGraphicRoot;

        // 체력바 초기화
        if (imageHP)
            imageHP.fillAmount = 1.0f;

        // The state is reset only after the transforms are restored, so READY starts from the
        // original pose.
        Goto(BlockState.READY);

        // Each event is delivered to the method of the same name below.
        LsEventListener.AddListener("EVENT_END_OF_DEAD_CAMERA", this);

        LsEventListener.AddListener("EVENT_CHANGED_RTSHADOW_OPTION", this);

        // The shadow setting is applied here because EVENT_CHANGED_RTSHADOW_OPTION is ignored
        // while the object is inactive.
        if (N5LightControl.Static)
        {
            footHoldShadow.SetActive(!N5LightControl.Static.IsEnableRTShadow());

            foreach (MeshRenderer meshRenderer in arrayMeshRenerer)
                meshRenderer.shadowCastingMode = (N5LightControl.Static.IsEnableRTShadow() ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
        }
    }

    protected void OnDisable()
    {
        LsUtiliTween.RemoveTweenRecursive(gameObject);
        iTween.Stop(graphicRoot);
    }

    protected void Start()
    {

    }

    protected void OnDestroy()
    {

    }

    /// <summary>
    /// Converts the contact to local space, so the shield turns with the block. Returns true for
    /// the first listed side whose band holds the point. A corner hit can fall in two bands, and
    /// either one gives true.
    /// </summary>
    bool CheckHitShield(Vector3 inPoint)
    {
        Vector3 localHitPoint = transform.InverseTransformPoint(inPoint);
        foreach (var item in listShield)
        {
            if (item == ShieldDirection.FRONT && localHitPoint.z < -checkShieldSizeZ)    // -z >> 회전 시 방패 방향
            {
                return true;
            }
            else if (item == ShieldDirection.BACK && localHitPoint.z > checkShieldSizeZ) // z >> 회전 시 방패 방향의 반대 방향
            {
                return true;
            }
            else if (item == ShieldDirection.LEFT && localHitPoint.x < -checkShieldSizeX)
            {
                return true;
            }
            else if (item == ShieldDirection.RIGHT && localHitPoint.x > checkShieldSizeX)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each collision is decided in one place: a shield stop, or damage with optional criticals and
    /// knight skills, then a floating number.
    /// </summary>
    protected void OnCollisionEnter(Collision inCollider)
    {
        if (inCollider.contacts.Length < 1)
            return;

        recentCollideObject = inCollider.gameObject;

        N5UnitMyBase unitBase = recentCollideObject.GetComponent<N5UnitMyBase>();

        // A hit on a shield side returns below even when the popup is throttled, so it never deals
        // damage.
        if (listShield.Count > 0)
        {
            // 방패로 막기~
            if (CheckHitShield(inCollider.contacts[0].point))
            {
                // Uses real time, so the 0.2 s gap holds even when timeScale changes.
                if (Time.realtimeSinceStartup - prevBlockTime > constBlockSkipTime)
                {
                    animatorCache.SetTrigger("block");
                    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.BLOCK);

                    // The popup is placed over whatever hit the shield, knight or not.
                    Vector3 inPosition = recentCollideObject.transform.position + Vector3.up * 15.0f;
                    DamageBlock(unitBase, "BLOCK", inPosition);

                    prevBlockTime = Time.realtimeSinceStartup;
                }

                return;
            }
        }

        // A collider without N5UnitMyBase deals nothing, but it is still kept as
        // recentCollideObject.
        if (unitBase)
        {
            bool isCritical = false;
            bool isCriticalForMonsters = false;

            int inDamage = unitBase.GetBaseDamage();

            this.impactVector = inCollider.relativeVelocity.normalized;

            if (unitBase.IsSpecialKnight())
            {
                // 치명타 처리 (확률, 대미지 배율, 체력 회복)
                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.CRITICAL))
                {
                    // The first value is the chance in percent and the second is the damage in
                    // percent; with 30 and 200, a base of 50 becomes 100 three times in ten on
                    // average.
                    int criticalPercent = unitBase.GetSkillValue_1(N5UnitMyBase.SkillType.CRITICAL);
                    int criticalPercentCount = unitBase.GetSkillValue_2(N5UnitMyBase.SkillType.CRITICAL);

                    Vector3 inPosition = unitBase.transform.position + Vector3.up * 15.0f;

                    Debug.Log("Percent Critical - + " + criticalPercent);
                    // On success the damage is scaled by the skill's second value, a percent,
                    // as the monster critical path scales by its multiplier.
                    isCritical = DamageCritical(criticalPercent, criticalPercentCount, ref inDamage, unitBase, "CRITICAL", inPosition);

                    if (isCritical)
                    {
                        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
                    }
                }

                // 분신 처리 (확률, 생성 스킬 및 개수)
                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.CLONE))
                {
                    // The clone, jump-over, stun and transfer skills only act while the knight is
                    // in its FIRE state.
                    if (unitBase.GetState() == N5UnitMyBase.MyBaseState.FIRE)
                    {
                        LsEventListener.Broadcast("EVENT_CLONE_KNIGHT", unitBase);
                    }
                }

                // 점핑 처리 (확률, 끢)
                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.JUMP_OVER))
                {
                    if (unitBase.GetState() == N5UnitMyBase.MyBaseState.FIRE)
                    {
                        unitBase.TryJumpOver(this);
                    }
                }

                // 기절 처리 (확률)
                if (typeMob != Type.BOSS)
                {
                    if (unitBase.HaveSkill(N5UnitMyBase.SkillType.STUN))
                    {
                        if (unitBase.GetState() == N5UnitMyBase.MyBaseState.FIRE)
                        {
                            int stunPercent = unitBase.GetSkillValue_1(N5UnitMyBase.SkillType.STUN);
                            // The large random integer mod 100 gives roughly 0 to 99, so a value
                            // of 0 never succeeds and 100 always does.
                            if (Random.Range(0, int.MaxValue) % 100 < stunPercent)
                            {
                                SetNextState(BlockState.STUN);
                            }
                        }
                    }
                }

                // 전이 처리 (확률, 감소 비율, 점점 감소)
                if (unitBase.HaveSkill(N5UnitMyBase.SkillType.TRANSFER))
                {
                    if (unitBase.GetState() == N5UnitMyBase.MyBaseState.FIRE)
                    {
                        int transferPercent = unitBase.GetSkillValue_1(N5UnitMyBase.SkillType.TRANSFER);
                        if (Random.Range(0, int.MaxValue) % 100 < transferPercent)
                        {
                            // Stopping by name works because the chain is also started by name; a
                            // new transfer restarts this block's chain instead of running two.
                            StopCoroutine("CoroutineDamageTransfer");
                            StartCoroutine("CoroutineDamageTransfer", unitBase);
                        }
                    }
                }
            }
            else
            {
                // !!! 몬스터의 치명타
                int criticalPercent = Mathf.RoundToInt(unitBase.buffCriticalChance * 100); // 치명타 확률, 0~100
                // The integer Random.Range excludes the max, so the multiplier lies from min to
                // max - 1.
                int criticalPercentCount = Random.Range(N5Config.Static.criticalDamagePercentMin, N5Config.Static.criticalDamagePercentMax); // 치명타 대미지 배율

                Vector3 inPosition = transform.position + Vector3.up * 15.0f + Random.insideUnitSphere * 1.0f;

                isCriticalForMonsters = (Random.Range(0, int.MaxValue) % 100 < criticalPercent);
                if (isCriticalForMonsters)
                {
                    // For example, 40 damage × 150 × 0.01 × a buff of 1.0 gives 60.
                    float damage = (float)inDamage * criticalPercentCount * 0.01f * unitBase.buffCriticalDamage;

                    inDamage = Mathf.RoundToInt(damage);
                    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
                }
            }

            Damage(inDamage);

            // A knight critical already shows its number in the CRITICAL popup, so the floating
            // digit is only used otherwise.
            if (!isCritical && inCollider.contacts.Length > 0)
            {
                foreach (var item in arrayDamageDigit)
                {
                    if (!item.onActive)
                    {
                        // The digit rises from the block position, lifted by the HP text's world
                        // height.
                        item.PlayTween(inDamage, transform.position + Vector3.up * textHP.transform.position.y, 0.15f, isCriticalForMonsters);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rolls the critical chance. On success it scales damageTotal by criticalDamage percent
    /// through the ref, spawns the pooled popup with the new number and returns true. On failure it
    /// leaves the damage and the scene unchanged.
    /// </summary>
    bool DamageCritical(int percentCritical, int criticalDamage, ref int damageTotal, N5UnitMyBase unitBase, string prefabCritical, Vector3 inPosition)
    {
        bool isCritical = false;

        if (Random.Range(0, int.MaxValue) % 100 < percentCritical)
        {
            float damage = (float)damageTotal * criticalDamage * 0.01f;
            damageTotal = Mathf.RoundToInt(damage);

            GameObject critical = LsObjectPool.Static.Take(prefabCritical);
            critical.transform.position = inPosition;
            critical.SetActive(true);

            {
                Vector3 position = critical.transform.position;
                // The popup's world z is capped at 32.5, as it is for the block and stun popups.
                if (position.z > 32.5f)
                    position.z = 32.5f;

                critical.transform.position = position;
            }

            UnityEngine.UI.Text text = critical.GetComponentInChildren<UnityEngine.UI.Text>();
            if (text)
                text.text = damageTotal.ToString();

            isCritical = true;
        }

        return isCritical;
    }

    /// <summary>
    /// Places a pooled popup near inPosition, offset by a random point within one unit so repeated
    /// block popups don't stack exactly.
    /// </summary>
    void DamageBlock(N5UnitMyBase unitBase, string prefabCritical, Vector3 inPosition)
    {
        GameObject critical = LsObjectPool.Static.Take(prefabCritical);
        critical.transform.position = inPosition + Random.insideUnitSphere;
        critical.SetActive(true);

        {
            Vector3 position = critical.transform.position;
            if (position.z > 32.5f)
                position.z = 32.5f;

            critical.transform.position = position;
        }
    }

    void EVENT_END_OF_DEAD_CAMERA()
    {
        SetNextState(BlockState.DEAD);
    }

    /// <summary>
    /// While inactive the new setting is skipped; OnEnable reads it again on the next enable.
    /// </summary>
    void EVENT_CHANGED_RTSHADOW_OPTION(bool rtShadowEnabled)
    {
        if (gameObject.activeSelf)
        {
            footHoldShadow.SetActive(!rtShadowEnabled);

            foreach (MeshRenderer meshRenderer in arrayMeshRenerer)
                meshRenderer.shadowCastingMode = (rtShadowEnabled ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
        }
    }

    /// <summary>
    /// Called both for direct hits and by transfer chains. Health is clamped at 0: 5 health and 8
    /// damage gives 0 and requests DEAD. The display is still updated after death, so the text
    /// shows 0 and the bar is empty.
    /// </summary>
    public void Damage(int inDamage, DamagedBy inBy = DamagedBy.NORMAL)
    {
        damagedBy = inBy;

        health -= inDamage;
        if (health < 1)
        {
            health = 0;

            textHP.enabled = false;

            SetNextState(BlockState.DEAD);
        }

        if (Time.realtimeSinceStartup - prevDemageTime > constDemageSkipTime)
        {
            // Squashes the graphics from 92.5% back to full size over 0.1 s with a bounce.
            TweenScale tween = TweenScale.Begin(graphicRoot, constDemageSkipTime, scaleBackupGraphic);
            tween.from = scaleBackupGraphic * 0.925f;
            tween.method = UITweener.Method.BounceOut;

            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.HIT);

            prevDemageTime = Time.realtimeSinceStartup;
        }

        animatorControl.SetTrigger("damage");
        textHP.text = "" + health;
        // healthBackup acts as the maximum, so 30 of 120 gives a fill of 0.25.
        imageHP.fillAmount = (float)health / (float)healthBackup;
    }

    /// <summary>
    /// Shows a number without the critical style in the first free slot; used for blocks hit by a
    /// transfer chain.
    /// </summary>
    public void DisplayDamageDigit(int inDamage, float inTime = 1.0f)
    {
        foreach (var item in arrayDamageDigit)
        {
            if (!item.onActive)
            {
                Vector3 inPosition = transform.position + Vector3.up * textHP.transform.position.y;

                item.PlayTween(inDamage, inPosition, inTime, false);
                break;
            }
        }
    }

    /// <summary>
    /// Walks the tile grid away from the knight, hitting each next block with ever smaller damage.
    /// It stops at an empty tile, when the damage reaches 0, or when the knight leaves FIRE.
    /// </summary>
    IEnumerator CoroutineDamageTransfer(N5UnitMyBase unitBase)
    {
        int propagateDirectionX = 0;
        int propagateDirectionZ = 0;

        N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;
        Vector3 directionVector = transformCache.position - unitBase.transform.position;

        // now >> Block 방면 고려 X
        propagateDirectionX = directionVector.x > 0 ? 1 : -1;
        // The tile z step is the opposite sign of the world z offset, so a block at +z from the
        // knight walks toward lower tileZ.
        propagateDirectionZ = directionVector.z > 0 ? -1 : 1;

        // Only the dominant axis is kept; when |x| equals |z| the chain runs along z.
        if (Mathf.Abs(directionVector.x) > Mathf.Abs(directionVector.z))
            propagateDirectionZ = 0;
        else
            propagateDirectionX = 0;

        // Each step sets damage to ceil(previous × percent): a base of 100 at 50 gives 50, 25, 13,
        // 7, 4, 2, 1, 1 and so on. The ceiling keeps it at 1 for any positive percent, so only a 0
        // percent ends the chain through the damage check.
        float decreasePercent = unitBase.GetSkillValue_2(N5UnitMyBase.SkillType.TRANSFER) * 0.01f;

        int currentDamage = unitBase.GetBaseDamage();
        int tileXCurrnt = tileX;
        int tileZCurrnt = tileZ;

        // The first block only hops here; its damage already came from the collision, and the
        // first neighbour gets the reduced damage.
        JumpStun(10.0f);
        yield return new WaitForSeconds(constDemageSkipTime);

        while (true)
        {
            if (unitBase.GetState() != N5UnitMyBase.MyBaseState.FIRE)
                break;

            tileXCurrnt += propagateDirectionX;
            tileZCurrnt += propagateDirectionZ;

            N5UnitBlock block = enemyForce.GetMonster(tileXCurrnt, tileZCurrnt);
            if (block)
            {
                currentDamage = Mathf.CeilToInt(currentDamage * decreasePercent);
                if (currentDamage <= 0)
                    break;

                block.Damage(currentDamage);
                block.DisplayDamageDigit(currentDamage, 1.0f);
                block.JumpStun(10.0f);

                yield return new WaitForSeconds(constDemageSkipTime);
            }
            else
                break;
        }

        yield return null;
    }

    /// <summary>
    /// Sets health and the display directly without checking for death, so setting 0 does not
    /// request DEAD.
    /// </summary>
    public void SetHealthCurrent(int inHealth)
    {
        health = inHealth;
        textHP.text = "" + inHealth;
        imageHP.fillAmount = (float)inHealth / (float)healthBackup;
    }

    public void SetLevel(int inLevel)
    {
        level = inLevel;
    }

    public int GetLevel()
    {
        return level;
    }

    /// <summary>
    /// Only the first effect of the given type plays; the same holds for StopFx.
    /// </summary>
    public void PlayFx(N5FxControl.Type inType, N5FxControl.delegateFxControlEnd inDelegate = null)
    {
        foreach (var item in arrayFx)
        {
            if (item.typeEffect == inType)
            {
                item.Play(inDelegate);
                break;
            }
        }
    }

    public void StopFx(N5FxControl.Type inType)
    {
        foreach (var item in arrayFx)
        {
            if (item.typeEffect == inType)
            {
                item.Stop();
                break;
            }
        }
    }

    /// <summary>
    /// Moves the graphics up by inHeight over 0.5 s, measured from the current position, so a jump
    /// started mid-jump goes higher. OnCompleteJump then drops back to the stored rest position, so
    /// the block does not drift.
    /// </summary>
    public void Jump(float inHeight)
    {
        Hashtable hashParameter = LsUtiliTween.AddHash_position(null, graphicRoot.transform.localPosition + Vector3.up * inHeight);
        hashParameter = LsUtiliTween.AddHash_islocal(hashParameter, true);
        hashParameter = LsUtiliTween.AddHash_time(hashParameter, 0.5f);
        hashParameter = LsUtiliTween.AddHash_looptype(hashParameter, iTween.LoopType.none);
        hashParameter = LsUtiliTween.AddHash_easetype(hashParameter, iTween.EaseType.easeOutQuad);

        hashParameter = LsUtiliTween.AddHash_oncompleteparams(hashParameter, inHeight);
        hashParameter = LsUtiliTween.AddHash_oncompletetarget(hashParameter, gameObject);
        hashParameter = LsUtiliTween.AddHash_oncomplete(hashParameter, "OnCompleteJump");
        iTween.MoveTo(graphicRoot, hashParameter);

        iTween.ShakeRotation(graphicRoot, Vector3.one * 5.0f, 0.75f);
    }

    void OnCompleteJump(float inHeight)
    {
        Hashtable hashParameter = LsUtiliTween.AddHash_position(null, positionGraphicRoot);
        hashParameter = LsUtiliTween.AddHash_islocal(hashParameter, true);
        hashParameter = LsUtiliTween.AddHash_time(hashParameter, 0.5f);
        hashParameter = LsUtiliTween.AddHash_looptype(hashParameter, iTween.LoopType.none);
        hashParameter = LsUtiliTween.AddHash_easetype(hashParameter, iTween.EaseType.easeInQuad);
        iTween.MoveTo(graphicRoot, hashParameter);
    }

    /// <summary>
    /// A shorter 0.15 s hop without the rotation shake, used for stuns and transfer hits; it lands
    /// on the rest position the same way.
    /// </summary>
    public void JumpStun(float inHeight)
    {
        Hashtable hashParameter = LsUtiliTween.AddHash_position(null, graphicRoot.transform.localPosition + Vector3.up * inHeight);
        hashParameter = LsUtiliTween.AddHash_islocal(hashParameter, true);
        hashParameter = LsUtiliTween.AddHash_time(hashParameter, 0.15f);
        hashParameter = LsUtiliTween.AddHash_looptype(hashParameter, iTween.LoopType.none);
        hashParameter = LsUtiliTween.AddHash_easetype(hashParameter, iTween.EaseType.easeOutQuad);

        hashParameter = LsUtiliTween.AddHash_oncompleteparams(hashParameter, inHeight);
        hashParameter = LsUtiliTween.AddHash_oncompletetarget(hashParameter, gameObject);
        hashParameter = LsUtiliTween.AddHash_oncomplete(hashParameter, "OnCompleteJumpStun");
        iTween.MoveTo(graphicRoot, hashParameter);
    }

    void OnCompleteJumpStun(float inHeight)
    {
        Hashtable hashParameter = LsUtiliTween.AddHash_position(null, positionGraphicRoot);
        hashParameter = LsUtiliTween.AddHash_islocal(hashParameter, true);
        hashParameter = LsUtiliTween.AddHash_time(hashParameter, 0.15f);
        hashParameter = LsUtiliTween.AddHash_looptype(hashParameter, iTween.LoopType.none);
        hashParameter = LsUtiliTween.AddHash_easetype(hashParameter, iTween.EaseType.easeInQuad);
        iTween.MoveTo(graphicRoot, hashParameter);
    }

    #region DEAD_CAMERA
    /// <summary>
    /// Announces the death camera with the last collider, if any, and the damage source, then
    /// waits. EVENT_END_OF_DEAD_CAMERA moves the state to DEAD, which ends the wait.
    /// </summary>
    protected IEnumerator DEAD_CAMERA_STATE()
    {
        Transform collideTransform = recentCollideObject ? recentCollideObject.transform : null;
        LsEventListener.Broadcast("EVENT_ACTION_DEAD_CAMERA", collideTransform, transform, damagedBy);

        while (m_State == BlockState.DEAD_CAMERA)
        {
            // 사망 시점까지 대기
            yield return null;
        }

        NextState();
        yield break;
    }
    #endregion
    #region STUN
    /// <summary>
    /// Hops, spawns the STUN popup and the P_Stun particle, waits one second, then wobbles ±5°
    /// about z until the state leaves STUN. It then eases back to the stored rotation over about
    /// 0.5 s.
    /// </summary>
    IEnumerator STUN_STATE()
    {
        // 기절을 처리~
        JumpStun(10.0f);

        GameObject objectStun = LsObjectPool.Static.Take("STUN");
        objectStun.transform.position = transformCache.position + Vector3.up * 15.0f;
        objectStun.SetActive(true);

        {
            Vector3 objectPosition = objectStun.transform.position;
            if (objectPosition.z > 32.5f)
                objectPosition.z = 32.5f;

            objectStun.transform.position = objectPosition;
        }

        // objectStun now refers to the particle, so only the particle is returned to the pool at
        // the end.
        objectStun = LsObjectPool.Static.Take("P_Stun");
        objectStun.transform.position = transformCache.position + Vector3.up * 5.0f;
        objectStun.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        // Ping-pong between -5° and +5° with a 0.1 s half period.
        TweenRotation tweenRotation = TweenRotation.Begin(graphicRoot, constDemageSkipTime, Quaternion.Euler(0.0f, 0.0f, 5.0f));
        tweenRotation.style = UITweener.Style.PingPong;
        tweenRotation.from = new Vector3(0.0f, 0.0f, -5.0f);


        while (m_State == BlockState.STUN)
        {
            yield return null;
        }

        float timeAccum = 0.0f;
        while (true)
        {
            // Each frame closes about deltaTime × 10 of the remaining angle, around 17% at 60 fps;
            // the exact rotation is set after the loop.
            graphicRoot.transform.localRotation = Quaternion.Lerp(graphicRoot.transform.localRotation, rotationBackupGraphic, Time.deltaTime * 10.0f);

            timeAccum += Time.deltaTime;
            if (timeAccum > 0.5f)
                break;

            yield return null;
        }

        LsObjectPool.Static.Return(objectStun);
        graphicRoot.transform.localRotation = rotationBackupGraphic;
        // Removing the tween component stops the wobble, so it cannot fight the restored rotation.
        Object.Destroy(tweenRotation);

        NextState();
        yield break;
    }
    #endregion
}
