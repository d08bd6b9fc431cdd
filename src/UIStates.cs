/// <summary>
/// The popup or screen that has the back key; NONE is the board.
/// </summary>
public enum MENU_STATE
{
    NONE,
    MENU,
    RESULT,
    CONTINUE,
    STATS,
    STATS_DESC,
    COLLECT,
    COLLECT_INFO,
    ITEMSTORE,
    STORE,
    LANGUAGE,
    MYBGM_INGAME,
    BEAT_SELECT,
    FAILED,
    EXIT,
    HELP,
    RATE,
    DAILY_MISSION,
    DAILY_REWARD,
    ADS_FREE,
}

/// <summary>
/// What a rewarded video that is playing pays for.
/// </summary>
public enum VIDEO_STATE { NONE, CONTINUE, FREECOIN }

public enum POPUP_ANIM_STATE { NONE, OPEN, CLOSE }

public enum SPRITE_NAME
{
    MENU_BUTTON_BGM_ON,
    MENU_BUTTON_BGM_OFF,
    MENU_BUTTON_SFX_ON,
    MENU_BUTTON_SFX_OFF,
    MENU_BUTTON_NIGHTMODE_ON,
    MENU_BUTTON_NIGHTMODE_OFF,
    MENU_BUTTON_NOTIFICATION_ON,
    MENU_BUTTON_NOTIFICATION_OFF,
    MENU_BUTTON_CHECK_ON,
    MENU_BUTTON_CHECK_OFF,
}

public enum BasicPopupType { OK, YES_NO }

/// <summary>
/// A tutorial step's kind. None and TOUCH_NONE are the same "no swipe filter" (UITutorial clears the
/// filter with TOUCH_NONE, Touch_Manager tests None); a TOUCH_ direction lets only that swipe through.
/// </summary>
public enum TutorialEnum
{
    None,
    TOUCH_NONE = None,
    TOUCH_LEFT,
    TOUCH_RIGHT,
    TOUCH_UP,
    TOUCH_DOWN,
    TOUCH_STORY,
    TOUCH_TOUCHZONE,
}

public enum RandomBoxType { Normal, AdView, VIP }
