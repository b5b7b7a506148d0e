/*
 * Heal spell: it plays the heal particles and sound, waits two seconds, broadcasts a recover-HP
 * event, then ends and announces the heal spell's end.
 */
using UnityEngine;
using System.Collections;

public class N5SpellHeal : N5Spell
{
	private N5EnemyForce	enemyForce;

	public ParticleSystem	particleHeal;


	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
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

		particleHeal.gameObject.SetActive(true);
		// Clearing first removes particles left from a previous cast before replaying.
		particleHeal.Clear();
		particleHeal.Play(true);

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_HEAL);

		// HP is restored only after two seconds; a cancel during this wait does not skip the
		// recover broadcast in this routine.
		yield return new WaitForSeconds(2.0f);

		LsEventListener.Broadcast("EVENT_RECOVER_HP");

		SetNextState(SpellState.END);
		NextState();
	}

	IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);
		// Listeners learn which spell ended through the type passed with the event.
		LsEventListener.Broadcast("EVENT_SPELL_END", Type.HEAL);
		yield return null;
	}
}
