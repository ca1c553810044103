using UnityEngine;

/// <summary>
/// Sharing goes through the device's share sheet; this stand-in logs what would be shared.
/// </summary>
public class ShareController
{
    static ShareController _Instance;
    public static ShareController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new ShareController();
            }
            return _Instance;
        }
    }

    public void ShareText()
    {
        Debug.Log("Share - text: " + Localization.Get("game_name"));
    }

    public void ShareText_Score(int _score)
    {
        Debug.Log("Share - text: " + Localization.Get("game_name") + " " + _score);
    }

    public void ShareScreenshot()
    {
        Debug.Log("Share - screenshot");
    }
}
