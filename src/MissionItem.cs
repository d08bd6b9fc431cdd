/*
 * One goal entry in the mission panel. It shows an icon, an optional flag marker, and either an "X
 * n" count or a check box once the count reaches zero, and plays a punch-scale tween whenever the
 * count changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MissionItem : MonoBehaviour
{
    public Image missionFlag;
    public Image missionIcon;
    public Image checkBox;
    public TextMeshProUGUI targetCount;

    public int blockNum;

    LTDescr punch;

    Vector3 punchStartScale = new Vector3(0.75f,0.75f,0.75f );
    Vector3 punchScale = new Vector3(1.5f,1.5f,1.5f );

    /// <summary>
    /// Last value shown; UpdateCount compares against it to decide whether to animate, while
    /// SetItem sets it without animating.
    /// </summary>
    public int lastCount;

    public void SetItem(Sprite icon, int count = 0, bool isFlag = false)
    {
        this.lastCount = count;
        this.gameObject.SetActive(true);
        missionFlag.enabled = isFlag;
        missionIcon.sprite = icon;
        missionIcon.SetNativeSize();
        if(count > 0 )
        {
            checkBox.enabled = false;
            this.targetCount.text = "X " + count.ToString();
            this.targetCount.enabled = true;
        }
        else
        {
            checkBox.enabled = true;
            this.targetCount.enabled = false;
        }
    }

    public void UpdateCount(int count)
    {
        if(count > 0)
        {
            checkBox.enabled = false;
            this.targetCount.text = "X " + count.ToString();
            this.targetCount.enabled = true;
        }
        else
        {
            checkBox.enabled = true;
            this.targetCount.enabled = false;
        }

        

        // Any running punch is cancelled and the scale reset to 0.75 first, so rapid updates
        // restart the tween instead of stacking; e.g. 3 then 2 punches, but 2 then 2 does not.
        if(this.lastCount != count)
        {
            if(punch != null)
            {
                LeanTween.cancel(punch.uniqueId);
                punch = null;
            }

            missionIcon.transform.localScale = punchStartScale;
            punch = LeanTween.scale(missionIcon.gameObject, punchScale, 0.5f).setEasePunch();
            
        }

        this.lastCount = count;
    }
}
