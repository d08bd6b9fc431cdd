/*
 * Shows how many pieces of the musicID item the player holds against the maximum, refreshed each
 * time the object is enabled.
 */
using TMPro;
using UnityEngine;

public class MusicPeiceCounter : MonoBehaviour
{
    public string musicID;
    public TextMeshProUGUI counter;

    private void OnEnable()
    {
        int get = Mathf.Max(PlayerData.instance.GetExtraItem(musicID), 0);
        int max = Data_Manager.Instance.gameSettingDict[musicID];
        // The count is clamped to 0..max, so a stored 7 with a max of 5 shows "5/5" and a stored
        // -1 shows "0/5".
        get = Mathf.Min(get, max);
        counter.text = get + "/" + max;
    }
}
