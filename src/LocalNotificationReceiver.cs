/*
 * Keeps a persistent object that reschedules notifications on pause and enables them only while
 * the app is paused.
 */
using UnityEngine;

public class LocalNotificationReceiver : MonoBehaviour {
    void Awake()
    {
        DontDestroyOnLoad (gameObject);
    }

    protected void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            LocalNotification.SetupNotifications();
        }
        LocalNotification.SetNotificationsEnabled(pauseStatus);
    }
}
