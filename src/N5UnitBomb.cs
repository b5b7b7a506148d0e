/*
 * A bomb block that uses the block collision and damage handling and adds a throttled hit effect
 * and foothold texture syncing. On death it announces the kill and removal, awards experience, and
 * asks for area damage scaled by its level. Crashing into the wall plays an explosion, damages by
 * the configured amount, and removes it.
 */
using UnityEngine;
using System.Collections;

public class N5UnitBomb : N5UnitBlock
{
    private const float constCollideSkipTime = 0.25f;

    // 충돌 효과 스킵 시간
    private float prevCollideTime;

    private void Awake()
    {
        base.Awake();

        // Registered once in Awake and removed in OnDestroy, so it stays subscribed while disabled
        // in the pool.
        LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_MATERIAL", this);
    }

    private void OnEnable()
    {
        base.OnEnable();

        // Each enable sends its own material; the handler below only changes active bombs that
        // have one.
        LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", materialFoothold);
    }

    private void Start()
    {
        base.Start();
    }

    private void OnDestroy()
    {
        base.OnDestroy();

        LsEventListener.RemoveListener(this);
    }

    private void OnCollisionEnter(Collision inCollider)
    {
        base.OnCollisionEnter(inCollider);

        if (inCollider.contacts.Length > 0)
        {
            // A per-bomb timer, unlike the static throttles in the base class.
            if (Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime)
            {
                N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
                prevCollideTime = Time.realtimeSinceStartup;
            }
        }
    }

    void EVENT_APPLY_FOOTHOLD_MATERIAL(UnityEngine.Texture textureFoothold)
    {
        if (gameObject.activeSelf)
            if (materialFoothold)
                materialFoothold.SetTexture("_MainTex", textureFoothold);
    }

    #region READY
    IEnumerator READY_STATE()
    {
        while (m_State == BlockState.READY)
        {
            yield return null;
        }

        NextState();
    }
    #endregion
    #region ALIVE
    IEnumerator ALIVE_STATE()
    {
        while (m_State == BlockState.ALIVE)
        {
            // 살아있다고 하는 상태는 사실 겉에서는 아무것도 없다.
            // Collision 되면 Dead 상태에서 처리!
            yield return null;
        }

        NextState();
    }
    #endregion
    #region DEAD
    IEnumerator DEAD_STATE()
    {
        LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        LsEventListener.Broadcast("EVENT_ADD_EXP", GetLevel(), transformCache.position);

        // Truncated to an integer: level 4 with a ratio of 2.5 gives 10.
        int damage = (int)(level * N5Config.Static.bombDamageRatio);
        LsEventListener.Broadcast("EVENT_DAMAGE_BY_BOMB", this, damage);

        foreach (var aFxControl in arrayFx)
            aFxControl.Stop();

        while (m_State == BlockState.DEAD)
        {
            // 치명타 & 일반 Particle 있음!
            yield return null;
        }

        NextState();
    }
    #endregion

    #region CRASH_WALL
    IEnumerator CRASH_WALL_STATE()
    {
        // 흠.. 이걸 이펙츠 스크립트에서 처리해도 되긴 하누...
        Vector3 effectPosition = transformCache.position - transformCache.forward * 3.5f + transformCache.up * 5.0f - transformCache.right * (sizeOfTileX - 1) * 0.5f;
        N5FxControl.PlayOnce("CFXM_Explosion", effectPosition, 0.5f);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.damageMobNormal);

        iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 1.0f);

        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);

        yield return null;
    }
    #endregion
}
