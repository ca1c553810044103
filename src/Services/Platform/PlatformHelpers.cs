using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Android immersive mode; nothing to apply on this machine.
/// </summary>
public static class ApplicationChrome
{
    public static void Apply()
    {
    }
}

/// <summary>
/// Android runtime permissions. On this machine every permission is granted at once.
/// </summary>
public static class AndroidPermissions
{
    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE,
    }

    public static event Action<bool> PermissionRequestCallback;

    public static void GrantPermission(AndroidPermission _permission)
    {
        Debug.Log("Permission granted: " + _permission);
        if (PermissionRequestCallback != null)
            PermissionRequestCallback(true);
    }
}

public static class MainThreadCall
{
    /// <summary>
    /// Runs the callback on the main thread after the delay in seconds.
    /// </summary>
    public static void SafeWaitCallback(Action _callback, float _delay)
    {
        DOTween.Sequence().AppendInterval(_delay).AppendCallback(() =>
        {
            if (_callback != null)
                _callback();
        });
    }
}
