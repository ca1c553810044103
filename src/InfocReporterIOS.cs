/*
 * Implements the reporter contract with no effect: every method body is empty, and both getters
 * return an empty string.
 */
using RENMEZA.InfoC;
using UnityEngine;

public class InfocReporterIOS : BaseInfocReporter
{
    public InfocReporterIOS()
    {

    }

    public override string getDeviceId()
    {
        return string.Empty;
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

    /// <summary>
    /// Unlike the Android and editor versions, the pairs are neither formatted nor passed to
    /// ReportData.
    /// </summary>
    public override void Report(string tableName, params object[] args)
    {
        
    }
    public override void ReportData(string tableName, string data)
    {

    }

    public override void ReportEvent(int action)
    {

    }
}
