/*
 * Drives a three-chest reward popup: slot 0 is free, slot 1 needs a rewarded video and slot 2
 * needs VIP. Each Show method marks its slot in typeClear, draws the prize and starts waitForOpen.
 * That coroutine disables input and waits for each opened chest's animation. It then shows the get
 * popup and waits for continueNext before moving to the next chest, and at the end restores input
 * and shows the result button. GetAll opens the slots in order through coGetAll, and GetReward
 * grants every drawn prize, spends one star interval and saves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RandomBoxPopup : MonoBehaviour
{
    public GameObject btnClose;

    public GameObject btnGetAll;
    public GameObject btnGetResult;

    public GameObject effectStar;

    public RandomBoxItem[] randomBoxItem;
    public GameObject[] touches;

    /// <summary>
    /// typeClear[i] becomes true once slot i is chosen in this opening, and it blocks a second draw
    /// for that slot.
    /// </summary>
    public bool[] typeClear = new bool[3];

    public TextMeshProUGUI totalStar;

    public System.Action<bool> onClose;

    public RandomBoxGetPopup randomboxGetPopup;
    public RandomBoxVipPopup randomboxVipPopup;
    public PopupClose popupClose;
    bool oneTimeStart = false;

    /// <summary>
    /// Set by the get popup's accept button; the sequencing coroutines wait on it before showing
    /// the next result.
    /// </summary>
    public bool continueNext;

    /// <summary>
    /// Guards GetReward so prizes and stars are granted only once per opening.
    /// </summary>
    bool isRewardStart = false;
    void Awake()
    {
        btnClose.GetComponent<Button>().onClick.AddListener(() =>
        {
            Close();
        });
    }

    void OnEnable()
    {
        isRewardStart = false;
        // Integer division rounds the star total down to a multiple of STAR_INTERVAL; with an
        // interval of 10, a total of 47 shows 40.
        totalStar.text = ((PlayerData.instance.totalStar / Data_Manager.STAR_INTERVAL) * Data_Manager.STAR_INTERVAL).ToString();

        // Every enable resets all three slots, the flags and the touch areas, so each opening
        // starts fresh.
        randomBoxItem[0].Create();
        randomBoxItem[1].Create();
        randomBoxItem[2].Create();
        btnGetResult.SetActive(false);
        touches[0].SetActive(true);
        touches[1].SetActive(true);
        touches[2].SetActive(true);
        btnGetAll.SetActive(true);
        typeClear[0] = false;
        typeClear[1] = false;
        typeClear[2] = false;
        oneTimeStart = false;
    }

    public void ShowFreeGift()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

        if (typeClear[0]) return;
        typeClear[0] = true;
        randomBoxItem[0].Reward();
        touches[0].SetActive(false);
        btnGetAll.SetActive(false);

        StartCoroutine(waitForOpen());
    }

    public void ShowVipGift()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        // A vip extra item of -1 sends the player to the VIP prompt instead of drawing.
        if (PlayerData.instance.GetExtraItem("vip") == -1)
        {
            randomboxVipPopup.Open();
            return;
        }
        if (typeClear[2]) return;
        typeClear[2] = true;
        randomBoxItem[2].Reward();
        touches[2].SetActive(false);
        btnGetAll.SetActive(false);

        StartCoroutine(waitForOpen());
    }

    /// <summary>
    /// Same draw as ShowVipGift but without the VIP check or waitForOpen, because coGetAll does its
    /// own checking and waiting.
    /// </summary>
    public void ShowVipGift2()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        if (typeClear[2]) return;
        typeClear[2] = true;
        randomBoxItem[2].Reward();
        touches[2].SetActive(false);
        btnGetAll.SetActive(false);
    }

    public void ShowAdGift()
    {
        Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
        // With no loaded video, the slot plays its disconnect animation and stays selectable.
        if (false == Ads_Manager.Instance().IsRewardVideoLoaded())
        {
            randomBoxItem[1].Disconnect();
            return;
        }
        if (typeClear[1]) return;
        typeClear[1] = true;
        // The draw is deferred to ContinueSuccess; until then the slot is marked chosen so it
        // cannot be tapped twice.
        randomBoxItem[1].forceSkip = false;
        touches[1].SetActive(false);
        btnGetAll.SetActive(false);
        Data_Manager.Instance.videoState = VIDEO_STATE.CONTINUE;
        Ads_Manager.Instance().OnRewardVideoSucess = ContinueSuccess;
        Ads_Manager.Instance().OnRewardVideoFail = RewardFail;
        Ads_Manager.Instance().ShowVideoAds();
    }
    /// <summary>
    /// Unmarks the slot so it can be tried again and sets forceSkip, which makes IsChestOpenEnd
    /// true so any coroutine waiting on this chest moves on without a get popup.
    /// </summary>
    void RewardFail()
    {
        randomBoxItem[1].forceSkip = true;
        typeClear[1] = false;
        touches[1].SetActive(true);
    }

    void ContinueSuccess()
    {
        randomBoxItem[1].Reward();
        StartCoroutine(waitForOpen());
    }

    public void GetAll()
    {
        if (PlayerData.instance.GetExtraItem("vip") > -1)
        {
            touches[0].SetActive(false);
            touches[1].SetActive(false);
            touches[2].SetActive(false);
            btnGetAll.SetActive(false);
            btnClose.SetActive(false);
            StartCoroutine(coGetAll());
        }
        else
        {
            randomboxVipPopup.Open();
        }
    }

    /// <summary>
    /// Waits for the chest's animation only if its slot was chosen; btnControl decides whether Get
    /// All is shown again afterward.
    /// </summary>
    public IEnumerator coOpenType1(bool btnControl)
    {
        if (typeClear[0])
        {
            yield return new WaitUntil(() => randomBoxItem[0].IsChestOpenEnd());
            if (btnControl)
            {
                btnGetAll.SetActive(true);
            }
        }
    }
    public IEnumerator coOpenType2(bool btnControl)
    {
        if (typeClear[1])
        {
            // This also returns when forceSkip is set, that is, when the ad failed.
            yield return new WaitUntil(() => randomBoxItem[1].IsChestOpenEnd() || randomBoxItem[1].forceSkip);
            if (btnControl)
            {
                btnGetAll.SetActive(true);
            }
        }
    }
    public IEnumerator coOpenType3(bool btnControl)
    {
        if (typeClear[2])
        {
            yield return new WaitUntil(() => randomBoxItem[2].IsChestOpenEnd());
            if (btnControl)
            {
                btnGetAll.SetActive(true);
            }
        }
    }

    public void SetTouchOff()
    {
        touches[0].SetActive(false);
        touches[1].SetActive(false);
        touches[2].SetActive(false);
        btnGetAll.SetActive(false);
        btnClose.SetActive(false);
        btnGetResult.SetActive(false);
    }

    /// <summary>
    /// Get All is offered only while no slot has been chosen, and each untaken chest gets its touch
    /// area back.
    /// </summary>
    public void SetTouchOn()
    {
        if (typeClear[0] || typeClear[1] || typeClear[2])
        {
            btnGetAll.SetActive(false);
        }
        else
        {
            btnGetAll.SetActive(true);
        }
        btnClose.SetActive(true);
        touches[0].SetActive(!typeClear[0]);
        touches[1].SetActive(!typeClear[1]);
        touches[2].SetActive(!typeClear[2]);
    }

    public IEnumerator waitForOpen()
    {
        // Only one sequence runs at a time; a call made while one is active ends immediately.
        if (oneTimeStart == false)
        {
            oneTimeStart = true;
            SetTouchOff();
            if (typeClear[0])
            {
                // A chest already at End is skipped, so a result already shown is not shown again.
                if (randomBoxItem[0].IsChestOpenEnd() == false)
                {
                    continueNext = false;
                    yield return new WaitUntil(() => randomBoxItem[0].IsChestOpenEnd());
                    randomboxGetPopup.OpenGetPopup(randomBoxItem[0].reward, this);
                    yield return new WaitWhile(() => continueNext == false);
                }
            }
            if (typeClear[1])
            {
                if (randomBoxItem[1].IsChestOpenEnd() == false)
                {
                    continueNext = false;
                    yield return new WaitUntil(() => randomBoxItem[1].IsChestOpenEnd());
                    // If the ad fails during the wait, forceSkip ends it; no popup is shown and
                    // the flag is cleared for the next try.
                    if (false == randomBoxItem[1].forceSkip)
                    {
                        randomboxGetPopup.OpenGetPopup(randomBoxItem[1].reward, this);
                        yield return new WaitWhile(() => continueNext == false);
                    }
                    else
                    {
                        randomBoxItem[1].forceSkip = false;
                    }
                }
            }
            if (typeClear[2])
            {
                if (randomBoxItem[2].IsChestOpenEnd() == false)
                {
                    continueNext = false;
                    yield return new WaitUntil(() => randomBoxItem[2].IsChestOpenEnd());
                    randomboxGetPopup.OpenGetPopup(randomBoxItem[2].reward, this);
                    yield return new WaitWhile(() => continueNext == false);
                }
            }
            SetTouchOn();
            btnGetResult.SetActive(true);
            oneTimeStart = false;
        }
    }

    public IEnumerator coGetAll()
    {
        // oneTimeStart is set first, so the waitForOpen started by each Show call returns at once
        // and only this coroutine shows the results.
        oneTimeStart = true;
        continueNext = false;
        ShowFreeGift();
        if (typeClear[0])
        {
            yield return StartCoroutine(coOpenType1(false));
            randomboxGetPopup.OpenGetPopup(randomBoxItem[0].reward, this);
            yield return new WaitWhile(() => continueNext == false);
        }

        continueNext = false;
        // If no video is loaded, typeClear[1] stays false and the slot is skipped; if the video
        // fails later, forceSkip ends the wait and no popup is shown.
        ShowAdGift();
        if (typeClear[1])
        {
            yield return StartCoroutine(coOpenType2(false));
            if (false == randomBoxItem[1].forceSkip)
            {
                randomboxGetPopup.OpenGetPopup(randomBoxItem[1].reward, this);
                yield return new WaitWhile(() => continueNext == false);
            }
            randomBoxItem[1].forceSkip = false;

            
        }

       
        
        if (PlayerData.instance.GetExtraItem("vip") > -1)
        {
            continueNext = false;
            ShowVipGift2();
            if (typeClear[2])
            {
                yield return StartCoroutine(coOpenType3(false));
                randomboxGetPopup.OpenGetPopup(randomBoxItem[2].reward, this);
                yield return new WaitWhile(() => continueNext == false);
            }
        }
        // Slots that were not taken get their touch areas back so they can still be tried one by
        // one.
        if (typeClear[1] == false) 
            touches[1].SetActive(true);
        if (typeClear[2] == false) 
            touches[2].SetActive(true);

        btnClose.SetActive(true);
        btnGetResult.SetActive(true);
        oneTimeStart = false;
    }

    public void GetReward()
    {
        if(isRewardStart)
        {
            return;
        }
        isRewardStart = true;

        Data_Manager.Instance.Play_SFX(SFX.REWARDCLICK);
        ClosePopup();

        // Each collection spends one STAR_INTERVAL of stars.
        PlayerData.instance.usedStar += Data_Manager.STAR_INTERVAL;
        GameObject clearPopup = GameObject.Find("clear_popup");
        if (clearPopup)
        {
            clearPopup.GetComponent<ResultStagePopup>().UpdateRandomBox(PlayerData.instance.totalStar);
        }
        if(Data_Manager.Instance.tempRandomboxInfo != null)
        {
            Data_Manager.Instance.tempRandomboxInfo.UpdateInfo();
        }

        // Grants each slot's drawn prize; a slot never drawn has a null reward and adds nothing.
        randomBoxItem[0].RewardComplete();
        randomBoxItem[1].RewardComplete();
        randomBoxItem[2].RewardComplete();
        if (MainSceneScript.mode == GameMode.Classic)
        {
            Data_Manager.Instance.m_TopInfo_Classic.ItemCountUpdateAll();
        }
        else
        {
            Data_Manager.Instance.m_TopInfo_Stage.ItemCountUpdateAll();
        }

        // goldSum only decides whether AddCoin is called with 0, and only while stageContents is
        // active; the coins themselves were already added in RewardComplete.
        int goldSum = randomBoxItem[0].lastRewardGold + randomBoxItem[1].lastRewardGold + randomBoxItem[2].lastRewardGold;
        if(goldSum > 0)
        {

            if (MainSceneScript.Instance.stageContents.activeInHierarchy)
            {
                Data_Manager.Instance.AddCoin(0);
            }   
            
        }


        PlayerData.instance.Save();
    }
    /// <summary>
    /// Collects the rewards when the result button is showing, otherwise just closes; it does
    /// nothing while a close is in progress or while both buttons are hidden during a sequence.
    /// </summary>
    public void Close()
    {
        if (popupClose.isClosing() == false)
        {
            if (btnClose.activeSelf || btnGetResult.activeSelf)
            {
                if (btnGetResult.activeSelf)
                {
                    GetReward();
                }
                else
                {
                    ClosePopup();
                }
            }

        }
    }

    public void ClosePopup()
    {
        popupClose.Close();

        if(onClose != null)
        {
            // onClose always receives false.
            onClose.Invoke(false);
        }
    }
}
