/*
 * Fires the inspector-assigned open event once the animator's layer 0 reaches its End state after
 * each enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopupOpenEvent : MonoBehaviour
{
    public Animator animator;
    public UnityEvent openEvent;

    private void OnEnable()
    {
        StartCoroutine(OnOpen());
    }

    IEnumerator OnOpen()
    {
        // Two frames pass before polling, so the check reads the animator after it has updated.
        yield return null;
        yield return null;
        while(false == animator.GetCurrentAnimatorStateInfo(0).IsName("End"))
        {
            yield return null;
        }
        yield return null;
        if(openEvent != null)
        {
            openEvent.Invoke();
        }
    }
}
