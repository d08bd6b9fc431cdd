using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map editor's file list: one button per file, named after it. Choosing one closes the
/// popup and loads that file into the editor.
/// </summary>
public class LoadPopup : MonoBehaviour
{
    public MapEditor mapEditor;
    public Transform content;

    List<GameObject> items = new List<GameObject>();

    public void Open(FileInfo[] files)
    {
        foreach (GameObject item in items)
        {
            Destroy(item);
        }
        items.Clear();

        foreach (FileInfo file in files)
        {
            string path = file.FullName;
            GameObject item = new GameObject(file.Name);
            item.transform.SetParent(content, false);
            item.AddComponent<Text>().text = file.Name;
            item.AddComponent<Button>().onClick.AddListener(() =>
            {
                this.gameObject.SetActive(false);
                mapEditor.Load(path);
            });
            items.Add(item);
        }
    }
}
