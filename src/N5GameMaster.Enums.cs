using UnityEngine;

/// <summary>
/// Control all the controllers of the game
/// </summary>
public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    
    public enum KnightDisplay
    {
        SPECIAL = 0,
        NORMAL = 1,
        CANNON = 2
    }

    public enum GameState
    {
        PREFARE = 0,
        IDLE = 1,
        GOTO_READY = 2,
        GOTO_IDLE = 3,
        READY = 4,
        ON_GAME = 5,
        BREAK = 6,
        TIP = 7,
        END = 8
    }
	
}
