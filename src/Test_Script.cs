/*
 * Builds a test board from a clicked button whose object name is a number. It destroys every panel
 * in the block manager's list, then places new panels on the 4x4 background grid row by row, with
 * block numbers 1, 2, 4 and so on. It stops once the next block number reaches the target.
 */
using UnityEngine;

public class Test_Script : MonoBehaviour
{
	public BlockCreate_Manager m_BG_Creater_Manager;

	public BGPanel_Manager m_BGPanel_Manager;

	public GameObject m_Panel_Prefab;

	public GameObject m_Root;

	private void Start()
	{
	}

	public void SetBlock(GameObject clicked)
	{
		int targetValue = int.Parse(clicked.transform.name);
		int count = m_BG_Creater_Manager.m_Panel_List.Count;
		for (int i = 0; i < count; i++)
		{
			// Index 0 is taken and removed on each of count passes, which empties the list without
			// stepping past shifted entries.
			GameObject oldPanel = m_BG_Creater_Manager.m_Panel_List[0].gameObject;
			m_BG_Creater_Manager.m_Panel_List.Remove(m_BG_Creater_Manager.m_Panel_List[0]);
			UnityEngine.Object.Destroy(oldPanel);
		}
		int blockValue = 1;
		for (int j = 0; j < 4; j++)
		{
			for (int k = 0; k < 4; k++)
			{
				Vector3 position = m_BGPanel_Manager.m_BG_List[j, k].transform.position;
				// Each panel is placed 0.15 units above its background cell.
				position = new Vector3(position.x, position.y + 0.15f, position.z);
				GameObject panelObject = UnityEngine.Object.Instantiate(m_Panel_Prefab, position, Quaternion.identity, m_Root.transform);
				Panel_Script panel = panelObject.GetComponent<Panel_Script>();
				panel.OnSpawn();
				panel.SetPos(j, k, DRAG_DIRECTION.DOWN);
				panel.m_BlockNum = blockValue;
				panel.UpgradeBlock(false);
				blockValue *= 2;
				m_BG_Creater_Manager.m_Panel_Array[j, k] = panel;
				m_BG_Creater_Manager.m_Panel_List.Add(panel);
				// Worked example: with a target of 8, panels get block numbers 1, 2 and 4. After
				// the third one, blockValue is 8, which is not below 8, so filling stops.
				if (blockValue < targetValue)
				{
					continue;
				}
				// Setting both indices past 3 and breaking ends the outer loop too, because j < 4
				// then fails.
				j = 10;
				k = 10;
				break;
			}
		}
	}
}
