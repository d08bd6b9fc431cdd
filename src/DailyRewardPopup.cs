/*
 * Shows the login reward for the current streak day and pays it out when the popup closes,
 * optionally doubled after a rewarded video. OnEnable reads the seven daily gold amounts from the
 * game settings and picks the amount for the stored day index. It then activates one of three
 * reward panels and starts polling until a video is loaded. The ad button installs a success
 * callback that sets isDouble and sends "Double" to the active panel. Close credits the coins,
 * advances the day index and restores the menu state, and CloseTransition deactivates the object
 * once the animator reaches "End".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DailyRewardPopup : MonoBehaviour
{
    public GameObject[] bonusType;

    public Button buttonGetAdview;
    public RectTransform btnGet;

    int[] getCoinNumArray;
    Animator animator;
    int getGold;
    GameObject currentType;

    /// <summary>
    /// Set only inside the rewarded-video success callback; Close reads it to pay twice the amount.
    /// </summary>
    bool isDouble = false;

    /// <summary>
    /// Latches on the first accepted Close so further taps on either button do nothing; OnEnable
    /// clears it for the next showing.
    /// </summary>
    bool isClose = false;

    // Use this for initialization
    void Start()
    {
        // Start runs once, after the first OnEnable, so this setup happens only on the first
        // showing and not on each re-enable.
        animator = GetComponent<Animator>();

        buttonGetAdview.gameObject.SetActive(false);
        btnGet.anchoredPosition = new Vector2(0, -400);
    }

    void OnEnable()
    {
        isClose = false;
        isDouble = false;

        getCoinNumArray = new int[7]
        {
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_01"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_02"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_03"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_04"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_05"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_06"],
            Data_Manager.Instance.gameSettingDict["GOLD_DAILY_07"]
        };
        // The stored day index selects the amount, so it must be 0–6; for example, index 2 reads
        // GOLD_DAILY_03.
        getGold = getCoinNumArray[PlayerData.instance.dailyRewardTime];

        Data_Manager.Instance.state = MENU_STATE.DAILY_REWARD;

        // Days 0–4 share the first panel, day 5 uses the second and day 6 the third; currentType
        // is the target of the later "Double" message.
        if (PlayerData.instance.dailyRewardTime < 5)
        {
            bonusType[0].SetActive(true);
            bonusType[1].SetActive(false);
            bonusType[2].SetActive(false);
            currentType = bonusType[0];
        }
        else if (PlayerData.instance.dailyRewardTime == 5)
        {
            bonusType[0].SetActive(false);
            bonusType[1].SetActive(true);
            bonusType[2].SetActive(false);
            currentType = bonusType[1];
        }
        else if (PlayerData.instance.dailyRewardTime == 6)
        {
            bonusType[0].SetActive(false);
            bonusType[1].SetActive(false);
            bonusType[2].SetActive(true);
            currentType = bonusType[2];
        }

        // Stays disabled until CheckAdSimple sees a loaded video.
        buttonGetAdview.interactable = false;

        StartCoroutine(CheckAdSimple());
    }

    public void GetButton()
    {
        if (isClose)
        {
            return;
        }

        Close();
    }

    public void GetButtonAdView()
    {
        if (isClose)
        {
            return;
        }

        // A tap during playback is ignored, so no second video request starts while one is
        // running.
        if (Ads_Manager.Instance().isPlayVideo)
        {
            return;
        }

        // Assigning the callback replaces any handler already set. It disables the button so the
        // bonus can be granted once, and the panel's Double runs half a second later.
        Ads_Manager.Instance().OnRewardVideoSucess = delegate ()
        {
            isDouble = true;
            buttonGetAdview.interactable = false;

            LeanTween.delayedCall(0.5f, delegate ()
            {
                // SendMessage invokes a method named Double on any component of the active panel,
                // which is one of the DailyRewardType scripts.
                currentType.SendMessage("Double");
            });
        }
        ;

        Ads_Manager.Instance().ShowVideoAds();
    }

    public void Close()
    {
        if (!IsPlaying)
        {
            isClose = true;

            // Payment happens only when the data manager allows the reward; otherwise the popup
            // just closes. The index wraps, so day 6 becomes 0.
            if (Data_Manager.Instance.CanBeShowDailyReward())
            {
                PlayerData.instance.dailyRewardTime = (PlayerData.instance.dailyRewardTime + 1) % 7;
                PlayerData.instance.lastDailyRewardDate = System.DateTime.Today.ToBinary();


                if (isDouble)
                {
                    // The data total receives twice the amount, while the main-screen call gets
                    // the single amount with 10 instead of 5 as its second argument.
                    Data_Manager.Instance.AddCoinData(getGold * 2);
                    Data_Manager.Instance.GetCoinMainScreen(getGold, 10);
                }
                else
                {
                    Data_Manager.Instance.AddCoinData(getGold);
                    Data_Manager.Instance.GetCoinMainScreen(getGold, 5);
                }
            }

            // Falls back to NONE unless a result or clear popup object exists in the scene, in
            // which case the state becomes RESULT.
            Data_Manager.Instance.state = MENU_STATE.NONE;

            if (GameObject.Find("result_popup"))
            {
                Data_Manager.Instance.state = MENU_STATE.RESULT;
            }

            if (GameObject.Find("clear_popup"))
            {
                Data_Manager.Instance.state = MENU_STATE.RESULT;
            }

            Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
            animator.SetTrigger("close");

            StartCoroutine(CloseTransition());
        }
    }

    /// <summary>
    /// The two frame waits give the close trigger time to move the animator out of "End". Without
    /// them IsPlaying could still read false and the object would be hidden before the close
    /// animation plays.
    /// </summary>
    IEnumerator CloseTransition()
    {
        yield return 0;
        yield return 0;

        while (IsPlaying)
        {
            yield return 0;
        }


        yield return 0;
        gameObject.SetActive(false);
    }

    public bool IsPlaying
    {
        get
        {
            // True whenever layer 0 is in any state other than "End", so Close is refused while
            // the opening animation is still running.
            return !(animator.GetCurrentAnimatorStateInfo(0).IsName("End") == true);
        }
    }

    /// <summary>
    /// Polls once a second with no timeout. Unity stops the coroutine if the object is deactivated
    /// first.
    /// </summary>
    IEnumerator CheckAdSimple()
    {
        while (true)
        {
            if (Ads_Manager.Instance().IsRewardVideoLoaded())
            {
                break;
            }
            yield return new WaitForSeconds(1f);
        }

        buttonGetAdview.interactable = true;
    }
}
