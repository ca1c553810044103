using UnityEngine;

/// <summary>
/// Local notifications are a device service: this stand-in logs what it would schedule or cancel.
/// </summary>
public class NotificationController
{
    static NotificationController _Instance;
    public static NotificationController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new NotificationController();
            }
            return _Instance;
        }
    }

    public void registerNotification()
    {
        Debug.Log("Notification - register");
    }

    /// <summary>
    /// Cancels all scheduled notifications and gives the ID of the one that opened the app, or null.
    /// </summary>
    public string detectAndCancelAllNotification()
    {
        Debug.Log("Notification - cancel all");
        return null;
    }

    public void setNotification(int _seconds, string _title, string _msg, string _id, int _slot)
    {
        Debug.Log("Notification - schedule " + _id + " (" + _slot + ") in " + _seconds + " s: " + _title + " - " + _msg);
    }
}
