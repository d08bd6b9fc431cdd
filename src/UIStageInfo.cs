/*
 * Shows the in-game stage header: score, a three-star gauge and the item buttons with their
 * counts. SetTartgetScore stores the three star thresholds and resets which stars have played
 * their effect. SetScoreGuage then moves the gauge and lights the first two stars as the score
 * reaches them, while GetLastStar alone lights the third. ItemSetup reads the stage's item limits
 * and the difficulty level chosen in MainSceneScript.OnStagePlay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIStageInfo : MonoBehaviour
{
    public TextMeshProUGUI stageText;
    public TextMeshProUGUI score;
    public TextMeshProUGUI moveCount;
    public MissionInfo stageMissionInfo;

    public TextMeshProUGUI m_ScoreAddAnimation;
    public Animator m_ScoreAddJumpingAnim;

    public TextMeshProUGUI m_ScoreAddZoomLabel;
    public Animator m_ScoreAddZoomAnim;

    public GameObject m_Item_shuffle;
    public GameObject m_Item_2;
    public GameObject m_Item_4;
    public GameObject m_Item_Hammer;
    public GameObject m_Item_AddMove;
    public TextMeshProUGUI m_Item_shuffleTxt;
    public TextMeshProUGUI m_Item_2Txt;
    public TextMeshProUGUI m_Item_4Txt;
    public TextMeshProUGUI m_Item_HammerTxt;
    public TextMeshProUGUI m_Item_AddMoveTxt;
    public TextMeshProUGUI m_debugLevel;

    /// <summary>
    /// Records whether each star's particle effect has already played; only SetTartgetScore clears
    /// it.
    /// </summary>
    private bool[] getStar = new bool[3] { false, false, false };
    public float[] targetScore = new float[3];

    public RectTransform m_scoreGauge;
    public Image[] stars;
    public Sprite[] sprireStar;

    public void SetTartgetScore(float t1, float t2, float t3)
    {
        targetScore[0] = t1;
        targetScore[1] = t2;
        targetScore[2] = t3;
        getStar[0] = getStar[1] = getStar[2] = false;
    }

    /// <summary>
    /// Plays each star's effect at most once until the targets are set again.
    /// </summary>
    public void GetStar(int idx)
    {
        if(getStar[idx] == false)
        {
            Data_Manager.Instance.m_Particle_Manager.PlayEffect(PARTICLEEFFECT.GETSTAR, stars[idx].transform.position, Quaternion.identity, BlockCreate_Manager.m_EffectRoot, false);
            getStar[idx] = true;
        }
    }

    /// <summary>
    /// Assumes rising targets and maps the score piecewise. From 0 to targetScore[0] x goes from
    /// -220 to -160, up to targetScore[1] from -160 to -85, and up to targetScore[2] from -85 to 0.
    /// With targets 100, 200, 300 and score 150, the second branch gives 50/100*75-160 = -122.5.
    /// </summary>
    public void SetScoreGuage(float score)
    {
        // Clamping pins the gauge at the right end once the last target is passed; the third star
        // is still left for GetLastStar.
        score = Mathf.Min(targetScore[2], score);

        float x = -220;
        if(targetScore[0] >= score)
        {
            x = (score / targetScore[0]) * 60f - 220f;
            if (targetScore[0] == score)
            {
                // sprireStar[0] is the earned look and [1] the unearned one. Within its own branch
                // a star lights only at an exact match; otherwise the next branch lights it.
                stars[0].sprite = sprireStar[0];
                GetStar(0);
            }
            else
            {
                stars[0].sprite = sprireStar[1];
            }
            stars[1].sprite = sprireStar[1];
            stars[2].sprite = sprireStar[1];
        }
        else if (targetScore[1] >= score)
        {
            GetStar(0);

            float scoreInSegment = (score - targetScore[0]);
            float segmentLength = targetScore[1] - targetScore[0];
            x = (scoreInSegment / segmentLength) * 75f - 160f;

            if (targetScore[1] == score)
            {
                stars[1].sprite = sprireStar[0];
                GetStar(1);
            }
            else
            {
                stars[1].sprite = sprireStar[1];
            }
            stars[0].sprite = sprireStar[0];
            stars[2].sprite = sprireStar[1];
        }
        else if (targetScore[2] >= score)
        {
            GetStar(1);

            float scoreInSegment = score - targetScore[1];
            float segmentLength = targetScore[2] - targetScore[1];
            x = (scoreInSegment / segmentLength) * 85f - 85f;

            stars[2].sprite = sprireStar[1];
            stars[0].sprite = sprireStar[0];
            stars[1].sprite = sprireStar[0];
        }

        m_scoreGauge.anchoredPosition = new Vector2(x, 0);
    }

    public void GetLastStar()
    {
        // Compares against Data_Manager's current score rather than a passed value.
        if(targetScore[2] <= Data_Manager.Instance.m_Score)
        {
            stars[2].sprite = sprireStar[0];
            GetStar(2);
        }
    }

    public void ItemSetup()
    {
        var scoreData = PlayerData.instance.GetScore(MainSceneScript.stageNum);
        // Label for the level chosen from the failure count: 0 HARD, 1 NORMAL, 2 EASY.
        if(Data_Manager.Instance.stageLevel == 0)
            m_debugLevel.text = "난이도 : HARD , 실패 : " + scoreData.failCount;
        else if (Data_Manager.Instance.stageLevel == 1)
            m_debugLevel.text = "난이도 : NORMAL , 실패 : " + scoreData.failCount;
        else if (Data_Manager.Instance.stageLevel == 2)
            m_debugLevel.text = "난이도 : EASY , 실패 : " + scoreData.failCount;


        // Only shuffle, add-move and hammer are shown, which is why only types 0, 3 and 4 are
        // refreshed below.
        m_Item_shuffle.SetActive(true);
        m_Item_2.SetActive(false);
        m_Item_4.SetActive(false);
        m_Item_AddMove.SetActive(true);
        m_Item_Hammer.SetActive(true);
        // A stage flag that limits an item leaves its button visible but not clickable.
        m_Item_shuffle.GetComponent<Button>().interactable = !Data_Manager.Instance.m_StageData.itemLimit_Shuffle;
        m_Item_Hammer.GetComponent<Button>().interactable = !Data_Manager.Instance.m_StageData.itemLimit_Hammer;
        m_Item_AddMove.GetComponent<Button>().interactable = !Data_Manager.Instance.m_StageData.itemLimit_AddMove;

        ItemCountUpdate(0);
        ItemCountUpdate(3);
        ItemCountUpdate(4);
    }

    public void ItemCountUpdateAll()
    {
        ItemCountUpdate(0);
        ItemCountUpdate(3);
        ItemCountUpdate(4);

    }

    /// <summary>
    /// Zero or negative counts show "+". A type outside 0 to 4 reads its count but updates no
    /// label.
    /// </summary>
    public void ItemCountUpdate(int type)
    {
        int count = PlayerData.instance.GetItemCount(type);
        string countText = "";
        if (count <= 0)
        {
            countText = "+";
        }
        else
        {
            countText = "" + count;
        }

        switch(type)
        {
            case 0:
                m_Item_shuffleTxt.text = countText;
                break;
            case 1:
                m_Item_2Txt.text = countText;
                break;
            case 2:
                m_Item_4Txt.text = countText;
                break;
            case 3:
                m_Item_AddMoveTxt.text = countText;
                break;
            case 4:
                m_Item_HammerTxt.text = countText;
                break;
        }
    }
}
