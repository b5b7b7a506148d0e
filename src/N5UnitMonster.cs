/*
 * Runs the monster's life as state coroutines. READY yields one frame and advances to ALIVE, which
 * idles until the state is changed from outside. DEAD or CRASH_WALL then end it by broadcasting
 * events and asking for removal through EVENT_REMOVE_ENEMY. OnEnable clears deadCameraDone for
 * each reuse, so a boss passes through DEAD_CAMERA at most once per life and its second entry into
 * DEAD does the real kill. Hit effects on collision are throttled by real time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 일반/리더(미니보스)/보스/골드 몬스터. N5UnitBlock 에 없는 READY, ALIVE, DEAD, CRASH_WALL 상태를 둔다.
/// 보스는 죽을 때 DEAD_CAMERA 를 먼저 거친다 (OrbitCamera 가 EVENT_END_OF_DEAD_CAMERA 로 돌려보냄).
/// </summary>
public class N5UnitMonster : N5UnitBlock
{
    private const float constCollideSkipTime = 0.25f;

    private float prevCollideTime;
    private bool deadCameraDone;

    private new void OnEnable()
    {
        deadCameraDone = false;
        base.OnEnable();
    }

    private new void OnCollisionEnter(Collision inCollider)
    {
        base.OnCollisionEnter(inCollider);

        // Uses real time since startup, so the 0.25 s throttle holds even if Time.timeScale slows
        // or pauses play. A second hit 0.1 s after the last one plays no effect.
        if (inCollider.contacts.Length > 0 && Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime)
        {
            N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
            prevCollideTime = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// A boss breaking through costs damageMobBoss, a leader costs damageMobMiniboss, and every
    /// other type costs damageMobNormal.
    /// </summary>
    int GetWallDamage()
    {
        if (typeMob == Type.BOSS)
            return N5Config.Static.damageMobBoss;
        if (typeMob == Type.LEADER)
            return N5Config.Static.damageMobMiniboss;
        return N5Config.Static.damageMobNormal;
    }

    #region READY
    IEnumerator READY_STATE()
    {
        yield return null;

        if (m_State == BlockState.READY)
            SetNextState(BlockState.ALIVE);
        NextState();
    }
    #endregion
    #region ALIVE
    IEnumerator ALIVE_STATE()
    {
        // 충돌하면 Damage 가 DEAD 로 보낸다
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
        // Without a main camera carrying an OrbitCamera, the boss skips the camera step and dies
        // at once.
        if (typeMob == Type.BOSS && !deadCameraDone && Camera.main && Camera.main.GetComponent<OrbitCamera>())
        {
            deadCameraDone = true;
            Goto(BlockState.DEAD_CAMERA);
            yield break;
        }

        if (typeMob == Type.BOSS)
            LsEventListener.Broadcast("EVENT_KILL_ENEMY_BOSS", this, 0.0f);
        else
            LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);

        LsEventListener.Broadcast("EVENT_ADD_EXP", GetLevel(), transformCache.position);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);

        foreach (var aFxControl in arrayFx)
            aFxControl.Stop();

        // 풀로 돌아가며 이 코루틴도 끝난다
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
        yield return null;
    }
    #endregion
    #region CRASH_WALL
    IEnumerator CRASH_WALL_STATE()
    {
        N5FxControl.PlayOnce("CFXM_Explosion", transformCache.position + Vector3.up * 5.0f, 0.5f);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", GetWallDamage());

        if (Camera.main)
            iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 1.0f);

        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);
        yield return null;
    }
    #endregion
}
