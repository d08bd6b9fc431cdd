public enum ACHIEVEMENT
{
    Cell_128,
    Cell_256,
    Cell_512,
    Cell_1024,
    Cell_2048,
    Cell_4096,
    Score_2000,
    Score_3000,
    Score_5000,
    Score_7000,
    Score_10000,
    Score_20000,
    SuperCell_2,
    SuperCell_4,
    SuperCell_8,
    SuperCell_16,
    SuperCell_32,
    SuperCell_64,
    SuperCell_128,
    SuperCell_256,
    SuperCell_512,
    SuperCell_1024,
    SuperCell_2048,
    SuperCell_4096,
}

/// <summary>
/// The request that waits for sign-in to finish.
/// </summary>
public enum LAST_WORK { NONE, SHOW_ACHIEVEMENT, SHOW_LEADERBOARD, SAVEGAME, LOADGAME }

/// <summary>
/// Store products; the value indexes InApp_Manager.productList, and MUSIC_2..MUSIC_5 are album
/// SET_B..SET_E plus 5.
/// </summary>
public enum INAPPITEM
{
    ITEM_2500,
    ITEM_7000,
    ITEM_20000,
    ITEM_50000,
    ITEM_300000,
    REMOVE_ADS,
    MUSIC_2,
    MUSIC_3,
    MUSIC_4,
    MUSIC_5,
}

/// <summary>
/// Product of the native store call Native_Manager.BuyItem, which names none.
/// </summary>
public enum INAPP_ITEM { }

/// <summary>
/// Mission flags isCleared and isRewarded hold SYNCRONIZED once set.
/// </summary>
public enum SyncState { SYNCRONIZED = 1 }
