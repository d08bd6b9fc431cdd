/*
 * Each time the component is enabled, it shows the objects of every check set whose mode equals
 * the static MainSceneScript.mode and hides the objects of all other sets.
 */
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

    private void OnEnable()
    {
        foreach (CheckSet checkSet in checkList)
        {
            foreach (GameObject target in checkSet.enableObj)
            {
                // An object listed in several sets ends up in the state chosen by the last set
                // that lists it.
                if (MainSceneScript.mode == checkSet.checkMode)
                {
                    target.SetActive(true);
                }
                else
                {
                    target.SetActive(false);
                }
            }
        }


    }
}
