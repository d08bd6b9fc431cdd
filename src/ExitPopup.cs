/*
 * Exit confirmation popup: enabling sets the menu state to EXIT, Close plays the close animation
 * and hands the object to the button manager once the animator reaches "End", and the exit button
 * quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExitPopup : MonoBehaviour
{
    public Animator animator;

    void OnEnable()
    {
        Data_Manager.Instance.state = MENU_STATE.EXIT;
    }

    IEnumerator CloseTransition()
    {
        // One frame lets the close trigger move the animator out of "End" before IsPlaying is
        // polled.
        yield return 0;

        while (IsPlaying)
        {
            yield return 0;
        }

        yield return 0;

        Data_Manager.Instance.m_Button_Manager.PopupClose(gameObject);
    }

    public void Close()
    {
        if (!IsPlaying)
        {
            animator.SetTrigger("close");
            StartCoroutine(CloseTransition());
        }
    }


    public bool IsPlaying
    {
        get
        {
            return !(animator.GetCurrentAnimatorStateInfo(0).IsName("End") == true);
        }
    }

    public void ExitButton()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }
}
