/*
 * READY hands straight over to ACTIVE. ACTIVE plays the particle, the sound and the thunder effect
 * on all enemies, waits delayDamage seconds, deals the damage, and waits half of duration. END
 * then returns to DEACTIVE and announces the end.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 운석(번개 버튼): 모든 몬스터에 효과를 틀고 delayDamage 뒤 공주 레벨의 스킬1 위력만큼 전체 피해.
/// </summary>
public class N5SpellMetho : N5Spell
{
	private N5EnemyForce	enemyForce;

	public ParticleSystem	particleMetho;
	public float			delayDamage = 1.0f;

	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
		typeSpell = Type.METHO;
	}

	IEnumerator READY_STATE()
	{
		SetNextState(SpellState.ACTIVE);
		NextState();
		yield return null;
	}

	IEnumerator ACTIVE_STATE()
	{
		// N5SpellManager reads onActive to refuse a second cast while this spell runs.
		onActive = true;

		if (particleMetho)
		{
			particleMetho.gameObject.SetActive(true);
			particleMetho.Clear();
			particleMetho.Play(true);
		}

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_FIRE);
		enemyForce.PlayFxAll(N5FxControl.Type.THUNDER);

		yield return new WaitForSeconds(delayDamage);

		// Power is read after the delay, so it uses the princess level at the moment of damage.
		int power = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
		enemyForce.DamageAll(power, N5UnitBlock.DamagedBy.THUNDER);

		yield return new WaitForSeconds(duration * 0.5f);

		SetNextState(SpellState.END);
		NextState();
	}

	IEnumerator END_STATE()
	{
		// The state is set before the broadcast, so listeners already see DEACTIVE.
		Goto(SpellState.DEACTIVE);
		LsEventListener.Broadcast("EVENT_SPELL_END", Type.METHO);
		yield return null;
	}
}
