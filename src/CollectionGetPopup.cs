/*
 * Popup for collecting one item of a collection set. SetItem must run first: it finds the set
 * holding the item, loads four icons, lights those already collected and enables the object, which
 * starts StartAction. StartAction waits for the open animation, plays the action trigger on the
 * new item, then closes and deactivates the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using TMPro;
using System.Collections;

public class CollectionGetPopup : MonoBehaviour
{
    public TextMeshProUGUI txtDescription;
    public Animator[] itemAnimator;
    
    public Image[] items;
    public Image[] items_off;

    public Animator popupAnimator;

    MusicCollectionDataSet mcDataSet;
    string currentKey;

    void OnEnable()
    {
        StartCoroutine(StartAction());
    }

    IEnumerator StartAction()
    {
        // Waits until the animator reaches the state named End, meaning the open animation has
        // finished.
        yield return new WaitWhile(() => popupAnimator.GetCurrentAnimatorStateInfo(0).IsName("End") != true);
        yield return new WaitForSeconds(0.3f);

        // Only the first four mission entries are shown, so a set needs at least four missions.
        for (int i = 0; i < 4; i++)
        {
            if(mcDataSet.missionData[i].key == currentKey)
            {
                itemAnimator[i].SetTrigger("action");
            }
        }

        yield return new WaitForSeconds(1.0f);

        popupAnimator.SetTrigger("close");
        // Two frames pass so the close trigger can move the animator out of End; otherwise the
        // next wait would end at once.
        yield return 0;
        yield return 0;

        yield return new WaitWhile(() => popupAnimator.GetCurrentAnimatorStateInfo( 0 ).IsName( "End" ) != true );
        gameObject.SetActive(false);
    }

    public void SetItem(MusicCollectionData collectionData)
    {
        foreach(var dataSet in Data_Manager.Instance.gamedata.musicCollectionDataSet)
        {
            if(dataSet.set == collectionData.collectionSet)
            {
                mcDataSet = dataSet;
                break;
            }
        }
        currentKey = collectionData.key;

        txtDescription.text = LeanLocalization.GetTranslation(mcDataSet.missionData[0].languageKey).Text;

        for (int i = 0, idxMax = 4; i < idxMax; i++)
        {
            items[i].sprite = Resources.Load<Sprite>(mcDataSet.missionData[i].iconName);
            items_off[i].sprite = items[i].sprite;

            if(mcDataSet.missionData[i].key == currentKey)
            {
                continue;
            }

            if(PlayerData.instance.CheckCollectionStatus(mcDataSet.set, mcDataSet.missionData[i].key))
            {
                itemAnimator[i].SetTrigger("on");
            }
        }

        gameObject.SetActive(true);
    }
}
