using UnityEngine;
using System.Collections;

/// <summary>
/// 같은 오브젝트의 N5Spell 들을 typeSpell 로 찾아 시전한다. 비용은 받지 않는다 (N5GameMaster 가 받음).
/// 시전 직전에 EVENT_SPELL_START 를 보낸다; EVENT_SPELL_END 는 각 스펠이 끝날 때 보낸다.
/// </summary>
public class N5SpellManager : MonoBehaviour
{
	private N5Spell[]	arraySpell;

	void Awake()
	{
		arraySpell = GetComponents<N5Spell>();
	}

	N5Spell GetSpell(N5Spell.Type inType)
	{
		if (arraySpell == null || arraySpell.Length == 0)
			arraySpell = GetComponents<N5Spell>();

		foreach (N5Spell spell in arraySpell)
		{
			if (spell && spell.typeSpell == inType)
				return spell;
		}
		return null;
	}

	/// <summary>
	/// 시전 중인 스펠이 하나라도 있으면 true.
	/// </summary>
	public bool OnSpell()
	{
		if (arraySpell == null)
			return false;

		foreach (N5Spell spell in arraySpell)
		{
			if (spell && spell.onActive)
				return true;
		}
		return false;
	}

	public bool CanSpell(N5Spell.Type inType)
	{
		N5Spell spell = GetSpell(inType);
		return spell != null && !OnSpell();
	}

	public void Spell_Thunder()
	{
		StartSpell(N5Spell.Type.METHO);
	}

	public void Spell_SpearTrap()
	{
		StartSpell(N5Spell.Type.SPEAR_TRAP);
	}

	public void Spell_Heal()
	{
		StartSpell(N5Spell.Type.HEAL);
	}

	void StartSpell(N5Spell.Type inType)
	{
		N5Spell spell = GetSpell(inType);
		if (spell == null || spell.onActive)
			return;

		LsEventListener.Broadcast("EVENT_SPELL_START", inType);
		spell.StartSpell();
	}
}
