using UnityEngine;

/// <summary>
/// The in-app web view is a device service: this stand-in logs the video it would open.
/// </summary>
public static class WebViewHandler
{
    public static void OpenVideo(string _id, int _left, int _down, int _right, int _up)
    {
        Debug.Log("WebView - open https://www.youtube.com/embed/" + _id + " margins " + _left + "," + _down + "," + _right + "," + _up);
    }

    public static void CloseWebView()
    {
        Debug.Log("WebView - close");
    }
}

/// <summary>
/// The iOS native video view; this stand-in logs the video it would open.
/// </summary>
public class NativeWebViewHandler : MonoBehaviour
{
    public void openVideo(string _id)
    {
        Debug.Log("NativeWebView - open https://www.youtube.com/watch?v=" + _id);
    }
}

/// <summary>
/// Opens the game's page in the platform's app store.
/// </summary>
public class AppstoreHandler : MonoBehaviour
{
    public void openAppInStore(string _platformID)
    {
        if (Application.platform == RuntimePlatform.Android)
            Application.OpenURL("market://details?id=" + _platformID);
        else
            Application.OpenURL("https://itunes.apple.com/app/id" + _platformID);
    }
}
