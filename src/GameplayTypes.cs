/// <summary>
/// A manager that sets itself up again through Init.
/// </summary>
public interface IInit
{
    void Init();
}

/// <summary>
/// Indexes Simulator.vectorMap: none, left, right, up, down.
/// </summary>
public enum DRAG_DIRECTION { NONE, LEFT, RIGHT, UP, DOWN }

/// <summary>
/// The events the simulator queues for ActionSet.Action to show.
/// </summary>
public enum ActionType
{
    ENDING,
    SCORE,
    SCORE_TURN,
    COMBO,
    PRASING,
    BLACKSMOKE,
    SFX,
    PARTICLE,
    BLOCKCREATE,
    BOMB,
    BOMB_REMOVE,
    BREAK_TILE,
    BREAK_BUSH,
    BREAK_LEAF,
    CLEAR_MISSION,
    CLEAR_BASICMISSION,
    CLEAR_BASICMISSION_AFTER,
    CLEAR_FRUIT,
    CLEAR_TILE,
    CLEAR_FLAG,
    CLEAR_BUSH,
    CLEAR_LEAF,
    GAMEOVER,
}
