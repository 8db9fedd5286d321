/*
 * Stand-in for the Google Analytics plugin for Unity (GoogleAnalyticsV3): events are printed.
 */
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string _EventCategory, string _EventAction, string _EventLabel, long _Value)
    {
        Engine.Output("[GoogleAnalytics] LogEvent " + _EventCategory + " " + _EventAction + " " + _EventLabel + " " + _Value);
    }
}
