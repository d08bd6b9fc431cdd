/*
 * One row of the collection list for a single collection set. SetItem builds a clickable icon per
 * mission under collectIconRoot and sets the texts. UpdateItem recounts progress, picks one of
 * three reward views and dims uncollected icons. The reward button grants the set's coin reward
 * once every mission is cleared, marks it in PlayerData and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using TMPro;

public class CollectionItem : MonoBehaviour
{
    public TextMeshProUGUI txtProgress;
    public TextMeshProUGUI txtDescription;
	public Button btnReward;
    public GameObject viewReward;
    public GameObject viewRewardNone;
    public GameObject viewRewardComplete;

    public TextMeshProUGUI btnText, btnText1;

    MusicCollectionDataSet mcDataSet;

    public Transform collectIconRoot;
    public Image[] collectIcons;

    private void Awake()
    {
        btnReward.onClick.AddListener(() =>
        {
            // Progress is recounted on each click rather than taken from the last UpdateItem.
            var status = PlayerData.instance.GetCollectionStatus(mcDataSet.set);

            int idxNow = PlayerData.instance.CheckCollectionStatusCount(mcDataSet);
            int idxMax = mcDataSet.missionData.Length;

            txtProgress.text = string.Format("{0}/{1}", idxNow, idxMax);

            if(idxMax == idxNow)
            {
                if(!status.isReward)
                {
                    // isReward is set before the coins are added, so once saved the reward for
                    // this set cannot be claimed again.
                    status.isReward = true;

                    Data_Manager.Instance.AddCoin(mcDataSet.reward);
                    Data_Manager.Instance.GetRewardCoinSpot(btnReward.transform.position, mcDataSet.reward);
                    UpdateItem();

                    PlayerData.instance.Save();
                }
            }
        });
    }

    public void SetItem(MusicCollectionDataSet dataSet)
    {
        mcDataSet = dataSet;
        txtDescription.text = LeanLocalization.GetTranslation(mcDataSet.missionData[0].languageKey).Text;
        btnText.text = dataSet.reward.ToString();
        btnText1.text = dataSet.reward.ToString();

        int collectionCount = mcDataSet.missionData.Length;
        // The array is sized to the mission count so UpdateItem can tint each mission's icon by
        // the same index.
        collectIcons = new Image[mcDataSet.missionData.Length];
        for (int i = 0; i < collectionCount; i++)
        {
            GameObject collectGo = new GameObject(mcDataSet.missionData[i].key);
            RectTransform uiRect = collectGo.AddComponent<RectTransform>();
            uiRect.SetParent(collectIconRoot);
            // Icons sit 121 units apart starting at -182: i=0 at -182, i=3 at 181, i=6 at 544.
            uiRect.anchoredPosition = new Vector2(-182 + (121 * i), 0);     // 최대 7개 까지 펼쳐질수 있도록
            uiRect.localScale = Vector3.one;

            collectIcons[i] = collectGo.AddComponent<Image>();
            collectIcons[i].sprite = Resources.Load<Sprite>(mcDataSet.missionData[i].iconName);
            collectIcons[i].SetNativeSize();

            Button collectIconBtn = collectGo.AddComponent<Button>();
            // Copies the loop index so each listener keeps its own value instead of the shared
            // loop variable.
            var idx = i;
            collectIconBtn.onClick.AddListener(() =>
            {
                Data_Manager.Instance.state = MENU_STATE.COLLECT_INFO;
                // Appends the icon's position within the set; the second of four icons adds (2/4).
                Data_Manager.Instance.m_CollectionPreviewPopup.collectionDesc = txtDescription.text + string.Format("({0}/{1})", idx + 1, collectionCount);
                Data_Manager.Instance.m_CollectionPreviewPopup.collectionData = mcDataSet.missionData[idx];
                Data_Manager.Instance.m_CollectionPreviewPopup.gameObject.SetActive(true);
            });
        }
    }

    public void UpdateItem()
    {
        var status = PlayerData.instance.GetCollectionStatus(mcDataSet.set);

        int idxNow = PlayerData.instance.CheckCollectionStatusCount(mcDataSet);
        int idxMax = mcDataSet.missionData.Length;

        txtProgress.text = string.Format("{0}/{1}", idxNow, idxMax);

        // Claimable when all missions are cleared but not yet rewarded, complete after the reward,
        // none while missions remain.
        if (idxMax == idxNow)
        {
            if (status.isReward)
            {
                viewReward.SetActive(false);
                viewRewardComplete.SetActive(true);
                viewRewardNone.SetActive(false);
            }
            else
            {
                viewReward.SetActive(true);
                viewRewardComplete.SetActive(false);
                viewRewardNone.SetActive(false);

            }
        }
        else
        {
            viewReward.SetActive(false);
            viewRewardComplete.SetActive(false);
            viewRewardNone.SetActive(true);
        }

        for (int iconCount = collectIcons.Length, i = 0; i < iconCount; i++)
        {
            if(PlayerData.instance.CheckCollectionStatus(mcDataSet.set, mcDataSet.missionData[i].key))
            {
                collectIcons[i].color = Color.white;
            }
            else
            {
                // Uncollected icons get 30/64 (about 0.47) on every channel, alpha included, so
                // they look dim and partly transparent.
                collectIcons[i].color = new Color(30/64f, 30 / 64f, 30 / 64f, 30 / 64f);
            }
        }
    }
}
