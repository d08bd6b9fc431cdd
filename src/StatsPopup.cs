/*
 * Shows the stored high score and, for each of 12 block tiers, whether any have been collected and
 * how far that is toward the tier's table target. Start wires each cell's click to open the
 * description popup for that tier. OnEnable refreshes the display each time and resets the
 * ExistFirstGetCell flag. CellObjects, CellCountObjects, CellCountTexts and the data tables must
 * each hold at least 12 entries.
 */
using TMPro;
using UnityEngine;

public class StatsPopup : MonoBehaviour
{
	public GameObject m_DescWindow;

	public AnimalPopup m_DescScript;

	public TextMeshProUGUI m_HighScore_Label;

	public UICharacter[] CellObjects;

	public GameObject[] CellCountObjects;

	public TextMeshProUGUI[] CellCountTexts;

	public TextMeshProUGUI m_Score;

	public Transform Cell_Parent;

	private void Start()
	{
		for (int i = 0; i < 12; i++)
		{
			// A local copy is captured so each delegate keeps its own index rather than the loop's
			// final value.
			int idx = i;
			CellObjects[i].OnClick = delegate
			{
				Cell_Click(idx);
			};
		}
	}

	private void CellOnOff(int idx, bool isOn)
	{
		CellObjects[idx].SetActive(isOn);
		CellCountObjects[idx].SetActive(isOn);
	}

	private void OnEnable()
	{
		PlayerPrefs.SetInt("ExistFirstGetCell", 0);
		m_HighScore_Label.text = PlayerPrefs.GetInt("HighScore", 0) + string.Empty;
		for (int i = 0; i < 12; i++)
		{
			// Tiers with no collected cells hide both the cell and its percentage.
			if (Data_Manager.Instance.m_GetNumCell[i] == 0)
			{
				CellOnOff(i, isOn: false);
				continue;
			}
			CellOnOff(i, isOn: true);
			// The collected count is divided by the tier's target. For example, 3 of 4 gives 75,
			// and 6 of 4 gives 150, which is capped to 100. The cast then truncates, so 66.7 shows
			// as "66%".
			float percent = (float)Data_Manager.Instance.m_GetNumCell[i] / (float)Data_Manager.Instance.gamedata.hiddenCellTable[i] * 100f;
			percent = Mathf.Min(percent, 100f);
			CellCountTexts[i].text = (int)percent + "%";
		}
	}

	public void Cell_Click(int idx)
	{
		// The menu state is set to the description view before the popup is filled with the tier's
		// block value and index.
		Data_Manager.Instance.state = MENU_STATE.STATS_DESC;
		m_DescScript.SetCharacter(returnBlockNum(idx), idx);
		Data_Manager.Instance.Play_SFX(SFX.BUTTON_SOUND);
	}

	/// <summary>
	/// Maps tier index to block value, 2 to the power (idx + 1), so 0 gives 2 and 11 gives 4096;
	/// any other index gives 0.
	/// </summary>
	private int returnBlockNum(int idx)
	{
		int result = 0;
		switch (idx)
		{
		case 0:
			result = 2;
			break;
		case 1:
			result = 4;
			break;
		case 2:
			result = 8;
			break;
		case 3:
			result = 16;
			break;
		case 4:
			result = 32;
			break;
		case 5:
			result = 64;
			break;
		case 6:
			result = 128;
			break;
		case 7:
			result = 256;
			break;
		case 8:
			result = 512;
			break;
		case 9:
			result = 1024;
			break;
		case 10:
			result = 2048;
			break;
		case 11:
			result = 4096;
			break;
		}
		return result;
	}
}
