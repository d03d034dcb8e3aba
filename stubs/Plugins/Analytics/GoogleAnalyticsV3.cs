// Stand-in for Google Analytics (GoogleAnalyticsV3): holds its settings, accepts and drops every hit.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public string androidTrackingCode;
    public string IOSTrackingCode;
    public string otherTrackingCode;
    public string bundleVersion;

    public void StartSession()
    {
    }

    public void StopSession()
    {
    }

    public void DispatchHits()
    {
    }

    public void SetUserIDOverride(string userID)
    {
    }

    public void ClearUserIDOverride()
    {
    }

    public void LogScreen(string title)
    {
    }

    /// <summary>
    /// Empty here; the real plugin sends this event hit to Google Analytics.
    /// </summary>
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
    }
}
