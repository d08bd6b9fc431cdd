/*
 * Draws one stage button in the stage list and starts that stage when tapped. SetItem fills in the
 * number, mission icon, stars and the locked, normal or current look. The next stage to play also
 * gets a looping background colour tween. Pointer handlers give a pressed look, and a click calls
 * MainSceneScript.Instance.OnStagePlay once, through a flag shared by all items.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;
using TMPro;
using Lean.Pool;

public class UIStageItem 
    : MonoBehaviour
    , IPointerDownHandler
    , IPointerUpHandler
    , IPointerClickHandler
{
    public int stageIdx;
    public Image mission;
    public TextMeshProUGUI stageNum;
    public Sprite[] stars;
    public Image starView;
    public CanvasRenderer startViewCanvasRenderer;
    private Transform thisTransform;
    public Sprite[] missionIcon;
    public Image missionIconView;
    public GameObject root;
    private RectTransform rootTransform;
    public GameObject iconBG;
    public Image iconBGColor;
    Color color1 = new Color(0.7843137f, 0.3306634f, 0.3229527f);
    Color color2 = new Color(0.5882353f, 0.5868512f, 0.2422145f);
    Color color3 = new Color(0.3214148f, 0.6611463f, 0.8627451f);

    public Sprite btnNormal;
    public Sprite btnNormalCurrent;
    public Sprite btnPress;
    public Sprite btnLock;

    Image btnImage;
    CanvasRenderer missionIconViewCanvasRenderer;
    CanvasRenderer btnImageCanvasRenderer;
    CanvasRenderer stageNumCanvasRenderer;

    /// <summary>
    /// Static, so the first click on any item blocks every later click until some item's Awake runs
    /// again, as after a scene reload.
    /// </summary>
    static private bool stageClicked = false;
    LTSeq seq;

    void Awake()
    {
        thisTransform = transform;
        rootTransform = root.GetComponent<RectTransform>();
        // Requires a direct child named "icon" that holds an Image.
        btnImage = thisTransform.Find("icon").GetComponent<Image>();
        missionIconViewCanvasRenderer = missionIconView.GetComponent<CanvasRenderer>();
        btnImageCanvasRenderer = btnImage.GetComponent<CanvasRenderer>();
        stageNumCanvasRenderer = stageNum.GetComponent<CanvasRenderer>();
        stageClicked = false;
    } 

    public void SelectStage(int idx)
    {
        MainSceneScript.Instance.OnStagePlay(idx);
    }

    public void SetVisible(bool isVisible)
    {
        // Returns if called before Awake has cached the renderers.
        if (!stageNumCanvasRenderer)
            return;

        stageNumCanvasRenderer.cull = !isVisible;
        missionIconViewCanvasRenderer.cull = !isVisible;
        btnImageCanvasRenderer.cull = !isVisible;
        startViewCanvasRenderer.cull = !isVisible;
        if (!isVisible)
        {
            // Hidden items stop catching taps; SetItem turns raycasts back on for unlocked stages.
            btnImage.raycastTarget = false;
        }
    }

    /// <summary>
    /// Chains three colour tweens and a 0.1 s pause, 1.2 s per cycle, then restarts while the
    /// highlight stays active.
    /// </summary>
    public void ColorTween()
    {
        seq = LeanTween.sequence(true);
        seq.append(LeanTween.value(this.gameObject, color1, color2, 0.3f).setOnUpdate((Color val) => {
            iconBGColor.color = val;
        }));
        seq.append(LeanTween.value(this.gameObject, color2, color3, 0.3f).setOnUpdate((Color val) => {
            iconBGColor.color = val;
        }));
        seq.append(0.1f);
        seq.append(LeanTween.value(this.gameObject, color3, color1, 0.5f).setOnUpdate((Color val) => {
            iconBGColor.color = val;
        }));
        var id = seq.id;
        // Each call replaces the seq field, so when an older sequence finishes it sees a different
        // id and stops instead of starting a second loop.
        seq.append(() => {
            // 내 시퀀스이면..
            if (seq.id == id && iconBG.activeInHierarchy)
            {
                ColorTween();
            }
        });
    }

    public void SetItem(int stage, int starNum, bool isLock)
    {
        // Highlights the stage right after the last opened one; with lastOpenLevel 4 that is stage
        // index 5.
        iconBG.SetActive(PlayerData.instance.lastOpenLevel + 1 == stage);

        if(iconBG.activeInHierarchy)
        {
            // Rows are reused and SetItem runs again on them, so running tweens on this object are
            // cancelled before a new loop starts.
            LeanTween.cancel(this.gameObject);
            ColorTween();

            btnImage.sprite = btnNormalCurrent;
        }
        else if(isLock)
        {
            btnImage.sprite = btnLock;
        }
        else
        {
            btnImage.sprite = btnNormal;
        }


        stageIdx = stage;

        int missionType;
        if(MainSceneScript.isTypeNormal)
        {
            // Mission types are stored from 1, so type 1 picks missionIcon[0].
            missionType = Data_Manager.Instance.gamedata.stageInfoData[stage].missionType - 1;
        }
        else
        {
            missionType = Data_Manager.Instance.gamedata.stageInfoDataB[stage].missionType - 1;
        }
        
        missionIconView.sprite = missionIcon[missionType];

        stageNum.text = (stage + 1).ToString();

        if (isLock == true)
        {
            btnImage.raycastTarget = false;
        }
        else
        {
            btnImage.raycastTarget = true;
        }

        // 3 or more stars use stars[2], 2 use stars[1], 1 uses stars[0], and none uses stars[3].
        if(starNum >= 3)
        {
            starView.sprite = stars[2];
        }
        else if(starNum >= 2)
        {
            starView.sprite = stars[1];
        }
        else if(starNum >= 1)
        {
            starView.sprite = stars[0];
        }
        else
        {
            starView.sprite = stars[3];
        }
    }

    void ScrollCellIndex(int idx)
    {
        if (idx < 50)
        {
            SetItem(idx, 3, false);
        }
        else
        {
            SetItem(idx, 0, true);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        rootTransform.anchoredPosition = new Vector2(0, -10);
        btnImage.sprite = btnPress;
    }

    /// <summary>
    /// Locked items get no pointer events because raycastTarget is off, so only the current or
    /// normal sprite needs restoring.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        rootTransform.anchoredPosition = new Vector2(0, 0);
        if (iconBG.activeInHierarchy)
        {
            btnImage.sprite = btnNormalCurrent;
        }
        else
        {
            btnImage.sprite = btnNormal;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(!stageClicked)
        {
            stageClicked = true;
            SelectStage(stageIdx);
        }
    }
}
