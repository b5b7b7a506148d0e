/// <summary>
/// 효과음 인덱스: N5SoundManager.arrayFx 의 클립 순서와 같다. end 는 개수.
/// </summary>
public enum SOUND_FX
{
	BLOCK,
	HIT,
	CRITICAL,
	MOB_MOVE,
	MOB_DEATH,
	COIN_GET,
	STAGE_CLEAR,
	SPELL_FIRE,
	SPELL_HEAL,
	GACHA_COUNT,
	GACHA_SUCCESS,
	GACHA_FAIL,
	end
}

/// <summary>
/// 배경음 인덱스: N5SoundManager.arrayBGM 의 클립 순서와 같다. end 는 개수.
/// </summary>
public enum SOUND_BGM
{
	BGM_1,
	end
}
