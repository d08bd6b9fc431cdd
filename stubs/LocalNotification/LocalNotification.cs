// Stand-in for the Android local notification plugin (LocalNotification): stands for the device and logs what it is asked.
using System;
using UnityEngine;

public static class LocalNotification
{
    public class Action
    {
    }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", string soundName = null,
        string channel = "default", params Action[] actions)
    {
        Debug.Log("LocalNotification: schedule #" + id + " in " + delay + " \"" + title + "\": " + message);
    }

    public static void CancelNotification(int id)
    {
        Debug.Log("LocalNotification: cancel #" + id);
    }
}
