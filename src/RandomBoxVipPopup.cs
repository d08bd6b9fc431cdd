/*
 * Tells the player that VIP is needed; its OK button closes it, then brings the store popup to the
 * front and shows it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RandomBoxVipPopup : MonoBehaviour
{
    public Button btnOk;
  

    public PopupClose popupClose;

    void Awake()
    {
        btnOk.onClick.AddListener(Close);
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        popupClose.Close();
        Data_Manager.Instance.m_StorePopup.transform.SetAsLastSibling();
        Data_Manager.Instance.m_StorePopup.SetActive(true);
    }
}
