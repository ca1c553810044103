using System;
using UnityEngine;

/// <summary>
/// The game's clock. No time server is to be had, so it reads the device clock; it counts as
/// available from Init on, and refreshes (raising OnRefreshed) on Init, on Request and when the
/// app comes back from the background. Made on first use on an object that survives scene loads.
/// </summary>
public class TimeController : MonoBehaviour
{
    public static Action OnRefreshed;

    static TimeController _Instance;
    public static TimeController Instance
    {
        get
        {
            if (_Instance == null)
            {
                GameObject go = new GameObject("TimeController");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<TimeController>();
            }
            return _Instance;
        }
    }

    public bool b_isAvailable;

    /// <summary>
    /// Local time now: the device clock at start, advanced with the frames' real time.
    /// </summary>
    public DateTime currentTime
    {
        get { return dt_start.AddSeconds(Time.realtimeSinceStartup); }
    }
    static readonly DateTime dt_start = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);

    /// <summary>
    /// Unix seconds now (the same instant as currentTime).
    /// </summary>
    public double d_currentTime
    {
        get { return Ixnonia.Utils.DateTimeToUnixTimestamp(currentTime); }
    }

    public void Init()
    {
        Debug.Log("Time - device clock " + currentTime);
        Refresh();
    }

    /// <summary>
    /// Refreshes the time, then calls _callback.
    /// </summary>
    public void Request(Action _callback)
    {
        Refresh();
        if (_callback != null)
            _callback();
    }

    void Refresh()
    {
        b_isAvailable = true;
        if (OnRefreshed != null)
            OnRefreshed();
    }

    void OnApplicationPause(bool _paused)
    {
        if (!_paused && b_isAvailable)
            Refresh();
    }
}
