/*
 * The event handler keeps the last marked column. ACTIVE picks a column and clamps it to the grid,
 * plays the particle and sound, lifts the enemies in that column and damages them, then waits for
 * the spear to travel before ending.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 창 함정: 표시된 열(EVENT_RECENT_SPEAR_POSITION_X, 없으면 플레이어의 열)을 앞줄부터 찔러
/// 공주 레벨의 스킬2 위력만큼 피해를 주고 띄운다.
/// </summary>
public class N5SpellSpearTrap : N5Spell
{
	private N5EnemyForce	enemyForce;
	/// <summary>
	/// -1 means no column has been marked. It is never reset after a cast, so later casts reuse the
	/// last marked column.
	/// </summary>
	private int				recentTileX = -1;

	public ParticleSystem	particleSpear;

	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
		typeSpell = Type.SPEAR_TRAP;
		LsEventListener.AddListener("EVENT_RECENT_SPEAR_POSITION_X", this);
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	void EVENT_RECENT_SPEAR_POSITION_X(int tileX)
	{
		recentTileX = tileX;
	}

	IEnumerator READY_STATE()
	{
		SetNextState(SpellState.ACTIVE);
		NextState();
		yield return null;
	}

	IEnumerator ACTIVE_STATE()
	{
		onActive = true;

		int tileX = recentTileX;
		N5UnitPlayer player = N5GameMaster.Static ? N5GameMaster.Static.playerScript : null;
		// The player's column is used only when no column was marked and a player exists.
		if (tileX < 0 && player)
			tileX = enemyForce.CalculateTileX(player.transform.position.x);
		// The result always lies in [0, constTileNumberWidth - 1]. For example, -1 with no player
		// becomes 0.
		tileX = Mathf.Clamp(tileX, 0, N5EnemyForce.constTileNumberWidth - 1);

		if (particleSpear)
		{
			particleSpear.gameObject.SetActive(true);
			particleSpear.Clear();
			particleSpear.Play(true);
		}

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.HIT);

		int power = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
		enemyForce.JumpBySpearTrap(tileX);
		enemyForce.DamageBySpearTrap(power, tileX);

		// 창이 열 끝까지 가는 시간 (한 칸 0.1초)
		yield return new WaitForSeconds(N5EnemyForce.constTileNumberDepth * 0.1f + 0.5f);

		SetNextState(SpellState.END);
		NextState();
	}

	IEnumerator END_STATE()
	{
		// The state is set before the broadcast, so listeners already see DEACTIVE.
		Goto(SpellState.DEACTIVE);
		LsEventListener.Broadcast("EVENT_SPELL_END", Type.SPEAR_TRAP);
		yield return null;
	}
}
