using UnityEngine;

/// <summary>
/// Tells whether the device has an internet connection.
/// </summary>
public class ConnectionTester
{
    static ConnectionTester _Instance;
    public static ConnectionTester Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new ConnectionTester();
            }
            return _Instance;
        }
    }

    public bool b_hasConnection
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }
}
