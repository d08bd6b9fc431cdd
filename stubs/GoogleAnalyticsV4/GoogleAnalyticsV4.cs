// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4, EventHitBuilder): stands for the analytics service and logs each hit.
using UnityEngine;

public class EventHitBuilder
{
    string category = string.Empty, action = string.Empty, label = string.Empty;
    long value;

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }
    public string GetEventCategory() { return category; }
    public string GetEventAction() { return action; }
    public string GetEventLabel() { return label; }
    public long GetEventValue() { return value; }
}

/// <summary>The tracker component; the first one to wake becomes the instance and survives scene loads.</summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;
    static GoogleAnalyticsV4 instance;

    public static GoogleAnalyticsV4 getInstance()
    {
        return instance;
    }

    void Awake()
    {
        if (instance != null && instance != this) return;
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Each Log method only writes to the Unity console in this stub; the real tracker sends the
    /// hit to Google Analytics.
    /// </summary>
    public void LogScreen(string title)
    {
        Debug.Log("GoogleAnalytics: screen " + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("GoogleAnalytics: event " + builder.GetEventCategory() + " / " + builder.GetEventAction() + " / " + builder.GetEventLabel() + " / " + builder.GetEventValue());
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Debug.Log("GoogleAnalytics: exception \"" + exceptionDescription + "\" fatal " + isFatal);
    }
}
