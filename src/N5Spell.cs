/*
 * Base spell driven by the LsState state machine; subclasses supply READY, ACTIVE and END state
 * routines and the base clears the active flag in DEACTIVE.
 */
using UnityEngine;
using System.Collections;

public class N5Spell : LsState<N5Spell.SpellState>
{	
	public enum SpellState { READY, ACTIVE, END, DEACTIVE }
	public enum Type { METHO, SPEAR_TRAP, HEAL, FIREBALL, TIME_STOP, END }
	
	public Type		typeSpell;	
	public float	duration = 2.0f;

	[HideInInspector]
	public bool		onActive;	

	public void StartSpell()
	{
		// A spell still running ignores new start requests; otherwise leftover routines are
		// stopped and it restarts at READY.
		if (onActive)
		{
			return;
		}

		StopAllCoroutines();
		Goto(SpellState.READY);
	}

	public void Cancel()
	{
		SetNextState(SpellState.DEACTIVE);
	}

	IEnumerator DEACTIVE_STATE()
	{
		onActive = false;
		yield return null;
	}
}
