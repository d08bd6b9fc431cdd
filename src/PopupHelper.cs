/*
 * Keeps a static stack and count of open popups: each enable pushes and counts, and each disable
 * removes and uncounts. While any popup is open, Data_Manager.cannotMove is set. Close invokes the
 * top popup's closeEvent, and ForceRemove runs the removal before the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PopupHelper : MonoBehaviour
{
    public static int openPopupCount = 0;

    public UnityEvent closeEvent;
    public static Stack<PopupHelper> popupStack = new Stack<PopupHelper>();

    public bool soundEffect = true;

    bool forceRemoved;

    void OnEnable()
    {
        forceRemoved = false;

        // OnDisable takes out this entry, so a popup closed out of order leaves the others in place.
        popupStack.Push(this);

        ++openPopupCount;
        Data_Manager.Instance.cannotMove = true;
        // The low-pass filter is turned on only by the popup that raises the count to 1; later
        // popups leave it alone.
        if (openPopupCount == 1 && soundEffect)
        {
            Data_Manager.Instance.m_Sound_Manager.SetLowPass(true);
        }
    }

    void OnDisable()
    {
        if (forceRemoved)
            return;

        // Where lists the stack top first; Reverse yields bottom first, and the new stack pushes
        // in that order, so the order is kept. For example, with A, B, C and C on top, removing B
        // leaves A, C with C still on top.
        popupStack = new Stack<PopupHelper>(popupStack.Where(p => p != this).Reverse());

        --openPopupCount;
        // The count is clamped at 0. The last popup to close restores movement and, if its own
        // soundEffect is set, turns the low-pass off.
        if (openPopupCount <= 0)
        {
            openPopupCount = 0;
            try {
                Data_Manager.Instance.cannotMove = false;
                if (soundEffect) {
                    Data_Manager.Instance.m_Sound_Manager.SetLowPass(false);
                }
            } catch{ }
        }
    }

    public static PopupHelper GetLastPopup()
    {
        if (popupStack.Count == 0)
            return null;
        return popupStack.Peek();
    }

    public static bool Close ()
    {
        var lastPopup = GetLastPopup ();
        if (lastPopup) {
            // Returns false when no popup is open or it has no closeEvent; returns true after
            // invoking it.
            if (lastPopup.closeEvent == null)
                return false; //no listener
            lastPopup.closeEvent.Invoke ();
            return true;
        }
        else 
            return false;
    }

    public void ForceRemove() {
        // Runs the disable bookkeeping once now; the flag then makes the real OnDisable skip it
        // until the next OnEnable clears the flag.
        if(!forceRemoved) {
            OnDisable();
            forceRemoved = true;
        }
    }
}
