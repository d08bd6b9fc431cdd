/*
 * Reusable message popup that shows either a single OK button or a Yes/No pair. Each button and
 * the back key invoke the matching callback, or close the popup when that callback is unset. A
 * completed Close clears all three callbacks, so the next Open starts without earlier handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lean.Localization;
using System;

public class BasicPopup : MonoBehaviour
{
    public PopupClose popupCloser;

    public Button btnAccept;
    public Button btnYes;
    public Button btnNo;

    public TextMeshProUGUI msgbox;

    public Action OnAccept;
    public Action OnYes;
    public Action OnNo;

    BasicPopupType currentPopupType;

    GameObject thisGameObject;

    private void Awake()
    {
        // Listeners are added once and read the callback fields at click time, so callbacks
        // assigned after Awake still take effect.
        btnAccept.onClick.AddListener(() =>
        {
            if (OnAccept != null) OnAccept();
            else Close();
        });
         btnYes.onClick.AddListener(() =>
         {
             if (OnYes != null) OnYes();
             else Close();
         });
         btnNo.onClick.AddListener(() =>
         {
             if (OnNo != null) OnNo();
             else Close();
         });
    }

    public void Open(string msg, BasicPopupType popupType = BasicPopupType.OK)  // 팝업하나로 다른 용도로 사용 할수 있도록
    {
        gameObject.SetActive(true);

        msgbox.text = msg; //번역을 할 필요가 없음
        currentPopupType = popupType;

        if (popupType == BasicPopupType.OK)
        {
            btnAccept.gameObject.SetActive(true);
            btnYes.gameObject.SetActive(false);
            btnNo.gameObject.SetActive(false);
        }
        else {
            btnAccept.gameObject.SetActive(false);
            btnYes.gameObject.SetActive(true);
            btnNo.gameObject.SetActive(true);
        }
    }

    public void Close()
    {
        // While the popup animation is still running, Close does nothing and the callbacks are
        // kept.
        if (popupCloser.IsAnimatorEnd)
        {
            OnAccept = null;
            OnYes = null;
            OnNo = null;
            popupCloser.Close();
        }
    }

    public void PressBackButton()
    {
        // Back acts as the OK button in OK mode and as No otherwise.
        if (currentPopupType == BasicPopupType.OK)
        {
            if (OnAccept != null) OnAccept();
            else Close();
        }
        else {
            if (OnNo != null) OnNo();
            else Close();
        }
    }
}
