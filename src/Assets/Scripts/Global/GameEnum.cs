/// <summary>
/// Shared enums: the game states, the play modes, the kinds of HUD message and the two ways an AI
/// car can move.
/// </summary>
public enum GameState
{
    GameStateNone,
    GameStateBegin,
    GameStateWaiting,
    GameStateReadying,
    GameStatePlaying,
    GameStateVictory,
    GameStateResult
}

public enum GameMode
{
    GameModeIndivid,
    GameModeArena1,
    GameModeLine
}

public enum HUDCategory
{
    HUDCategoryWaiting,
    HUDCategorySuccess,
    HUDCategoryFail,
    HUDCategoryAlert
}

public enum AICarMoveType
{
    AICarMoveTypeMove,
    AICarMoveTypeFollow
}
