/*
 * Sends analytics events to Firebase Analytics, always with an empty parameter value. The instance
 * registers itself in Awake, so Instance is null until the scene has awoken.
 */
using Firebase.Analytics;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public enum EventId { settings }
    public enum ParameterName { sound_on, sound_off, music_on, music_off }

    private static AnalyticsManager _instance;

    public static AnalyticsManager Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    public void LogEvent(string eventId, string parameterName)
    {
        FirebaseAnalytics.LogEvent(eventId, parameterName, string.Empty);
    }
}
