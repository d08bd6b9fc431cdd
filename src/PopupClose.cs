/*
 * Closes a popup through its animator. Close, CloseForce and CloseNoSet trigger "close", and
 * CloseTransition waits for "End" before deactivating root. It then restores Data_Manager's menu
 * state, either stepping back from a detail state or choosing a state from whichever known popup
 * is still active. startClose marks a running close so CloseForce does not start a second one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupClose : MonoBehaviour
{
    public GameObject root;
    public Animator animator;
    Button btnClose;

    bool noSet;
    bool startClose;

    void Awake ()
    {
		// When this sits on a Button, a click closes the popup with no other wiring.
		btnClose = GetComponent<Button> ();
		if (btnClose) {
			btnClose.onClick.AddListener(this.Close);
		}
	}

    public bool IsAnimatorEnd {
		get {
			bool isEnd = animator.GetCurrentAnimatorStateInfo(0).IsName("End");
			return isEnd == true;
		}
	}

	public void Close()
    {
        // Runs only when the animator rests in "End", so a click during the opening animation or a
        // running close is ignored.
        if(gameObject.activeSelf && animator.GetCurrentAnimatorStateInfo(0).IsName("End")) {
            Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

            animator.SetTrigger("close");
            StartCoroutine (CloseTransition());
        }
	}

    public bool isClosing() {
        return startClose;
    }

    /// <summary>
    /// Skips the animation-state check; a close that is already running is left to finish.
    /// </summary>
    public void CloseForce()
    {
        if (startClose)
            return;

		Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);

		animator.SetTrigger("close");
        StartCoroutine (CloseTransition());
    }

    public void CloseNoSet() {
        // CloseTransition runs synchronously up to its first yield and copies noSet into setState
        // there, so resetting noSet right after still skips the state update.
        noSet = true;
        Close();
        noSet = false;
    }

    IEnumerator CloseTransition()
	{
        bool setState = !noSet;
        startClose = true;
		// Right after SetTrigger the state is still "End"; two frames let the close start before
		// the wait.
		yield return 0;
		yield return 0;

		while (!animator.GetCurrentAnimatorStateInfo(0).IsName("End")) {
			yield return 0;
		}
		yield return 0;

        root.SetActive(false);
        startClose = false;

        if(setState) {
            // Detail states step back to their parent list and stop here.
            if (Data_Manager.Instance.state == MENU_STATE.STATS_DESC) {
                Data_Manager.Instance.state = MENU_STATE.STATS;
                yield break;
            }
            else if (Data_Manager.Instance.state == MENU_STATE.COLLECT_INFO) {
                Data_Manager.Instance.state = MENU_STATE.COLLECT;
                yield break;
            } else {
                Data_Manager.Instance.state = MENU_STATE.NONE;

                // GameObject.Find sees only active objects, and root is already inactive, so the
                // closing popup is not found. Later checks overwrite earlier ones, so an open
                // setting_popup wins; if none is found, the state stays NONE.
                if (GameObject.Find("item_buy_popup"))
                {
                    Data_Manager.Instance.state = MENU_STATE.ITEMSTORE;
                }

                if (GameObject.Find("result_popup"))
                {
                    Data_Manager.Instance.state = MENU_STATE.RESULT;
                }

                if (GameObject.Find("chance_popup"))
                {
                    Data_Manager.Instance.state = MENU_STATE.CONTINUE;
                }

                if (GameObject.Find("DescriptionWindow"))
                {
                    Data_Manager.Instance.state = MENU_STATE.STATS;
                }

                if (GameObject.Find("setting_popup"))
                {
                    Data_Manager.Instance.state = MENU_STATE.MENU;
                }
            }
        }
    }
}
