/// <summary>
/// Sound effects; the value indexes Data_Manager.SFX and must stay below 48.
/// </summary>
public enum SFX
{
    NONE,
    BUTTON_SOUND,
    COIN_SOUND,
    MOVE_SOUND,
    REAL_MOVE_SOUND,
    GAMEOVER,
    BONUSTIME,
    BOMB,
    TICK_TIMEBOMB,
    RESULT_SOUND,
    MISSION_FLY,
    MISSION_COMPLETE,
    GIFT_SOUND,
    REWARDCLICK,
    LEADER_2, LEADER_4, LEADER_8, LEADER_16, LEADER_32, LEADER_64,
    LEADER_128, LEADER_256, LEADER_512, LEADER_1024, LEADER_2048, LEADER_4096,
    NOTMOVE_2, NOTMOVE_4, NOTMOVE_8, NOTMOVE_16, NOTMOVE_32, NOTMOVE_64,
    NOTMOVE_128, NOTMOVE_256, NOTMOVE_512, NOTMOVE_1024, NOTMOVE_2048, NOTMOVE_4096,
}

/// <summary>
/// The beat albums, 0..4, as saved under SELECTED_BEAT.
/// </summary>
public enum SOUND_SET { SET_A, SET_B, SET_C, SET_D, SET_E }

/// <summary>
/// One queued sound; a cannotDuplicate sound plays at most once per frame.
/// </summary>
[System.Serializable]
public class SFXPlayData
{
    public SFX sfx;
    public bool cannotDuplicate;

    public SFXPlayData()
    {
    }

    public SFXPlayData(SFX _sfx, bool _cannotDuplicate)
    {
        sfx = _sfx;
        cannotDuplicate = _cannotDuplicate;
    }
}
