using System;
using UnityEngine;

/// <summary>
/// Leaderboard and game-service sign-in. No game service is reached from here: sign-in is kept as
/// state and the leaderboard is only logged.
/// </summary>
public class SocialController
{
    static SocialController _Instance;
    public static SocialController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new SocialController();
            }
            return _Instance;
        }
    }

    public bool b_authenicated;

    public void SignIn(Action<bool> _callback)
    {
        b_authenicated = true;
        Debug.Log("Social - signed in");
        if (_callback != null)
            _callback(b_authenicated);
    }

    public void SignOut()
    {
        b_authenicated = false;
        Debug.Log("Social - signed out");
    }

    public void ShowLeaderboard()
    {
        Debug.Log("Social - show leaderboard, best score " + PlayerData.Instance.I_hScore);
    }
}
