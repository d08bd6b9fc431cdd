/*
 * Shows score labels and item counters for classic mode. Each counter's value is read from
 * PlayerData using the same type index that chooses its label.
 */
using TMPro;
using UnityEngine;

public class UIClassicInfo : MonoBehaviour
{
    public TextMeshProUGUI score;
    public TextMeshProUGUI highScore;

    public TextMeshProUGUI m_ScoreAddAnimation;
    public Animator m_ScoreAddJumpingAnim;

    public TextMeshProUGUI m_ScoreAddZoomLabel;
    public Animator m_ScoreAddZoomAnim;

    public GameObject m_Item_shuffle;
    public GameObject m_Item_2;
    public GameObject m_Item_4;
    public GameObject m_Item_AddMove;
    public GameObject m_Item_Hammer;


    public TextMeshProUGUI m_Item_shuffleTxt;
    public TextMeshProUGUI m_Item_2Txt;
    public TextMeshProUGUI m_Item_4Txt;
    public TextMeshProUGUI m_Item_HammerTxt;
    public TextMeshProUGUI m_Item_AddMoveTxt;


    /// <summary>
    /// Shuffle, 2 and 4 items are shown and the add-move and hammer items hidden, and only types 0
    /// to 2 are refreshed to match.
    /// </summary>
    public void ItemSetup()
    {
        m_Item_shuffle.SetActive(true);
        m_Item_2.SetActive(true);
        m_Item_4.SetActive(true);
        m_Item_AddMove.SetActive(false);
        m_Item_Hammer.SetActive(false);

        ItemCountUpdate(0);
        ItemCountUpdate(1);
        ItemCountUpdate(2);

    }

    /// <summary>
    /// Refreshes the same three types as ItemSetup; the add-move and hammer labels need
    /// ItemCountUpdate(3) or ItemCountUpdate(4).
    /// </summary>
    public void ItemCountUpdateAll()
    {
        ItemCountUpdate(0);
        ItemCountUpdate(1);
        ItemCountUpdate(2);
    }

    public void ItemCountUpdate(int type)
    {
        // Type 0 is shuffle, 1 the 2 item, 2 the 4 item, 3 add-move and 4 hammer; any other value
        // changes nothing.
        switch (type)
        {
            case 0:
                m_Item_shuffleTxt.text = PlayerData.instance.GetItemCount(type).ToString();
                break;
            case 1:
                m_Item_2Txt.text = PlayerData.instance.GetItemCount(type).ToString();
                break;
            case 2:
                m_Item_4Txt.text = PlayerData.instance.GetItemCount(type).ToString();
                break;
            case 3:
                m_Item_AddMoveTxt.text = PlayerData.instance.GetItemCount(type).ToString();
                break;
            case 4:
                m_Item_HammerTxt.text = PlayerData.instance.GetItemCount(type).ToString();
                break;
            default:
                break;
        }

    }


}
