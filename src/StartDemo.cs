/*
 * Draws an immediate-mode debug screen whose buttons call methods on InfocController.Instance,
 * either sending a report or putting a returned string into the label.
 */
using UnityEngine;
using RENMEZA.InfoC;

public class StartDemo : MonoBehaviour
{
    /// <summary>
    /// Label text, replaced by the network state, device ID or timestamp buttons.
    /// </summary>
    private string commonStr = "info will be shown here";

	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {

    }

    /// <summary>
    /// GUI.Button returns true only for the click event, so each action runs once per click.
    /// </summary>
    void OnGUI()
    {
        GUI.Label(new Rect(50, 0, 1000, 200), commonStr);

        if (GUI.Button(new Rect(0, 300, 400, 200), "上报"))
        {
            Debug.Log("埋点上报！");

            InfocController.Instance.ReportActive();
        }

        if(GUI.Button(new Rect(0, 600, 400, 200), "网络状态"))
        {
            commonStr = InfocController.Instance.GetNetworkState();
        }

        if(GUI.Button(new Rect(0, 900, 400, 200), "设备ID"))
        {
            commonStr = InfocController.Instance.GetDeviceID();

            Debug.Log("设备ID:" + commonStr);
        }

        if(GUI.Button(new Rect(0, 1200, 400, 200), "时间戳"))
        {
            commonStr = InfocController.Instance.GetCurrentTime();
        }

        // Same caption as the first button, but calls ReportServiceActive.
        if(GUI.Button(new Rect(0, 1500, 400, 200), "上报"))
        {
            InfocController.Instance.ReportServiceActive();
        }
    }
}
