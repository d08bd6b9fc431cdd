// Stand-in for the Android Share component: stands for the share sheet and logs what it is asked.
using UnityEngine;

public class Share : MonoBehaviour
{
    public void CallShare(string title, string subject, string body)
    {
        Debug.Log("Share: \"" + title + "\" subject \"" + subject + "\": " + body);
    }
}
