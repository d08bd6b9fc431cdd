// Stand-in for the iOS NativeShare component: stands for the share sheet and logs what it is asked.
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    public void ShareScreenshotWithText(string text)
    {
        Debug.Log("NativeShare: screenshot with text \"" + text + "\"");
    }
}
