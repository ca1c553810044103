/*
 * Runs the reporter contract without any native calls. Reports are formatted exactly as on Android
 * and written to the Unity log. The device id comes from SystemInfo and network status is empty.
 * The lifecycle and event hooks do nothing.
 */
using RENMEZA.InfoC;
using System.Text;
using UnityEngine;

public class InfocReporterEditor : BaseInfocReporter
{
    public InfocReporterEditor()
    {

    }

    public override string getDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    public override string getNetworkStatus()
    {
        return string.Empty;
    }

    public override void InfocEvent(string eventName, params object[] args)
    {

    }

    public override void Init()
    {
        Debug.Log("@dev -InfocReporterEditor -Constructor");
    }

    public override void InitCMPlaySDK()
    {

    }

    public override void OnApplicationPause(bool isPause)
    {

    }

    public override void OnApplicationQuit()
    {

    }

    public override void Report(string tableName, params object[] args)
    {
        if (args == null || args.Length < 2)
        {
            ReportData(tableName, string.Empty);
        }
        else
        {
            StringBuilder sb = new StringBuilder(args.Length * 10);

            for (int i = 0; i < args.Length; i += 2)
            {
                sb.AppendFormat("{0}={1}&", args[i], args[i + 1]);
            }

            sb = sb.Remove(sb.Length - 1, 1);
            ReportData(tableName, sb.ToString());
        }
    }
    public override void ReportData(string tableName, string data)
    {
        Debug.LogFormat("@dev tableName: {0}  msg: {1}", tableName, data);
    }
    public override void ReportEvent(int action)
    {

    }
}
