using UnityEngine;

[System.Serializable]
public class CheckSet
{
    public GameMode checkMode;
    public GameObject[] enableObj;
}

public class CheckModeToggle : MonoBehaviour
{
    public CheckSet[] checkList;

    /// <summary>
    /// Runs on every enable, so visibility follows the mode at the moment of enabling.
    /// </summary>
    private void OnEnable()
    {
        foreach (CheckSet i in checkList)
        {
            foreach (GameObject j in i.enableObj)
            {
                // An object listed under several sets ends in the state set by the last matching
                // entry.
                if (MainSceneScript.mode == i.checkMode)
                {
                    j.SetActive(true);
                }
                else
                {
                    j.SetActive(false);
                }
            }
        }


    }
}
