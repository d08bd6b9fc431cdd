/*
 * Serves body-part and number sprites for board blocks from inspector-filled arrays, through a
 * singleton that is found lazily. Each getter turns a block value into an array slot with
 * getArrayNum, so every array is indexed the same way: twelve numbered tiers first, then X and the
 * special block.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Sprite_Manager : MonoBehaviour {


    static Sprite_Manager _instance = null;

    /// <summary>
    /// Searches for the GameObject named Sprite_Manager only while the cache is empty. Unity's null
    /// check also treats a destroyed instance as empty, so a replacement is found again. Returns
    /// null when no such object exists.
    /// </summary>
    static public Sprite_Manager Instance
    {
        get
        {
            if (_instance == null && GameObject.Find("Sprite_Manager"))
            {
                _instance = GameObject.Find("Sprite_Manager").GetComponent<Sprite_Manager>();
            }
            else
            {

            }
            return _instance;
        }
    }

    public bool Common = false;
    public Sprite Common_Eye_Closed, Common_Eye_Heart;

    public bool Block = false;
    /// <summary>
    /// Each array here needs 14 sprites in getArrayNum order to cover X (slot 12) and MALESpecial
    /// (slot 13); a shorter array throws for those blocks.
    /// </summary>
    public Sprite[] Face, Face_Hidden;
    public Sprite[] Body, Body_Hidden;
    public Sprite[] Eye_Close, Eye_Heart, Eye_Normal, Eye_Smile, Eye_Surprise;
    public Sprite[] Mouth_Normal, Mouth_Smile, Mouth_Surprise;
    public Sprite[] Number;

    void Start()
    {
    }

    // 숫자에 해당하는 스프라이트를 뽑아준다.
    public Sprite Get_Number(int m_BlockNum)
    {
        // For example, MALE16 maps to slot 3, so Number[3] is returned.
        return Number[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Face(int m_BlockNum)
    {
        return Face[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Body(int m_BlockNum)
    {
        return Body[getArrayNum(m_BlockNum)];
    }
	

    public Sprite Get_Face_Hidden(int m_BlockNum)
    {
		return Face_Hidden[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Body_Hidden(int m_BlockNum)
    {
        return Body_Hidden[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Eye_Close(int m_BlockNum)
    {
        return Eye_Close[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Eye_Heart(int m_BlockNum)
    {
        return Eye_Heart[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Eye_Normal(int m_BlockNum)
    {
        return Eye_Normal[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Eye_Smile(int m_BlockNum)
    {
        return Eye_Smile[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Eye_Surprise(int m_BlockNum)
    {
        return Eye_Surprise[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Mouth_Normal(int m_BlockNum)
    {
        return Mouth_Normal[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Mouth_Smile(int m_BlockNum)
    {
        return Mouth_Smile[getArrayNum(m_BlockNum)];
    }

    public Sprite Get_Mouth_Surprise(int m_BlockNum)
    {
        return Mouth_Surprise[getArrayNum(m_BlockNum)];
    }

    /// <summary>
    /// Turns a BLOCK value into slots 0 to 13: MALE2 through MALE4096 take 0 through 11 in order, X
    /// takes 12 and MALESpecial takes 13.
    /// </summary>
    int getArrayNum(int m_BlockNum)
    {
        int outputValue = 0;
        switch (m_BlockNum)
        {
            case (int)BLOCK.MALE2:
                outputValue = 0;
                break;
            case (int)BLOCK.MALE4:
                outputValue = 1;
                break;
            case (int)BLOCK.MALE8:
                outputValue = 2;
                break;
            case (int)BLOCK.MALE16:
                outputValue = 3;
                break;
            case (int)BLOCK.MALE32:
                outputValue = 4;
                break;
            case (int)BLOCK.MALE64:
                outputValue = 5;
                break;
            case (int)BLOCK.MALE128:
                outputValue = 6;
                break;
            case (int)BLOCK.MALE256:
                outputValue = 7;
                break;
            case (int)BLOCK.MALE512:
                outputValue = 8;
                break;
            case (int)BLOCK.MALE1024:
                outputValue = 9;
                break;
            case (int)BLOCK.MALE2048:
                outputValue = 10;
                break;
            case (int)BLOCK.MALE4096:
                outputValue = 11;
                break;
            case (int)BLOCK.X:
                outputValue = 12;
                break;
            case (int)BLOCK.MALESpecial:
                outputValue = 13;
                break;
        }
        // A value not listed falls through with 0, so it gets the MALE2 sprite instead of raising
        // an error.
        return outputValue;
    }
}
