using UnityEngine;

/// <summary>
/// Publisher-layer log lines.
/// </summary>
public static class CMLogHelper
{
    public static void Log(string _s)
    {
        Debug.Log("[CM] " + _s);
    }
}
