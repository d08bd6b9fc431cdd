/*
 * Shows the game setting value stored under gameSettingKey on the attached label each time the
 * object is enabled.
 */
using TMPro;
using UnityEngine;

public class GameSettingValueText : MonoBehaviour
{
	private TextMeshProUGUI tmpText;

	public string gameSettingKey;

	private void Awake()
	{
		tmpText = GetComponent<TextMeshProUGUI>();
	}

	private void OnEnable()
	{
		tmpText.text = Data_Manager.Instance.gameSettingDict[gameSettingKey].ToString();
	}
}
