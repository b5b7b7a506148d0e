/*
 * Runs the enemy side of a turn-based grid game on a board of 6 columns by 10 rows. Enemy blocks
 * spawn at row 0 and step one row toward row 9 on each move, and a block that reaches the last row
 * plays a wall crash. Coroutine states chain through LsState. Normal waves loop through SPAWN,
 * MOVE and ATTACK, and when a wave's stages run out, a boss fight loops through B_SUMMON,
 * B_SUMMON_MOVE or B_BOSS_MOVE, and B_ATTACK, before B_END and BREAK. Two grids are kept in step:
 * arrayEnemy holds each unit at its anchor tile, and arrayTileBuffer holds it at every tile it
 * covers. Listener events remove units, pause movement during spells and end the player's attack
 * turn, while Reset, FirstSpawn and StartGame set up and release a new game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Turn-driven controller for the enemy grid. Each EnemyForceState value names a coroutine "&lt;NAME&gt;_STATE"
/// that LsState runs; every state ends by calling NextState after SetNextState has chosen what
/// follows.
/// </summary>
public class N5EnemyForce : LsState<N5EnemyForce.EnemyForceState>
{
    /// <summary>
    /// The plain states run the normal waves and the B_ states run a wave's boss fight. BREAK sits
    /// between waves until the state is changed from outside.
    /// </summary>
    public enum EnemyForceState
    {
        SPAWN,
        ATTACK,
        MOVE,
        END,
        B_SPAWN,
        B_SUMMON,
        B_ATTACK,
        B_SUMMON_MOVE,
        B_BOSS_MOVE,
        B_END,
        BREAK
    }

    public enum Tile
    {
        EMPTY,
        OCCUPIED
    }

    /// <summary>
    /// The board is 6 columns (tileX) by 10 rows (tileZ), and each tile is 4 by 4 world units. Row
    /// 0 is where normal stages spawn, and row 9 is the last row, where a unit triggers the wall
    /// crash.
    /// </summary>
    public const int constTileNumberWidth = 6;
    public const int constTileNumberDepth = 10;
    public const float constTileWidth = 4;
    public const float constTileDepth = 4;

    /// <summary>
    /// World corner of tile (0,0). tileX grows along +x from here and tileZ grows along -z, as
    /// CalculateTileX, CalculateTileZ and GetPositionFromTileCoord all assume.
    /// </summary>
    public Transform leftTop;
    /// <summary>
    /// Level and wave are kept in NorionGuard wrappers, and this class reads and writes them only
    /// through the levelCurrent and wavelCurrent properties below.
    /// </summary>
    NorionGuard.CSecureVar<int> secureLevelCurrent = new NorionGuard.CSecureVar<int>();
    NorionGuard.CSecureVar<int> secureWaveCurrent = new NorionGuard.CSecureVar<int>();
    /// <summary>
    /// First stage of the current wave. SPAWN_STATE compares levelCurrent with it to decide on the
    /// wave's opening multi-row spawn, and PrefareBombStage counts bomb stages from it.
    /// </summary>
    int startLevelForWave;

    /// <summary>
    /// onGame holds back every move state before it hands over. pauseMove, set between spell start
    /// and spell end, freezes spawning, moving and the countdown. waveSpawnEnd records that
    /// SPAWN_STATE found no stage left in the wave.
    /// </summary>
    bool onGame;
    bool pauseMove;
    bool waveSpawnEnd;

    /// <summary>
    /// Typed as object, but only ever written with an N5UnitBlock or null. Every tile a unit covers
    /// points at that unit, so one unit can fill several cells here while it fills a single cell in
    /// arrayEnemy.
    /// </summary>
    object[,] arrayTileBuffer = new object[constTileNumberWidth, constTileNumberDepth];
    N5UnitBlock[,] arrayEnemy = new N5UnitBlock[constTileNumberWidth, constTileNumberDepth];
    /// <summary>
    /// listRandomTemp is scratch space for candidate columns in SpawnNext. listBombStage holds the
    /// stage levels of this wave that get a bomb block.
    /// </summary>
    List<int> listRandomTemp = new List<int>();
    List<int> listBombStage = new List<int>();

    /// <summary>
    /// Seconds counted by CoroutineSpawnTimeCheck during the player's attack turn. A time-stop
    /// spell resets it to zero.
    /// </summary>
    float spawnTimeAccum;

    string bombPrefab;

    /// <summary>
    /// The boss of the current boss fight. RemovedOnBossBattle clears it when the boss is removed,
    /// and IsBossBattleEnd treats null as the fight being over.
    /// </summary>
    N5UnitBlock unitBoss;
    /// <summary>
    /// Boss-fight turns left before the boss itself moves. B_SPAWN and B_BOSS_MOVE reset it to
    /// summon_turn, and each B_SUMMON takes one off.
    /// </summary>
    int currentSummonTurn;

    int levelCurrent
    {
        get
        {
            return secureLevelCurrent.Get();
        }
        set
        {
            secureLevelCurrent.Set(value);
        }
    }
    int wavelCurrent
    {
        get
        {
            return secureWaveCurrent.Get();
        }
        set
        {
            secureWaveCurrent.Set(value);
        }
    }

	void Awake()
	{
        // Each event name here matches a private method of this class that takes that event's
        // arguments. Registering in Awake puts the handlers in place before Start.
        LsEventListener.AddListener("EVENT_REMOVE_ENEMY", this);
        LsEventListener.AddListener("EVENT_END_OF_GAME", this);
        LsEventListener.AddListener("EVENT_REMOVE_FROM_TILE_BUFFER", this);
        LsEventListener.AddListener("EVENT_SPELL_START", this);
        LsEventListener.AddListener("EVENT_SPELL_END", this);
        LsEventListener.AddListener("EVENT_PLAYER_FIRED", this);
        LsEventListener.AddListener("EVENT_ATTACK_STATE_END", this);
        LsEventListener.AddListener("EVENT_DAMAGE_BY_BOMB", this);
	}

	void Start()
	{

	}

	void OnDestroy()
	{
        // Drops every registration made in Awake, so a destroyed object receives no further
        // events.
        LsEventListener.RemoveListener(this);
	}

	void Update()
	{
        // Releasing Space raises the level by one and requests the MOVE state outside the normal
        // turn order.
        if( Input.GetKeyUp(KeyCode.Space) )
        {
            levelCurrent++;
            SetNextState(EnemyForceState.MOVE);
        }
	}

    /// <summary>
    /// Cancels whatever state coroutine is running and restarts the chain at SPAWN. Reset is what
    /// clears the grids and wave counters beforehand.
    /// </summary>
    public void FirstSpawn()
    {
        StopAllCoroutines();
        Goto(EnemyForceState.SPAWN);
    }

    /// <summary>
    /// The move states wait on onGame before handing over. FirstSpawn can therefore spawn and
    /// advance the opening rows, and StartGame releases them.
    /// </summary>
    public void StartGame()
    {
        onGame = true;
    }

    /// <summary>
    /// Restores the wave and level to the scene manager's start wave, stops every coroutine and
    /// returns every anchored unit to the pool. It does not change the current state; FirstSpawn
    /// starts the chain again.
    /// </summary>
    public void Reset()
    {
        onGame = false;
        pauseMove = false;

        listRandomTemp.Clear();

        wavelCurrent = N5SceneManager.Static.startWave;
        levelCurrent = N5Data.Static.GetStartStageFromWave(N5SceneManager.Static.startWave);
        startLevelForWave = levelCurrent;

        StopAllCoroutines();

        // Units are returned to the pool through arrayEnemy, where each unit has one anchor cell,
        // while arrayTileBuffer is only cleared.
        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            for( int indexZ = 0; indexZ < constTileNumberDepth; indexZ ++ )
            {
                arrayTileBuffer[indexX, indexZ] = null;

                N5UnitBlock foundEnemy = arrayEnemy[indexX, indexZ];
                if( foundEnemy )
                {
                    LsObjectPool.Static.Return(foundEnemy.gameObject);
                }
                arrayEnemy[indexX, indexZ] = null;
            }
        }
    }

    /// <summary>
    /// Returns the live array itself, indexed [tileX, tileZ], in which only anchor cells are set.
    /// </summary>
    public N5UnitBlock[,] GetEnemyForceArray()
    {
        return arrayEnemy;
    }

    /// <summary>
    /// Plays the effect once per unit, because only anchor cells are visited. The same callback is
    /// passed to every unit.
    /// </summary>
    public void PlayFxAll( N5FxControl.Type inType, N5FxControl.delegateFxControlEnd inDelegate = null )
    {
        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            for( int indexZ = 0; indexZ < constTileNumberDepth; indexZ ++ )
            {
                N5UnitBlock foundEnemy = arrayEnemy[indexX, indexZ];
                if( foundEnemy )
                {
                    foundEnemy.PlayFx(inType, inDelegate);
                }
            }
        }
    }

    /// <summary>
    /// Hits each unit once through its anchor cell, skips redirectors and shows the damage number
    /// on each unit hit.
    /// </summary>
    public void DamageAll( int inDamage, N5UnitBlock.DamagedBy inBy = N5UnitBlock.DamagedBy.NORMAL )
    {
        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            for( int indexZ = 0; indexZ < constTileNumberDepth; indexZ ++ )
            {
                N5UnitBlock foundEnemy = arrayEnemy[indexX, indexZ];
                if( foundEnemy && foundEnemy.typeMob != N5UnitBlock.Type.REDIRECTOR )
                {
                    foundEnemy.Damage(inDamage, inBy);
                    foundEnemy.DisplayDamageDigit(inDamage);
                }
            }
        }
    }

    public void DamageBySpearTrap( int inDamage, int tileX )
    {
        StartCoroutine(CoroutineDamageBySpear(inDamage, tileX));
    }

    /// <summary>
    /// Walks one column from row 9 back to row 0, one row every 0.1 seconds, skipping redirectors.
    /// The lookup uses the tile buffer, so a unit covering two rows of the column is found at each
    /// of them.
    /// </summary>
    IEnumerator CoroutineDamageBySpear( int inDamage, int tileX )
    {
        int tileZ = constTileNumberDepth - 1;
        while( tileZ >= 0 )
        {
            N5UnitBlock unitBlock = arrayTileBuffer[tileX, tileZ] as N5UnitBlock;
            if( unitBlock && unitBlock.typeMob != N5UnitBlock.Type.REDIRECTOR )
            {
                unitBlock.Damage(inDamage, N5UnitBlock.DamagedBy.SPEAR_TRAP);
                unitBlock.DisplayDamageDigit(inDamage);
            }

            yield return new WaitForSeconds(0.1f);
            tileZ --;
        }
    }

    public void JumpBySpearTrap( int tileX )
    {
        // Started by name, unlike DamageBySpearTrap. It runs the same row-by-row sweep as the
        // spear damage but makes each unit jump instead.
        StartCoroutine("CoroutineJumpBySpear", tileX);
    }

    IEnumerator CoroutineJumpBySpear( int tileX )
    {
        int tileZ = constTileNumberDepth - 1;
        while( tileZ >= 0 )
        {
            N5UnitBlock unitBlock = arrayTileBuffer[tileX, tileZ] as N5UnitBlock;
            if( unitBlock && unitBlock.typeMob != N5UnitBlock.Type.REDIRECTOR )
            {
                unitBlock.Jump(7f);
            }

            yield return new WaitForSeconds(0.1f);
            tileZ --;
        }
    }

    /// <summary>
    /// Reads the tile buffer, so it returns the unit covering the tile even when that tile is not
    /// the unit's anchor. Any tile off the board gives null.
    /// </summary>
    public N5UnitBlock GetMonster( int tileX, int tileZ )
    {
        if( tileX < 0 || tileX >= constTileNumberWidth ) return null;
        if( tileZ < 0 || tileZ >= constTileNumberDepth ) return null;

        return (N5UnitBlock)arrayTileBuffer[tileX, tileZ];
    }

    /// <summary>
    /// Scans the whole column and returns true at the first unit that is not a redirector. tileX
    /// must already be on the board.
    /// </summary>
    public bool IsThereAnyMonsterOnSpearTrap( int tileX )
    {
        for( int loopZ = constTileNumberDepth - 1; loopZ >= 0; loopZ -- )
        {
            N5UnitBlock foundEnemy = (N5UnitBlock)arrayTileBuffer[tileX, loopZ];
            if( foundEnemy && foundEnemy.typeMob != N5UnitBlock.Type.REDIRECTOR )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only anchors are scanned and redirectors do not count. A board holding nothing but
    /// redirectors therefore reads as empty to SPAWN, ATTACK and the boss-fight checks.
    /// </summary>
    public bool IsThereAnyMonster()
    {
        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            for( int indexZ = 0; indexZ < constTileNumberDepth; indexZ ++ )
            {
                N5UnitBlock foundEnemy = arrayEnemy[indexX, indexZ];
                if( foundEnemy && foundEnemy.typeMob != N5UnitBlock.Type.REDIRECTOR )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Aiming is allowed only during the player's attack turn, in either a normal wave or a boss
    /// fight.
    /// </summary>
    public bool CanControlAim()
    {
        return GetState() == EnemyForceState.ATTACK || GetState() == EnemyForceState.B_ATTACK;
    }

    /// <summary>
    /// Uses floor, so positions left of leftTop give negative tiles, and the result is not clamped
    /// to the board. With leftTop.x at 0, x = 9 gives floor(9 / 4) = 2.
    /// </summary>
    public int CalculateTileX( float xPosition )
    {
        return Mathf.FloorToInt((xPosition - leftTop.position.x) / constTileWidth);
    }

    /// <summary>
    /// z is measured downward from leftTop. With leftTop.z at 0, z = -13 gives floor(13 / 4) = 3.
    /// </summary>
    public int CalculateTileZ( float zPosition )
    {
        return Mathf.FloorToInt((leftTop.position.z - zPosition) / constTileDepth);
    }

    /// <summary>
    /// Mirrors the unit's column across the target's column. The landing row is one row before the
    /// target (toward row 0) going forward, or one row after it going back. A unit at column 1, row
    /// 7 jumping forward over a target at column 2, row 5 lands on column 3, row 4. Every rejected
    /// jump returns Vector3.zero, so callers must read zero as no jump.
    /// </summary>
    public Vector3 FindJumpOverPosition( Vector3 positionUnit, N5UnitBlock targetBlock, bool isForward = true )
    {
        int tileXPlayer = Mathf.FloorToInt((positionUnit.x - leftTop.position.x) / constTileWidth);
        int tileZPlayer = Mathf.FloorToInt((leftTop.position.z - positionUnit.z) / constTileDepth);
        int tileXJumpTo = targetBlock.tileX * 2 - tileXPlayer;
        int tileZJumpTo = targetBlock.tileZ + (isForward ? -1 : 1);

        // Landing on the unit's own tile is refused. For example, a unit at (2, 4) jumping forward
        // over a target at (2, 5) would land on (2, 4) itself.
        if( tileXJumpTo == tileXPlayer && tileZJumpTo == tileZPlayer )
        {
            return Vector3.zero;
        }

        // 블럭 타일에 안착 하냐?
        if( tileXJumpTo == targetBlock.tileX && tileZJumpTo == targetBlock.tileZ )
        {
            return Vector3.zero;
        }

        // 비었나?
        if( IsEmptyTile(tileXJumpTo, tileZJumpTo) == false )
        {
            // IsEmptyTile also returns false for tiles off the board, so a mirrored column past
            // either edge is refused here.
            return Vector3.zero;
        }

        // Going forward, the landing row must be nearer row 0 than the unit's own row. Going back,
        // it must be farther from row 0.
        if( isForward && tileZJumpTo >= tileZPlayer )
        {
            return Vector3.zero;
        }

        if( isForward == false && tileZJumpTo <= tileZPlayer )
        {
            return Vector3.zero;
        }

        // The landing point keeps the unit's own height and is centred on the single landing tile.
        return GetPositionFromTileCoord(tileXJumpTo, tileZJumpTo, 1, 1, positionUnit.y);
    }

    /// <summary>
    /// Returns the centre of the area a unit of the given size covers when anchored at (tileX,
    /// tileZ). The area extends right in x and toward row 0 in z, the same cells WriteTileBuffer
    /// marks. With leftTop at the origin, a 2 by 2 unit anchored at (1, 3) gives x = 4 + 4 = 8 and
    /// z = -12 - 2 + 2 = -12, the middle of columns 1 to 2 and rows 2 to 3.
    /// </summary>
    Vector3 GetPositionFromTileCoord( int tileX, int tileZ, int sizeOfTileX, int sizeOfTileY, float defaultY = 0f )
    {
        Vector3 resultPosition;
        Vector3 leftTopPosition = leftTop.position;

        resultPosition.x = leftTopPosition.x + tileX * constTileWidth + constTileWidth * 0.5f * sizeOfTileX;
        resultPosition.z = leftTopPosition.z - tileZ * constTileDepth - constTileDepth * 0.5f + constTileDepth * 0.5f * (sizeOfTileY - 1);
        resultPosition.y = defaultY;

        return resultPosition;
    }

    /// <summary>
    /// Ignores tiles off the board and hits only a unit anchored on the tile, so a wide unit is
    /// struck only when its anchor falls in the blast. Redirectors are not excluded here.
    /// </summary>
    void DamageByBomb( int inDamage, int targetX, int targetZ )
    {
        if( targetX < 0 || targetX >= constTileNumberWidth ) return;
        if( targetZ < 0 || targetZ >= constTileNumberDepth ) return;

        N5UnitBlock foundEnemy = arrayEnemy[targetX, targetZ];
        if( foundEnemy )
        {
            foundEnemy.Damage(inDamage, N5UnitBlock.DamagedBy.NORMAL);
            foundEnemy.DisplayDamageDigit(inDamage);
        }
    }

    /// <summary>
    /// Off-board tiles count as not empty, which lets the jump and spawn checks reject them without
    /// a separate bounds test.
    /// </summary>
    bool IsEmptyTile( int tileX, int tileZ )
    {
        if( tileX < 0 || tileX >= constTileNumberWidth ) return false;
        if( tileZ < 0 || tileZ >= constTileNumberDepth ) return false;

        return (arrayTileBuffer[tileX, tileZ] == null);
    }

    /// <summary>
    /// Marks sizeOfTileX columns rightward from the anchor and sizeOfTileY rows toward row 0,
    /// skipping cells off the board; a 1 by 2 unit anchored at row 0 marks only row 0. It reads the
    /// anchor from the unit, so tileX and tileZ must be set before the call.
    /// </summary>
    void WriteTileBuffer( N5UnitBlock inEnemy )
    {
        int sizeOfX = inEnemy.sizeOfTileX;
        int sizeOfY = inEnemy.sizeOfTileY;
        for( int indexX = 0; indexX < sizeOfX; indexX ++ )
        {
            for( int indexY = 0; indexY < sizeOfY; indexY ++ )
            {
                int tileX = inEnemy.tileX + indexX;
                int tileZ = inEnemy.tileZ - indexY;
                if( tileX < 0 || tileX >= constTileNumberWidth ) continue;
                if( tileZ < 0 || tileZ >= constTileNumberDepth ) continue;

                arrayTileBuffer[tileX, tileZ] = inEnemy;
            }
        }
    }

    /// <summary>
    /// Clears the same cells WriteTileBuffer marked, so it must run while tileX and tileZ still
    /// hold the old anchor.
    /// </summary>
    void EraseTileBuffer( N5UnitBlock inEnemy )
    {
        int sizeOfX = inEnemy.sizeOfTileX;
        int sizeOfY = inEnemy.sizeOfTileY;
        for( int indexX = 0; indexX < sizeOfX; indexX ++ )
        {
            for( int indexY = 0; indexY < sizeOfY; indexY ++ )
            {
                int tileX = inEnemy.tileX + indexX;
                int tileZ = inEnemy.tileZ - indexY;
                if( tileX < 0 || tileX >= constTileNumberWidth ) continue;
                if( tileZ < 0 || tileZ >= constTileNumberDepth ) continue;

                arrayTileBuffer[tileX, tileZ] = null;
            }
        }
    }

    /// <summary>
    /// Takes one pooled crash piece per covered tile, centres it on that tile and launches it along
    /// the unit's impactVector. The (-tileZ + indexZ) term steps toward row 0, matching the cells
    /// the unit covered.
    /// </summary>
    void Crash( N5UnitBlock inEnemy )
    {
        int sizeOfX = inEnemy.sizeOfTileX;
        int sizeOfY = inEnemy.sizeOfTileY;

        for( int indexX = 0; indexX < sizeOfX; indexX ++ )
        {
            for( int indexZ = 0; indexZ < sizeOfY; indexZ ++ )
            {
                GameObject piece = LsObjectPool.Static.Take("crash_piece");
                piece.transform.position = leftTop.position + new Vector3(constTileWidth * 0.5f, 0f, -constTileDepth * 0.5f) + new Vector3((inEnemy.tileX + indexX) * constTileWidth, 0f, (-inEnemy.tileZ + indexZ) * constTileDepth);
                N5Crash pieceCrash = piece.GetComponent<N5Crash>();
                piece.SetActive(true);
                pieceCrash.Crash(inEnemy.impactVector);
            }
        }
    }

    /// <summary>
    /// Takes a pooled object by prefab name and returns its N5UnitBlock. If the pool gives nothing,
    /// it logs the current level and returns null. The object is not activated here; callers do
    /// that after placing it.
    /// </summary>
    N5UnitBlock CreateMonster( string inType )
    {
        N5UnitBlock resultUnit = null;
        GameObject mob = LsObjectPool.Static.Take(inType);
        if( mob )
        {
            resultUnit = mob.GetComponent<N5UnitBlock>();
        }
        else
        {
            Debug.LogError("N5EnemyForce.CreateMonster - " + levelCurrent.ToString());
        }

        return resultUnit;
    }

    /// <summary>
    /// Follows the same pattern as CreateMonster for knight jails, which SpawnNext then places like
    /// any other block.
    /// </summary>
    N5UnitKnightJail CreateKnightJail( string inType )
    {
        N5UnitKnightJail resultUnit = null;
        GameObject jail = LsObjectPool.Static.Take(inType);
        if( jail )
        {
            resultUnit = jail.GetComponent<N5UnitKnightJail>();
        }
        else
        {
            Debug.LogError("N5EnemyForce.CreateKnightJail - " + levelCurrent.ToString());
        }

        return resultUnit;
    }

    /// <summary>
    /// Takes a pooled redirector by name and returns its N5UnitRedirector component.
    /// </summary>
    N5UnitRedirector CreateRedirector( string inType )
    {
        GameObject redirectorObject = LsObjectPool.Static.Take(inType);
        N5UnitRedirector addRedirector = redirectorObject.GetComponent<N5UnitRedirector>();
        return addRedirector;
    }

    /// <summary>
    /// Anchors the block in arrayEnemy and moves it to the centre of its covered area. It then
    /// stores the anchor on the block before WriteTileBuffer reads it and gives it health for
    /// levelCurrent. Every spawn path afterwards overwrites health and level with its own value.
    /// </summary>
    void PlaceBlock( N5UnitBlock inBlock, int tileX, int tileZ )
    {
        arrayEnemy[tileX, tileZ] = inBlock;
        inBlock.transform.position = GetPositionFromTileCoord(tileX, tileZ, inBlock.sizeOfTileX, inBlock.sizeOfTileY);
        inBlock.tileX = tileX;
        inBlock.tileZ = tileZ;
        WriteTileBuffer(inBlock);
        inBlock.InitHealth(levelCurrent);
    }

    /// <summary>
    /// Returns true only when the unit at the source anchor actually moved. An empty source, a boss
    /// when exceptBoss is set, or a stunned unit all return false with nothing changed. The move
    /// states call it with the target one row further on, tileZ + 1.
    /// </summary>
    bool MoveMonster( int fromTileX, int fromTileZ, int toTileX, int toTileZ, float inDuration, bool exceptBoss = false )
    {
        Hashtable ht;
        N5UnitBlock fromEnemy = arrayEnemy[fromTileX, fromTileZ];
        if( fromEnemy )
        {
            if( exceptBoss && fromEnemy.typeMob == N5UnitBlock.Type.BOSS )
            {
                return false;
            }

            if( fromEnemy.GetState() == N5UnitBlock.BlockState.STUN )
            {
                return false;
            }

            // For a 1 by 2 unit moving from row 4 to row 5, the cells checked below are rows 5 and
            // 4. Row 4 is passed over because it holds the moving unit itself.
            N5UnitBlock toEnemy = arrayEnemy[toTileX, toTileZ];
            // Every tile the unit would cover at the target is checked, so a wide unit or a tile
            // covered by one blocks too. A blocked unit plays a bump (a nudge forward of 0.75 and
            // back) and stays in the grid.
            for( int indexX = 0; indexX < fromEnemy.sizeOfTileX; indexX ++ )
            {
                for( int indexY = 0; indexY < fromEnemy.sizeOfTileY; indexY ++ )
                {
                    N5UnitBlock coverEnemy = GetMonster(toTileX + indexX, toTileZ - indexY);
                    if( coverEnemy && coverEnemy != fromEnemy )
                    {
                        toEnemy = coverEnemy;
                    }
                }
            }
            if( toEnemy )
            {
                Vector3[] arrayVectors = new Vector3[]
                {
                    GetPositionFromTileCoord(toTileX, toTileZ, fromEnemy.sizeOfTileX, fromEnemy.sizeOfTileY) + Vector3.forward * 0.75f, 
                    GetPositionFromTileCoord(fromTileX, fromTileZ, fromEnemy.sizeOfTileX, fromEnemy.sizeOfTileY)
                };
                ht = LsUtiliTween.AddHash_path(null, arrayVectors);
                // The bump lasts 1.5 times a normal step, which is 0.75 seconds for the 0.5-second
                // moves the sweeps request.
                ht = LsUtiliTween.AddHash_time(ht, inDuration * 1.5f);
                ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
                iTween.MoveTo(fromEnemy.gameObject, ht);
                return false;
            }
            else
            {
                // The new anchor is written before the buffer update and the old one is cleared
                // after it. EraseTileBuffer has to run before tileX and tileZ change, or the old
                // cells would stay marked.
                arrayEnemy[toTileX, toTileZ] = fromEnemy;

                EraseTileBuffer(fromEnemy);
                fromEnemy.tileX = toTileX;
                fromEnemy.tileZ = toTileZ;
                WriteTileBuffer(fromEnemy);

                arrayEnemy[fromTileX, fromTileZ] = null;

                // The grids are updated at once and the tween only animates. Later cells in the
                // same sweep therefore already see the unit at its new tile.
                ht = LsUtiliTween.AddHash_position(null, GetPositionFromTileCoord(toTileX, toTileZ, fromEnemy.sizeOfTileX, fromEnemy.sizeOfTileY));
                ht = LsUtiliTween.AddHash_time(ht, inDuration);
                ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
                iTween.MoveTo(fromEnemy.gameObject, ht);

                fromEnemy.PlayFx(N5FxControl.Type.MOVE);

                LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_MOVE);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Refills the list with 0 to maxCount - 1; with maxCount 6 it holds every column index.
    /// </summary>
    void MakeRandomCandidate( ref List<int> listTileX, int maxCount )
    {
        listTileX.Clear();
        for( int loop = 0; loop < maxCount; loop ++ )
        {
            listTileX.Add(loop);
        }
    }

    /// <summary>
    /// Runs the boss check first, so a boss death starts its sweep. Next it clears the unit's tiles
    /// and anchor using its current tileX and tileZ, returns the object to the pool and throws
    /// crash pieces. The praise message needs both an empty board and the caller's flag, and slow
    /// motion plays when the board is empty and the wave has no next stage.
    /// </summary>
    void EVENT_REMOVE_ENEMY( N5UnitBlock inEnemy, bool needNiceMessage )
    {
        RemovedOnBossBattle(inEnemy);

        EraseTileBuffer(inEnemy);

        arrayEnemy[inEnemy.tileX, inEnemy.tileZ] = null;

        LsObjectPool.Static.Return(inEnemy.gameObject);

        Crash(inEnemy);

        if( !IsThereAnyMonster() && needNiceMessage )
        {
            LsEventListener.Broadcast("EVENT_UI_MSG_NICE", inEnemy.transform.position);
        }

        if( !IsThereAnyMonster() && !N5Data.Static.IsThereStageInWave(wavelCurrent, levelCurrent + 1) )
            N5Application.Static.SlowTime(1f, 0.2f);
    }

    /// <summary>
    /// Takes a unit off both grids without pooling it or throwing crash pieces. The object itself
    /// stays with whoever raised the event.
    /// </summary>
    void EVENT_REMOVE_FROM_TILE_BUFFER( N5UnitBlock inEnemy )
    {
        EraseTileBuffer(inEnemy);
        arrayEnemy[inEnemy.tileX, inEnemy.tileZ] = null;
    }

    /// <summary>
    /// Requests END. MOVE_STATE and the boss move states skip choosing their next state when the
    /// state is END.
    /// </summary>
    void EVENT_END_OF_GAME()
    {
        SetNextState(EnemyForceState.END);
    }

    /// <summary>
    /// Any spell pauses movement until its end event. Time stop also restarts the attack countdown
    /// from zero.
    /// </summary>
    void EVENT_SPELL_START( N5Spell.Type inType )
    {
        pauseMove = true;

        if( inType == N5Spell.Type.TIME_STOP )
        {
            spawnTimeAccum = 0f;
        }
    }

    void EVENT_SPELL_END( N5Spell.Type inType )
    {
        pauseMove = false;
    }

    /// <summary>
    /// Firing stops this turn's countdown and shows the full move time again. The countdown was
    /// started by name, which is what lets this name-based stop reach it.
    /// </summary>
    void EVENT_PLAYER_FIRED()
    {
        StopCoroutine("CoroutineSpawnTimeCheck");
        LsEventListener.Broadcast("EVENT_UI_SET_MOBMOVE_TIMER", N5Config.Static.monsterMoveDuration, N5Config.Static.monsterMoveDuration);   // 몬스터 전진 시간 출력
    }

    /// <summary>
    /// Picks the state that follows the player's attack turn. ATTACK goes to SPAWN. B_ATTACK goes
    /// to B_SUMMON_MOVE while summon turns remain and to B_BOSS_MOVE once they reach zero. It runs
    /// on the event or is called directly by CoroutineSpawnTimeCheck on timeout.
    /// </summary>
    void EVENT_ATTACK_STATE_END()
    {
        if( m_State == EnemyForceState.ATTACK )
        {
            SetNextState(EnemyForceState.SPAWN);
        }

        if( m_State == EnemyForceState.B_ATTACK )
        {
            if( currentSummonTurn > 0 )
            {
                SetNextState(EnemyForceState.B_SUMMON_MOVE);
            }
            else
            {
                SetNextState(EnemyForceState.B_BOSS_MOVE);
            }
        }
    }

    /// <summary>
    /// The blast runs in a coroutine after a delay, so this handler returns at once.
    /// </summary>
    void EVENT_DAMAGE_BY_BOMB( N5UnitBlock inUnit, int inDamage )
    {
        StartCoroutine(CoroutineDamageByBomb(inUnit, inDamage));
    }

    /// <summary>
    /// Has the same body as CoroutineDamageByBomb: after 0.25 seconds it hits the eight tiles
    /// around the unit and plays the smoke effect.
    /// </summary>
    IEnumerator CoroutineDemageTransfer( N5UnitBlock inUnit, int inDamage )
    {
        yield return new WaitForSeconds(0.25f);

        inDamage = inDamage < 1 ? 1 : inDamage;
        
        DamageByBomb(inDamage, inUnit.tileX + 1, inUnit.tileZ + 1);
        DamageByBomb(inDamage, inUnit.tileX + 1, inUnit.tileZ - 1);
        DamageByBomb(inDamage, inUnit.tileX + 1, inUnit.tileZ);
        DamageByBomb(inDamage, inUnit.tileX, inUnit.tileZ + 1);
        DamageByBomb(inDamage, inUnit.tileX, inUnit.tileZ - 1);
        DamageByBomb(inDamage, inUnit.tileX - 1, inUnit.tileZ + 1);
        DamageByBomb(inDamage, inUnit.tileX - 1, inUnit.tileZ - 1);
        DamageByBomb(inDamage, inUnit.tileX - 1, inUnit.tileZ);

        N5FxControl.PlayOnce("CFX_GroundSmokeExplosionAlt", inUnit.transform.position + Vector3.up * 5f, 0.5f);
    }

    /// <summary>
    /// After 0.25 seconds, damage is raised to at least 1 and dealt to the eight tiles around the
    /// unit, not its own tile. A unit anchored at (2, 5) blasts columns 1 to 3 and rows 4 to 6,
    /// except (2, 5) itself. The unit's tile is read after the delay, and the smoke plays 5 units
    /// above it.
    /// </summary>
    IEnumerator CoroutineDamageByBomb( N5UnitBlock inUnit, int inDamage )
    {
        yield return new WaitForSeconds(0.25f);

        inDamage = inDamage < 1 ? 1 : inDamage;
        
        DamageByBomb(inDamage, inUnit.tileX + 1, inUnit.tileZ + 1);
        DamageByBomb(inDamage, inUnit.tileX + 1, inUnit.tileZ - 1);
        DamageByBomb(inDamage, inUnit.tileX + 1, inUnit.tileZ);
        DamageByBomb(inDamage, inUnit.tileX, inUnit.tileZ + 1);
        DamageByBomb(inDamage, inUnit.tileX, inUnit.tileZ - 1);
        DamageByBomb(inDamage, inUnit.tileX - 1, inUnit.tileZ + 1);
        DamageByBomb(inDamage, inUnit.tileX - 1, inUnit.tileZ - 1);
        DamageByBomb(inDamage, inUnit.tileX - 1, inUnit.tileZ);

        N5FxControl.PlayOnce("CFX_GroundSmokeExplosionAlt", inUnit.transform.position + Vector3.up * 5f, 0.5f);
    }

    /// <summary>
    /// Fills row tileY for one stage in this order: an optional boss, a chance of a knight jail, a
    /// bomb on chosen stages, then a random number of normal or mini-boss units on the columns
    /// still free. Health and level come from the stage data rather than levelCurrent. Spawning
    /// waits out pauseMove at the marked points.
    /// </summary>
    IEnumerator SpawnNext( int inLevel, int tileY )
    {
        N5CSVParserStage.Data stageData = N5Data.Static.GetStageDataFrom(inLevel);

        if( stageData.boss_level > 0 )
        {
            int spawnTileX = 1;

            N5UnitBlock unitBlock = CreateMonster(stageData.prefabBoss);

            // Centres the boss at floor(6 / 2) minus ceil(width / 2). A 2-wide boss anchors at
            // column 2 and covers columns 2 to 3, and a 3-wide boss anchors at column 1.
            spawnTileX = Mathf.FloorToInt(constTileNumberWidth * 0.5f) - Mathf.CeilToInt(unitBlock.sizeOfTileX * 0.5f);
            PlaceBlock(unitBlock, spawnTileX, tileY);

            unitBlock.InitHealth(stageData.boss_level);
            unitBlock.SetHealthCurrent(stageData.boss_level);
            unitBlock.SetLevel(stageData.boss_level);
            N5FxControl.PlayOnce("CFXM_Spwan_Boss", unitBlock.transform.position, 1.5f);
            LsEventListener.Broadcast("EVENT_UI_MSG_BOSS_ALERT", "Sprites/boss/" + stageData.boss_image);
            unitBlock.gameObject.SetActive(true);
        }

        while( pauseMove )
        {
            yield return null;
        }

        // The draw modulo 100 gives 0 to 99, so an addKnightSpawnPercent of 30 spawns a jail on
        // about 30 of 100 draws. A percent of 0 never spawns one, and 100 or more always does.
        bool canSpawnAddKnight = (Random.Range(0, int.MaxValue) % 100) < stageData.addKnightSpawnPercent;
        if( canSpawnAddKnight )
        {
            listRandomTemp.Clear();

            // Candidate columns are those whose tile in this row is empty in the tile buffer, so a
            // boss placed above already blocks every column it covers.
            for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
            {
                if( IsEmptyTile(indexX, tileY) )
                {
                    listRandomTemp.Add(indexX);
                }
            }

            if( listRandomTemp.Count > 0 )
            {
                int randomMagic = LsMath.Random_RANGE(0, listRandomTemp.Count - 1);
                int tileXSpawn = listRandomTemp[randomMagic];

                bool isAddKnightSpecial = ((Random.Range(0, int.MaxValue) % 100) < stageData.addKnightSpecialSpawnPercent);
                // The special jail, chosen by its own percent check, uses the prefab name with
                // "_EPIC" appended.
                string prefabName = isAddKnightSpecial ? stageData.add_Knights_Prefab + "_EPIC" : stageData.add_Knights_Prefab;
                N5UnitKnightJail knightJail = CreateKnightJail(prefabName);

                if( knightJail )
                {
                    PlaceBlock(knightJail, tileXSpawn, tileY);
                    knightJail.InitHealth(stageData.addKnightHp);
                    knightJail.SetHealthCurrent(stageData.addKnightHp);
                    knightJail.SetLevel(stageData.addKnightHp);
                    N5FxControl.PlayOnce("CFXM_Spwan", knightJail.transform.position, 1.5f);
                    knightJail.gameObject.SetActive(true);
                }
            }
        }

        // PrefareBombStage fills listBombStage when a wave starts, so only the levels picked there
        // get a bomb.
        if( listBombStage.Contains(inLevel) )
        {
            listRandomTemp.Clear();

            for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
            {
                if( IsEmptyTile(indexX, tileY) )
                {
                    listRandomTemp.Add(indexX);
                }
            }

            if( listRandomTemp.Count > 0 )
            {
                int randomMagic = LsMath.Random_RANGE(0, listRandomTemp.Count - 1);
                int tileXSpawn = listRandomTemp[randomMagic];
                N5UnitBlock unitBomb = CreateMonster(bombPrefab);

                if( unitBomb )
                {
                    // Bomb health scales with the stage level and is truncated: level 20 with a
                    // ratio of 0.5 gives 10.
                    int bombHp = (int)(inLevel * N5Config.Static.bombHpRatio);
                    PlaceBlock(unitBomb, tileXSpawn, tileY);
                    unitBomb.InitHealth(bombHp);
                    unitBomb.SetHealthCurrent(bombHp);
                    unitBomb.SetLevel(inLevel);
                    N5FxControl.PlayOnce("CFXM_Spwan", unitBomb.transform.position, 1.5f);
                    unitBomb.gameObject.SetActive(true);
                }
            }
        }

        // The candidate list is rebuilt after the jail and bomb, so normal units never take their
        // columns. Each normal unit then removes its column, and the loop stops early when the row
        // is full.
        listRandomTemp.Clear();

        int spawnCount = LsMath.Random_RANGE(stageData.normal_min, stageData.normal_max);

        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            if( IsEmptyTile(indexX, tileY) )
            {
                listRandomTemp.Add(indexX);
            }
        }

        while( pauseMove )
        {
            yield return null;
        }

        int miniBossCount = 0;
        int miniBossLevel = stageData.bossmini_level;

        for( int loop = 0; loop < spawnCount && listRandomTemp.Count > 0; loop ++ )
        {
            int randomMagic = LsMath.Random_RANGE(0, listRandomTemp.Count - 1);
            int tileXSpawn = listRandomTemp[randomMagic];

            listRandomTemp.Remove(tileXSpawn);

            // Mini-bosses are capped at 3 when normal_max is 4 and at 5 when normal_max is 6; any
            // other normal_max leaves them uncapped. Each remaining slot becomes a mini-boss on an
            // even draw, about half the time, and only when bossmini_level is above -1.
            bool miniBossFull = ((miniBossCount == 3 && stageData.normal_max == 4) || (miniBossCount == 5 && stageData.normal_max == 6));
            bool miniBossCreate = miniBossLevel > -1 && miniBossFull == false && Random.Range(0, int.MaxValue) % 2 == 0;

            if( miniBossCreate )
            {
                miniBossCount ++;
            }

            // Mini-bosses use bossmini_level. Normal units use normalHp when it is positive and
            // otherwise the stage level itself.
            int mobLevel = miniBossCreate ? stageData.bossmini_level : stageData.normalHp > 0 ? stageData.normalHp : inLevel;
            string prefabName = miniBossCreate ? stageData.prefabBossMini : stageData.prefab;
            N5UnitBlock unitBlock = CreateMonster(prefabName);

            PlaceBlock(unitBlock, tileXSpawn, tileY);
            unitBlock.InitHealth(mobLevel);
            unitBlock.SetHealthCurrent(mobLevel);
            unitBlock.SetLevel(mobLevel);
            N5FxControl.PlayOnce("CFXM_Spwan", unitBlock.transform.position, 1.5f);
            unitBlock.gameObject.SetActive(true);

            while( pauseMove )
            {
                yield return null;
            }
        }

        yield return null;
    }


    /// <summary>
    /// Looks only at row 8, one row short of the last. It raises the warning for the first unit
    /// whose type sorts at or before BOSS in N5UnitBlock.Type, so the result depends on that enum's
    /// order.
    /// </summary>
    bool CheckEnemyAlert()
    {
        bool isAlertOn = false;

        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            N5UnitBlock foundUnit = arrayEnemy[indexX, 8];
            if( foundUnit && foundUnit.typeMob <= N5UnitBlock.Type.BOSS )
            {
                isAlertOn = true;
                break;
            }
        }

        return isAlertOn;
    }

    /// <summary>
    /// Returns true as soon as the last row holds an anchored unit that is not a jail.
    /// </summary>
    bool CheckEndOfGame()
    {
        bool isEOG = false;

        for( int indexX = 0; indexX < constTileNumberWidth; indexX ++ )
        {
            N5UnitBlock foundUnit = arrayEnemy[indexX, constTileNumberDepth - 1];
            if( foundUnit && foundUnit.typeMob != N5UnitBlock.Type.JAIL )
            {
                return true;
            }
        }

        return isEOG;
    }

    /// <summary>
    /// Freezes the orbit camera for about one second around a wall crash. The unit is set to
    /// CRASH_WALL 0.2 seconds after the camera is disabled, and the camera is enabled again 0.8
    /// seconds later. The main camera must carry an OrbitCamera component.
    /// </summary>
    IEnumerator CoroutineDamage( N5UnitBlock unitBlock )
    {
        OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
        orbitCamera.enabled = false;

        yield return new WaitForSeconds(0.2f);
        unitBlock.SetNextState(N5UnitBlock.BlockState.CRASH_WALL);
        yield return new WaitForSeconds(0.8f);
        orbitCamera.enabled = true;

        yield return null;
    }

    /// <summary>
    /// Runs each frame during an attack turn and broadcasts the time left; with a move duration of
    /// 5 and 3.2 seconds counted, it shows 1.8. Once the count passes the duration, it shows -1,
    /// ends the attack turn itself through EVENT_ATTACK_STATE_END and stops. Paused frames add no
    /// time but still refresh the display.
    /// </summary>
    IEnumerator CoroutineSpawnTimeCheck()
    {
        spawnTimeAccum = 0f;
        float moveDuration = N5Config.Static.monsterMoveDuration;

        while( true )
        {
            // The countdown resets while the player is moving or has left an attack state. The
            // enum comparison depends on the order of N5UnitPlayer.PlayerState.
            bool endOfMoveTimer = ((int)N5GameMaster.Static.playerScript.GetState() >= (int)N5UnitPlayer.PlayerState.MOVE_FORWARD_START
                || (m_State != EnemyForceState.ATTACK && m_State != EnemyForceState.B_ATTACK));

            if( endOfMoveTimer )
            {
                spawnTimeAccum = 0f;
                LsEventListener.Broadcast("EVENT_UI_SET_MOBMOVE_TIMER", moveDuration, moveDuration);   // 몬스터 전진 시간 출력
            }
            else
            {
                if( spawnTimeAccum > N5Config.Static.monsterMoveDuration )
                {
                    LsEventListener.Broadcast("EVENT_UI_SET_MOBMOVE_TIMER", -1f, moveDuration);   // 몬스터 전진 시간 출력
                    EVENT_ATTACK_STATE_END();
                    break;
                }
                else
                {
                    if( pauseMove == false )
                    {
                        spawnTimeAccum += Time.deltaTime;
                    }
                    LsEventListener.Broadcast("EVENT_UI_SET_MOBMOVE_TIMER", Mathf.Clamp(moveDuration - spawnTimeAccum, 0f, float.MaxValue), moveDuration);   // 몬스터 전진 시간 출력
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Sets the wave's bomb prefab and picks bombCount distinct stage levels from the wave's range,
    /// capped at the wave length. With a start level of 11, a length of 5 and a count of 2, it
    /// picks two of levels 11 to 15. Random.Range on ints excludes its upper bound, so every
    /// remaining entry can be drawn.
    /// </summary>
    void PrefareBombStage()
    {
        List<int> randomList = new List<int>();

        bombPrefab = N5Data.Static.GetBombPrefabName(wavelCurrent);
        int waveLength = N5Data.Static.GetWaveLength(wavelCurrent);
        int bombCount = N5Data.Static.GetBombCountByWave(wavelCurrent);
        bombCount = bombCount > waveLength ? waveLength : bombCount;
        listBombStage.Clear();

        for( int index = 0; index < waveLength; index ++ )
        {
            randomList.Add(index + startLevelForWave);
        }

        for( int index = 0; index < bombCount; index ++ )
        {
            int randomMagic = Random.Range(0, randomList.Count);
            listBombStage.Add(randomList[randomMagic]);
            randomList.RemoveAt(randomMagic);
        }
    }

    /// <summary>
    /// A wave counts as finished when it has no stage at levelCurrent. Otherwise the wave's first
    /// turn spawns several rows at once and later turns spawn one row. A finished wave with an
    /// empty board moves on to the boss fight or BREAK; any other case waits half a second and
    /// moves the board.
    /// </summary>
    IEnumerator SPAWN_STATE()
    {
        waveSpawnEnd = !N5Data.Static.IsThereStageInWave(wavelCurrent, levelCurrent);

        if( !waveSpawnEnd )
        {
            if( startLevelForWave == levelCurrent )
            {
                PrefareBombStage();

                // At least one row is spawned. With levelCurrent 11 and a start count of 3, rows
                // 0, 1 and 2 get levels 13, 12 and 11, so rows nearer the last row hold the
                // earlier stages. levelCurrent ends at 13.
                int firstSpawnCount = Mathf.Clamp(N5Data.Static.GetStartSpawnCount(wavelCurrent), 1, int.MaxValue);
                int spawnCount = 0;
                while( spawnCount < firstSpawnCount )
                {
                    int spawnLineY = spawnCount;
                    int spawnLevel = levelCurrent + (firstSpawnCount - (spawnCount + 1));

                    // In that example the UI hears 11, 12 and 13, one per row, while the levels
                    // placed run the other way.
                    LsEventListener.Broadcast("EVENT_NEXT_STAGE", levelCurrent + spawnCount);
                    yield return StartCoroutine(SpawnNext(spawnLevel, spawnLineY));
                    yield return new WaitForSeconds(0.25f);
                
                    spawnCount ++;
                }

                levelCurrent += firstSpawnCount - 1;
            }
            else
            {
                // Later turns add a single row at row 0 for the current level.
                yield return StartCoroutine(SpawnNext(levelCurrent, 0));
            }
        }

        // The wave ends only when no stage remains and every non-redirector unit is gone. Until
        // then the turn loop keeps going even without new spawns.
        if( waveSpawnEnd && IsThereAnyMonster() == false )
        {
            if( N5Data.Static.IsThereBossStage(wavelCurrent) )
            {
                SetNextState(EnemyForceState.B_SPAWN);
            }
            else
            {
                SetNextState(EnemyForceState.BREAK);
            }
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            SetNextState(EnemyForceState.MOVE);
        }

        NextState();
    }

    /// <summary>
    /// Sweeps from row 9 back to row 0, so each unit moves after the one ahead of it has left and a
    /// full column advances in one pass. Each successful step waits 0.025 seconds to stagger the
    /// motion. After every cell, a unit anchored on the last row of that column plays the wall
    /// crash before the sweep continues.
    /// </summary>
    IEnumerator MOVE_STATE()
    {
        for( int tileZ = constTileNumberDepth - 1; tileZ >= 0 && m_State == EnemyForceState.MOVE; tileZ -- )
        {
            for( int tileX = 0; tileX < constTileNumberWidth; tileX ++ )
            {
                bool moveDone = MoveMonster(tileX, tileZ, tileX, tileZ + 1, 0.5f);

                if( moveDone )
                {
                    yield return new WaitForSeconds(0.025f);
                }

                N5UnitBlock unitBlock = arrayEnemy[tileX, constTileNumberDepth - 1];
                if( unitBlock )
                {
                    yield return StartCoroutine("CoroutineDamage", unitBlock);
                }

                
                if( m_State != EnemyForceState.MOVE )
                {
                    break;
                }

                while( pauseMove )
                {
                    yield return null;
                }
            }
        }

        // Unless the game has ended, the player's attack turn comes next. Stunned units, which
        // stood still during this sweep, are set back to ALIVE for the next one.
        if( m_State != EnemyForceState.END )
        {
            SetNextState(EnemyForceState.ATTACK);
            LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert());

            for( int tileZ = constTileNumberDepth - 1; tileZ >= 0; tileZ -- )
            {
                for( int tileX = 0; tileX < constTileNumberWidth; tileX ++ )
                {
                    N5UnitBlock fromEnemy = arrayEnemy[tileX, tileZ];
                    if( fromEnemy && fromEnemy.GetState() == N5UnitBlock.BlockState.STUN )
                    {
                        fromEnemy.SetNextState(N5UnitBlock.BlockState.ALIVE);
                    }
                }
            }
        }

        // Holds the handover until StartGame, which lets the spawn and first move from FirstSpawn
        // play out before the game begins.
        while( onGame == false )
        {
            yield return null;
        }

        NextState();
    }

    /// <summary>
    /// Starts the countdown and loops while m_State stays ATTACK. The loop ends through the
    /// cleared-board check below or when EVENT_ATTACK_STATE_END picks SPAWN. Afterwards the level
    /// advances unless the wave has no stage left, the level is announced, and the countdown is
    /// stopped before handing over.
    /// </summary>
    IEnumerator ATTACK_STATE()
    {
        float timeAccum = 0f;

        N5CSVParserStage.Data stageData = N5Data.Static.GetStageDataFrom(waveSpawnEnd ? levelCurrent - 1 : levelCurrent);
        StartCoroutine("CoroutineSpawnTimeCheck");

        while( m_State == EnemyForceState.ATTACK )
        {
            // Clearing every non-redirector unit ends the turn early, but only once the player is
            // back to IDLE.
            if( IsThereAnyMonster() == false && N5GameMaster.Static.playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE )
            {
                SetNextState(EnemyForceState.SPAWN);
                break;
            }

            while( pauseMove )
            {
                yield return null;
            }

            timeAccum += Time.deltaTime;

            yield return null;
        }

        if( waveSpawnEnd == false )
        {
            levelCurrent ++;
        }

        LsEventListener.Broadcast("EVENT_NEXT_STAGE", levelCurrent);

        StopCoroutine("CoroutineSpawnTimeCheck");
        NextState();
    }

    /// <summary>
    /// Moves to the next wave unless this is the final one, then resets the level to that wave's
    /// first stage. With a final wave of 10 and a current wave of 10, the wave stays at 10 and
    /// alreadyFinal is true. It then waits until the state is changed from outside.
    /// </summary>
    IEnumerator BREAK_STATE()
    {
        int finalWaveNumber = N5Data.Static.GetFinalWaveNumber();
        bool alreadyFinal = wavelCurrent >= finalWaveNumber;
        wavelCurrent += wavelCurrent < finalWaveNumber ? 1 : 0;

        levelCurrent = N5Data.Static.GetStartStageFromWave(wavelCurrent);
        startLevelForWave = levelCurrent;

        LsEventListener.Broadcast("EVENT_NEXT_WAVE", wavelCurrent, alreadyFinal);

        while( m_State == EnemyForceState.BREAK )
        {
            yield return null;
        }
        NextState();
    }

    /// <summary>
    /// Idles until the state is changed from outside, then hands over.
    /// </summary>
    IEnumerator END_STATE()
    {
        while( m_State == EnemyForceState.END )
        {
            yield return null;
        }
        NextState();
    }


    /// <summary>
    /// Tile coordinate pair for summon candidates; iy holds a tileZ.
    /// </summary>
    struct PointINT
    {
        public int ix;
        public int iy;

        public PointINT( int inX, int inY )
        {
            ix = inX;
            iy = inY;
        }
    }

    /// <summary>
    /// Picks a random empty tile in the four rows in front of the boss, boss.tileZ + 1 to + 4,
    /// never on the last row. A boss anchored at row 3 summons into rows 4 to 7. Only the candidate
    /// tile itself is checked for emptiness, and health is set after the unit appears, 0.25 seconds
    /// after its spawn effect.
    /// </summary>
    IEnumerator CoroutineSummon( string inPrefabName )
    {
        if( unitBoss )
        {
            int minSpawnTileZ = unitBoss.tileZ + 1;
            int maxSpawnTileZ = minSpawnTileZ + 4;
            
            if( maxSpawnTileZ > minSpawnTileZ )
            {
                List<PointINT> listCandidate = new List<PointINT>();

                for( int ix = 0; ix < constTileNumberWidth; ix ++ )
                {
                    for( int iz = minSpawnTileZ; iz < maxSpawnTileZ; iz ++ )
                    {
                        if( iz < constTileNumberDepth - 1 && arrayTileBuffer[ix, iz] == null )
                        {
                            listCandidate.Add(new PointINT(ix, iz));
                        }
                    }
                }

                if( listCandidate.Count > 0 )
                {
                    N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData(wavelCurrent);

                    N5UnitBlock summonMonster = CreateMonster(inPrefabName);
                    PointINT spawnPoint = listCandidate[Random.Range(0, listCandidate.Count)];
                    PlaceBlock(summonMonster, spawnPoint.ix, spawnPoint.iy);
                    N5FxControl.PlayOnce("CFXM_Spwan", summonMonster.transform.position, 1.5f);
                    yield return new WaitForSeconds(0.25f);
                    summonMonster.gameObject.SetActive(true);

                    // Random.Range on ints excludes the maximum, so summon_hp_min 10 and
                    // summon_hp_max 20 give 10 to 19.
                    int summonHp = Random.Range(dataBoss.summon_hp_min, dataBoss.summon_hp_max);
                    summonMonster.InitHealth(summonHp);
                    summonMonster.SetHealthCurrent(summonHp);
                    summonMonster.SetLevel(summonHp);
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Called first in EVENT_REMOVE_ENEMY. Losing the boss clears unitBoss, which IsBossBattleEnd
    /// reads as the fight being over, and starts the death sweep.
    /// </summary>
    void RemovedOnBossBattle( N5UnitBlock inEnemy )
    {
        if( inEnemy == unitBoss )
        {
            unitBoss = null;
            StartCoroutine("CoroutineBossDie");
        }
    }

    /// <summary>
    /// Half a second after the boss dies, broadcasts the retreat. It then kills every remaining
    /// non-redirector unit column by column, 0.1 seconds apart, with int.MaxValue damage.
    /// </summary>
    IEnumerator CoroutineBossDie()
    {
        yield return new WaitForSeconds(0.5f);

        LsEventListener.Broadcast("EVENT_UNIT_RETREAT");

        int tileX = 0, tileZ = 0;
        while( tileX < constTileNumberWidth )
        {
            tileZ = 0;
            while( tileZ < constTileNumberDepth )
            {
                N5UnitBlock unitBlock = arrayEnemy[tileX, tileZ];
                if( unitBlock && unitBlock.typeMob != N5UnitBlock.Type.REDIRECTOR )
                {
                    unitBlock.Damage(int.MaxValue, N5UnitBlock.DamagedBy.NORMAL);
                    unitBlock.DisplayDamageDigit(int.MaxValue);
                    yield return new WaitForSeconds(0.1f);
                }
                tileZ ++;
            }
            tileX ++;
        }
    }

    /// <summary>
    /// True when the board holds only redirectors or when the boss is gone.
    /// </summary>
    bool IsBossBattleEnd()
    {
        return (IsThereAnyMonster() == false) || (unitBoss == null);
    }

    /// <summary>
    /// Sets the summon countdown and places the boss centred on row 3. It shows the spawn effect
    /// and the alert with one-second pauses, then opens the fight with B_SUMMON.
    /// </summary>
    IEnumerator B_SPAWN_STATE()
    {
        yield return new WaitForSeconds(1f);

        N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData(wavelCurrent);
        currentSummonTurn = dataBoss.summon_turn;

        unitBoss = CreateMonster(dataBoss.boss_prefab);
        int spawnTileX = Mathf.FloorToInt(constTileNumberWidth * 0.5f) - Mathf.CeilToInt(unitBoss.sizeOfTileX * 0.5f);
        PlaceBlock(unitBoss, spawnTileX, 3);
        unitBoss.InitHealth(dataBoss.hp);
        unitBoss.SetHealthCurrent(dataBoss.hp);
        unitBoss.SetLevel(dataBoss.hp);
        N5FxControl.PlayOnce("CFXM_Spwan_Boss", unitBoss.transform.position, 1.5f);
        yield return new WaitForSeconds(1f);
        LsEventListener.Broadcast("EVENT_UI_MSG_BOSS_ALERT", "Sprites/boss/" + dataBoss.boss_image);
        unitBoss.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);

        SetNextState(EnemyForceState.B_SUMMON);
        NextState();
    }

    /// <summary>
    /// Uses up one summon turn and, unless the fight is over, summons units one by one, then hands
    /// over to B_ATTACK. With summon_turn 2 the order runs B_SUMMON (1 left), B_ATTACK,
    /// B_SUMMON_MOVE, B_SUMMON (0 left), B_ATTACK, then B_BOSS_MOVE, which resets the turns to 2
    /// and goes straight to B_ATTACK.
    /// </summary>
    IEnumerator B_SUMMON_STATE()
    {
        N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData(wavelCurrent);
        currentSummonTurn --;

        if( IsBossBattleEnd() )
        {
            SetNextState(EnemyForceState.B_END);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            int summonCount = Random.Range(dataBoss.summon_min, dataBoss.summon_max);

            for( int loop = 0; loop < summonCount; loop ++ )
            {
                if( IsBossBattleEnd() )
                {
                    SetNextState(EnemyForceState.B_END);
                    break;
                }
                string prefabName = dataBoss.arraySummon_prefab[Random.Range(0, dataBoss.arraySummon_prefab.Length)];
                yield return StartCoroutine("CoroutineSummon", prefabName);
            }

            SetNextState(EnemyForceState.B_ATTACK);
        }

        NextState();
    }

    /// <summary>
    /// Runs the same back-to-front sweep as MOVE_STATE but holds the boss in place. It then returns
    /// to B_SUMMON unless the state is B_END.
    /// </summary>
    IEnumerator B_SUMMON_MOVE_STATE()
    {
        for( int tileZ = constTileNumberDepth - 1; tileZ >= 0 && m_State == EnemyForceState.B_SUMMON_MOVE; tileZ -- )
        {
            for( int tileX = 0; tileX < constTileNumberWidth; tileX ++ )
            {
                bool moveDone = MoveMonster(tileX, tileZ, tileX, tileZ + 1, 0.5f, true);

                if( moveDone )
                {
                    yield return new WaitForSeconds(0.025f);
                }

                N5UnitBlock unitBlock = arrayEnemy[tileX, constTileNumberDepth - 1];
                if( unitBlock )
                {
                    yield return StartCoroutine("CoroutineDamage", unitBlock);
                }

                
                if( m_State != EnemyForceState.B_SUMMON_MOVE )
                {
                    break;
                }

                while( pauseMove )
                {
                    yield return null;
                }
            }
        }

        if( m_State != EnemyForceState.B_END )
        {
            SetNextState(EnemyForceState.B_SUMMON);
            LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert());
        }

        while( onGame == false )
        {
            yield return null;
        }

        NextState();
    }

    /// <summary>
    /// Restores the summon turns, then sweeps every unit, including the boss, one row on. It goes
    /// straight to B_ATTACK without a summon.
    /// </summary>
    IEnumerator B_BOSS_MOVE_STATE()
    {
        N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData(wavelCurrent);
        currentSummonTurn = dataBoss.summon_turn;

        for( int tileZ = constTileNumberDepth - 1; tileZ >= 0 && m_State == EnemyForceState.B_BOSS_MOVE; tileZ -- )
        {
            for( int tileX = 0; tileX < constTileNumberWidth; tileX ++ )
            {
                bool moveDone = MoveMonster(tileX, tileZ, tileX, tileZ + 1, 0.5f);

                if( moveDone )
                {
                    yield return new WaitForSeconds(0.025f);
                }

                N5UnitBlock unitBlock = arrayEnemy[tileX, constTileNumberDepth - 1];
                if( unitBlock )
                {
                    yield return StartCoroutine("CoroutineDamage", unitBlock);
                }

                
                if( m_State != EnemyForceState.B_BOSS_MOVE )
                {
                    break;
                }

                while( pauseMove )
                {
                    yield return null;
                }
            }
        }

        if( m_State != EnemyForceState.B_END )
        {
            SetNextState(EnemyForceState.B_ATTACK);
            LsEventListener.Broadcast("EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert());
        }

        while( onGame == false )
        {
            yield return null;
        }

        NextState();
    }

    /// <summary>
    /// Runs the same countdown as ATTACK_STATE. Once the fight is over and the player is idle, it
    /// picks the next state with the same summon-turn rule as EVENT_ATTACK_STATE_END, and the loop
    /// ends when the state leaves B_ATTACK.
    /// </summary>
    IEnumerator B_ATTACK_STATE()
    {
        StartCoroutine("CoroutineSpawnTimeCheck");

        float timeAccumulated = 0f;
        while( m_State == EnemyForceState.B_ATTACK )
        {
            bool isStateEnd = (IsBossBattleEnd() && N5GameMaster.Static.playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE);

            if( isStateEnd )
            {
                if( currentSummonTurn > 0 )
                {
                    SetNextState(EnemyForceState.B_SUMMON_MOVE);
                }
                else
                {
                    SetNextState(EnemyForceState.B_BOSS_MOVE);
                }
            }

            while( pauseMove )
            {
                yield return null;
            }

            timeAccumulated += Time.deltaTime;
            yield return null;
        }

        StopCoroutine("CoroutineSpawnTimeCheck");
        NextState();
    }

    /// <summary>
    /// After two seconds, pays the boss's gold, then its gems 1.5 seconds later. After another 1.5
    /// seconds it moves to BREAK for the next wave.
    /// </summary>
    IEnumerator B_END_STATE()
    {
        yield return new WaitForSeconds(2f);

        N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData(wavelCurrent);
        LsEventListener.Broadcast("EVENT_ADD_GOLD", dataBoss.reward_gold, true, true);

        yield return new WaitForSeconds(1.5f);
        LsEventListener.Broadcast("EVENT_ADD_GEM", dataBoss.reward_gem);

        yield return new WaitForSeconds(1.5f);
        
        SetNextState(EnemyForceState.BREAK);
        NextState();

        yield return null;
    }
}
