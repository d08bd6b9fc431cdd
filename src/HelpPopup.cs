/*
 * Shows the help pages in a snapping scroll view. OnEnable sets the HELP state and rewinds the
 * scroll to the start. OnOpen waits for the open animation to reach "End", then shows the scroll
 * view and wires the snap's lerp-complete event to keep the page toggles and arrow buttons in step
 * with the current page. Close only turns off scroll inertia.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class HelpPopup : MonoBehaviour
{
    public Animator animator;

    public GameObject scrollView;
    public ScrollRect scrollRect;
    public ScrollUtil.ScrollSnap scrollSnap;
    public Toggle[] pageNavigations;

    public GameObject btnLeft;
    public GameObject btnRight;

    void Start()
    {

    }

    void OnEnable()
    {
        Data_Manager.Instance.state = MENU_STATE.HELP;


        scrollRect.inertia = true;
        // A normalized position of (0,1) is the top-left of the content.
        scrollRect.normalizedPosition = new Vector2(0, 1);
        scrollRect.content.anchoredPosition = Vector2.zero;
    }


    public void Close()
    {
        scrollRect.inertia = false;
    }

    IEnumerator OnOpen()
    {
        yield return 0;
        yield return 0;

        // The two earlier frame waits let the animator leave "End" before this wait starts.
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName("End"))
        {
            yield return 0;
        }

        yield return 0;

        scrollView.SetActive(true);
        // Clearing first stops listeners from stacking up across repeated openings.
        scrollSnap.onLerpComplete.RemoveAllListeners();
        scrollSnap.onLerpComplete.AddListener(delegate ()
        {
            pageNavigations[scrollSnap.CurrentIndex].isOn = true;

            btnRight.SetActive(true);
            btnLeft.SetActive(true);

            // Both arrows are shown first, then the left one is hidden on page 0 and the right one
            // on the last page.
            if (scrollSnap.CurrentIndex == 0)
            {
                btnLeft.SetActive(false);
            }
            else if (scrollSnap.CurrentIndex == pageNavigations.Length - 1)
            {
                btnRight.SetActive(false);
            }
        }
        );

        // Sets the toggle and arrows for page 0 before the first lerp completes.
        pageNavigations[0].isOn = true;
        btnRight.SetActive(true);
        scrollSnap.MoveToIndex(0);
    }
}
