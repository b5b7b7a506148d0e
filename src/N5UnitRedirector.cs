using UnityEngine;
using System.Collections;

/// <summary>
/// 방향 전환 블록: 피해를 받지 않고 기사를 튕겨낼 뿐이다 (회전은 N5RedirectControl).
/// 광역 피해와 웨이브 종료 판정에서 빠지며, 벽에 닿으면 피해 없이 사라진다.
/// </summary>
public class N5UnitRedirector : N5UnitBlock
{
    private new void Awake()
    {
        base.Awake();
        typeMob = Type.REDIRECTOR;
    }

    private new void OnCollisionEnter(Collision inCollider)
    {
        recentCollideObject = inCollider.gameObject;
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
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);
        yield return null;
    }
    #endregion
    #region CRASH_WALL
    IEnumerator CRASH_WALL_STATE()
    {
        LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);
        yield return null;
    }
    #endregion
}
