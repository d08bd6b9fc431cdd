/*
 * Draws one block character in the UI from a number and cell attributes. SetCharacter first
 * switches off every overlay, then turns on attribute overlays from attrType1, attrType2 and
 * attrType3. For Normal blocks it maps the number to an index, takes eye, mouth, face and body
 * sprites from Sprite_Manager, and applies per-index position, scale and colour corrections from
 * Data_Manager. Other block types hide the head and show one prefab from blockType. Start can seed
 * the display, and clicks are forwarded through OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UICharacter : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    public BlockType cellType = BlockType.Normal;

    [SerializeField]
    public TextMeshProUGUI m_CharacterNum;

    [SerializeField]
    public Image m_EyeSprite;         // Eye Sprite 

    [SerializeField]
    public Image m_MouthSprite;       // Mouth Sprite

    [SerializeField]
    public Image m_Face;           // Face Sprite

    [SerializeField]
    public Image m_Body;            // Body Sprite

    public GameObject[] blockType;

    /// <summary>
    /// Values above -1 are shown as a Normal block on Start.
    /// </summary>
    public int defaultNum = -1;

    public GameObject m_HeadRoot;

    public GameObject typeReverse;
    public GameObject typeBomb;
    public GameObject typeStop;
    public GameObject typeFruit;
    public GameObject typeTimeBomb;

    public GameObject typeLeaf1;
    public GameObject typeLeaf2;
    public GameObject typeLeaf3;
    public GameObject typeLeaf4;

    public CellType1 attrType1;
    public CellType2 attrType2;
    public CellType3 attrType3;

    public bool isShowNumber = true;

    /// <summary>
    /// When set, Start shows a random block valued from 2 to 4096.
    /// </summary>
    public bool randomStart ;

    public System.Action OnClick;
    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    void Start()
    {
        if (randomStart)
        {
            cellType = BlockType.Normal;
            // Random.Range with integers excludes the upper bound, so the exponent runs 1 to 12
            // and the value 2 to 4096.
            SetCharacter((int)Mathf.Pow(2,Random.Range(1, 13)), false);
            
        }

        // Runs after the random branch, so a defaultNum overrides randomStart.
        if(defaultNum > -1)
        {
            cellType = BlockType.Normal;
            SetCharacter(defaultNum);
        }
    }

    // 셀 속성 표시를 켜고, isSmile 로 Emotion 변경해 준다
    public void SetCharacter(int num, bool isSmile = false)
    {
        // Overlays and special prefabs from an earlier call are switched off first.
        foreach (GameObject overlay in new[] { typeFruit, typeBomb, typeReverse, typeTimeBomb, typeStop, typeLeaf1, typeLeaf2, typeLeaf3, typeLeaf4 })
            overlay.SetActive(false);
        foreach (GameObject type in blockType)
            type.SetActive(false);

        // The three attribute groups are independent, so a cell can show a fruit, a vine and a
        // leaf at once.
        switch (attrType1)
        {
            case CellType1.None:
                break;
            case CellType1.Fruit:
                typeFruit.SetActive(true);
                break;
            case CellType1.Bomb:
                typeBomb.SetActive(true);
                break;
            case CellType1.Reverse:
                typeReverse.SetActive(true);
                break;
            case CellType1.TimeBomb:
                typeTimeBomb.SetActive(true);
                break;
            default:
                break;
        }

        if (attrType2 == CellType2.Vine) typeStop.SetActive(true);
        

        switch (attrType3)
        {
            case CellType3.None:
                break;
            case CellType3.Leave1:
                typeLeaf1.SetActive(true);
                break;
            case CellType3.Leave2:
                typeLeaf2.SetActive(true);
                break;
            case CellType3.Leave3:
                typeLeaf3.SetActive(true);
                break;
            case CellType3.Leave4:
                typeLeaf4.SetActive(true);
                break;
            default:
                break;
        }

        if (cellType == BlockType.Normal)
        {
            m_HeadRoot.SetActive(true);

            m_Body.enabled = true;
            // isShowNumber decides first, and indexes above 11 can still hide the number
            // afterwards.
            m_CharacterNum.enabled = isShowNumber;
            int BlockIndex = returnBlockIndex(num); // 숫자를 0,1,2,3,4,.. 순서로 변경
            int BlockValue = num;

            // 텍스트 표시, 10000이면 숨겨놈
            if (BlockIndex > 11)
            {
                // Covers both 10000 and 10002, the only numbers mapped to indexes 12 and 13.
                m_CharacterNum.enabled = false;
            }
            else
            {
                m_CharacterNum.text = string.Format(BlockValue + "");
            }

            // Emotion 표시
            if (isSmile)
            {
                m_EyeSprite.sprite = Sprite_Manager.Instance.Get_Eye_Smile(BlockValue);
                m_MouthSprite.sprite = Sprite_Manager.Instance.Get_Mouth_Smile(BlockValue);
            }
            else
            {
                m_EyeSprite.sprite = Sprite_Manager.Instance.Get_Eye_Normal(BlockValue);
                m_MouthSprite.sprite = Sprite_Manager.Instance.Get_Mouth_Normal(BlockValue);
            }

            // An image shows only while the sprite manager has a sprite for this value.
            m_EyeSprite.enabled = m_EyeSprite.sprite;

            m_MouthSprite.enabled = m_MouthSprite.sprite;

            m_EyeSprite.SetNativeSize();
            m_MouthSprite.SetNativeSize();

            // 특수셀 처리, 현재는 12 부터 특수셀 리스트
            if (BlockIndex < 12 &&  Data_Manager.Instance.isSuperCell[BlockIndex] == true)
            {
                // Reached only for indexes 0 to 11, so isSuperCell needs at least twelve entries;
                // flagged values use the hidden face and body.
                m_Face.sprite = Sprite_Manager.Instance.Get_Face_Hidden(BlockValue);
                m_Body.sprite = Sprite_Manager.Instance.Get_Body_Hidden(BlockValue);
            }
            else
            {
                m_Face.sprite = Sprite_Manager.Instance.Get_Face(BlockValue);
                m_Body.sprite = Sprite_Manager.Instance.Get_Body(BlockValue);
            }

            m_Face.SetNativeSize();
            m_Body.SetNativeSize();

            // Correction 을 이용해 위치 보정
            Pos_Corrention BlockCorrection = Data_Manager.Instance.m_NGUI_Emotion_Corrention_List[BlockIndex];
            m_Face.transform.localPosition = BlockCorrection.FacePos;
            m_EyeSprite.transform.localPosition = BlockCorrection.EyePos;
            m_MouthSprite.transform.localPosition = BlockCorrection.MouthPos;
            m_Body.transform.localPosition = BlockCorrection.BodyPos;
            m_CharacterNum.transform.localPosition = BlockCorrection.NumPos;

            // Correction 을 이용해 사이즈 보정
            m_CharacterNum.transform.localScale = BlockCorrection.NumSize;

            // Correction 을 이용해 Font 색 보정
            m_CharacterNum.color = BlockCorrection.color;
        }
        else 
        {
            m_Body.enabled = false;
            m_HeadRoot.SetActive(false);
            m_CharacterNum.enabled = false;
            // Prefabs are matched by subtracting two from the BlockType value, so the blockType
            // array must be ordered to follow the enum from that offset.
            blockType[(int)cellType - 2].SetActive(true);
        }

    }
    
   
    // 블럭 색상 및 모양 index 계산
    private int returnBlockIndex(int num)
    {
        // Unlisted numbers, including 0 and non-powers of two, return 0 and take index 0's
        // corrections and super-cell flag, while sprites and text still use the number itself.
        int returnNum = 0;

        switch (num)
        {
            case 2: { returnNum = 0; } break;
            case 4: { returnNum = 1; } break;
            case 8: { returnNum = 2; } break;
            case 16: { returnNum = 3; } break;
            case 32: { returnNum = 4; } break;
            case 64: { returnNum = 5; } break;
            case 128: { returnNum = 6; } break;
            case 256: { returnNum = 7; } break;
            case 512: { returnNum = 8; } break;
            case 1024: { returnNum = 9; } break;
            case 2048: { returnNum = 10; } break;
            case 4096: { returnNum = 11; } break;
            case 10000: { returnNum = 12; } break;  // Character Data Jewel
            case 10002: { returnNum = 13; } break;  // Character Data Pet
            default: break;
        }

        return returnNum;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // With no handler attached, a click does nothing.
        if (OnClick != null) OnClick();
    }
}
