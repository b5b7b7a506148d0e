/*
 * Adds READY, ALIVE, DEAD and CRASH_WALL state coroutines to a jail block built on N5UnitBlock.
 * READY waits one frame and moves on to ALIVE, which only idles until something else changes the
 * state. DEAD then runs once: it turns the collider off, sends the tile, sound and spawn events,
 * jumps, and waits breakTime before returning the object. OnEnable turns the collider back on, so
 * a reused jail can be hit again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 기사가 갇힌 감옥 블록. 부서지면 타일에서 빠지고 EVENT_SPAWN_KNIGHT_IN_FIELD 로 기사를 풀어준 뒤
/// 잠시 후 풀로 돌아간다. 벽에 닿으면 피해 없이 사라진다.
/// knightTableId 가 0 이면 이름이 _EPIC 로 끝날 때 특수 기사 중에서, 아니면 ThrowKnightGC 로 고른다.
/// </summary>
public class N5UnitKnightJail : N5UnitBlock
{
    public int knightTableId;
    public float breakTime = 0.5f;

    private Collider colliderJail;

    private new void Awake()
    {
        base.Awake();
        colliderJail = GetComponent<Collider>();
    }

    private new void OnEnable()
    {
        if (colliderJail)
            colliderJail.enabled = true;
        base.OnEnable();
    }

    /// <summary>
    /// A set knightTableId always wins. An empty special list falls through to ThrowKnightGC, and
    /// entries in that list must parse as integers.
    /// </summary>
    int PickKnight()
    {
        if (knightTableId > 0)
            return knightTableId;

        if (name.EndsWith("_EPIC"))
        {
            List<string> listSpecial = N5Data.Static.GetKnightListFromType("sp");
            if (listSpecial.Count > 0)
                return int.Parse(listSpecial[Random.Range(0, listSpecial.Count)]);
        }

        return N5Data.Static.ThrowKnightGC();
    }

    #region READY
    IEnumerator READY_STATE()
    {
        yield return null;

        // A block moves to ALIVE only if it is still in READY after the first frame, so a state
        // set in the meantime, such as DEAD from a hit, is kept.
        if (m_State == BlockState.READY)
            SetNextState(BlockState.ALIVE);
        NextState();
    }
    #endregion
    #region ALIVE
    IEnumerator ALIVE_STATE()
    {
        while (m_State == BlockState.ALIVE)
        {
            yield return null;
        }

        NextState();
    }
    #endregion
    #region DEAD
    IEnumerator DEAD_STATE()
    {
        if (colliderJail)
            colliderJail.enabled = false;

        LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", this);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        N5FxControl.PlayOnce("CFXM_Explosion", transformCache.position + Vector3.up * 5.0f, 0.5f);

        LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", transformCache.position, PickKnight());

        Jump(5.0f);
        yield return new WaitForSeconds(breakTime);

        LsObjectPool.Static.Return(gameObject);
    }
    #endregion
    #region CRASH_WALL
    IEnumerator CRASH_WALL_STATE()
    {
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);
        yield return null;
    }
    #endregion
}
