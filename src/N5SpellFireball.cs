/*
 * Fireball spell: it spawns a column of pooled fire effects along one tile column, waits, then
 * deals overwhelming damage to each distinct monster in that column before cleaning up and ending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5SpellFireball : N5Spell
{
	private N5EnemyForce	enemyForce;	
	
	public float			delayDamage = 1.0f;
	private int				attackTileX = 1;

	List<GameObject>	
					listThrowMark = new List<GameObject>();

	List<N5UnitBlock>
					listMonsterTemp	= new List<N5UnitBlock>();

	private List<GameObject>
					listFireball = new List<GameObject>();

	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	public void StartSpell(int tileX)
	{
		// The column is stored before starting because the ACTIVE routine reads it when it runs.
		attackTileX = tileX;
		StartSpell();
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
		
		int tileX = attackTileX;
		Vector3 tilePositionOffset = new Vector3(0, 0.5f, 0);

		listFireball.Clear();

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_FIRE);
		// Eleven effects are placed, rows 10 down to 0, 0.1 seconds apart, so the column fills in
		// about 1.1 seconds.
		for (int tileZ = 10; tileZ >= 0; tileZ--)
		{		
			GameObject fireObject = LsObjectPool.Static.Take("CFXM_Spell_Fire");
			// Tile offsets are scaled by the grid size from the enemy force's top-left corner;
			// e.g. tileX 2 gives x = 2 * constTileWidth + 2.0, and rows go toward negative z.
			Vector3 positionFromTile = new Vector3(tileX * N5EnemyForce.constTileWidth + 2.0f, 0.0f, -tileZ * N5EnemyForce.constTileDepth + 2.0f);

			fireObject.transform.position = enemyForce.leftTop.position + positionFromTile + tilePositionOffset;
			fireObject.SetActive(true);
			
			listFireball.Add(fireObject);
			
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return new WaitForSeconds(delayDamage);
		
		for (int tileZ = 9; tileZ >= 0; tileZ--)
		{
			N5UnitBlock aMonster = enemyForce.GetMonster(tileX, tileZ);
			
			// A monster covering several rows is gathered once, so it is damaged only once.
			if (aMonster && !listMonsterTemp.Contains(aMonster))
			{									
				listMonsterTemp.Add(aMonster);
			}
		}
		
		foreach (var aMonster in listMonsterTemp)
		{
			// The damage value is large enough to kill any monster outright; kills are spaced 0.1
			// seconds apart.
			aMonster.Damage(999999999, N5UnitBlock.DamagedBy.FIREBALL);
			yield return new WaitForSeconds(0.1f);
		}
		listMonsterTemp.Clear();
		
		float timeAccum = 0;
		// The effects stay for duration seconds unless the state leaves ACTIVE first, e.g. through
		// Cancel.
		while (m_State == SpellState.ACTIVE)
		{
			if (timeAccum > duration)
			{
				SetNextState(SpellState.END);
				break;
			}
			timeAccum += Time.deltaTime;
			
			yield return null;
		}
					
		foreach (var aFireBall in listFireball) 
		{
			// Effects go back to the pool so the next cast can reuse them.
			LsObjectPool.Static.Return(aFireBall);
		}
		
		NextState();
	}
	
	IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);
		yield return null;
	}
}
