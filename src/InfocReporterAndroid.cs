/*
 * Sends analytics and lifecycle events to Android Java classes through Unity's JNI bridge. Init
 * must run before any other override, because it creates the Java class handles that all of them
 * use. Init then starts the SDK with the current activity and sends onResume. The activity comes
 * from SingletonHolder, whose static constructor looks it up once on first use. Report flattens
 * name/value pairs into one string and passes it to ReportData, which calls the Java side.
 */
using RENMEZA.InfoC;
using System.Text;
using UnityEngine;

public class InfocReporterAndroid : BaseInfocReporter
{
    //		 cmp_promotionUtils
    private AndroidJavaObject cmp_promotionUtils_unity;
    //		 infoc
    private AndroidJavaObject infoc_unity;
    //     reportutils
    private AndroidJavaObject reportUtils;
    //     网络util
    private AndroidJavaObject baseNetUtils;
    //     设备util
    private AndroidJavaObject baseDeviceUtils;

    public InfocReporterAndroid()
    {

    }

    public static class SingletonHolder
    {
        public static AndroidJavaObject instance_context;
        /// <summary>
        /// Runs once, on first access to instance_context. The using block releases only the
        /// UnityPlayer class handle and keeps the activity object it returned.
        /// </summary>
        static SingletonHolder()
        {
            using (AndroidJavaClass cls_Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                instance_context = cls_Player.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }

    public override void Init()
    {
        Debug.Log("@dev infoc CMPlaySDKUtils Init()");
        cmp_promotionUtils_unity = new AndroidJavaClass("com.cmplay.internalpush.CMPPromotionUtils");
        infoc_unity = new AndroidJavaClass("com.cmplay.kinfoc.report.UnityInfocUtil");
        reportUtils = new AndroidJavaClass("com.cmplay.internalpush.CMPReportUtils");
        baseNetUtils = new AndroidJavaClass("com.cmplay.base.util.NetUtil");
        baseDeviceUtils = new AndroidJavaClass("com.cmplay.base.util.RuntimeCheck");

        InitCMPlaySDK();
        InfocEvent("onResume");
    }


    public override string getDeviceId()
    {
        return baseDeviceUtils.CallStatic<string>("getAndroidID", SingletonHolder.instance_context);
    }

    public override string getNetworkStatus()
    {           
        return baseNetUtils.CallStatic<int>("getNetworkState", SingletonHolder.instance_context).ToString();
    }


    /// <summary>
    /// Invokes the Java static method named by eventName, for example onPause, with args as its
    /// parameters.
    /// </summary>
    public override void InfocEvent(string eventName, params object[] args)
    {
        infoc_unity.CallStatic(eventName, args);
        Debug.Log("@dev infoc " + eventName);
    }
    public override void InitCMPlaySDK()
    {
        //传入UnityPlayer.currentActivity对象
        cmp_promotionUtils_unity.CallStatic("initPromotionSdk", SingletonHolder.instance_context);
        Debug.Log("@dev infoc InitCMPlaySDK");
    }

    public override void OnApplicationPause(bool isPause)
    {
        Debug.Log("@dev infoc OnApplicationPause " + isPause);
        if (isPause)
        {
            InfocEvent("onPause");
        }
        else
        {
            InfocEvent("onResume");
        }
    }

    public override void OnApplicationQuit()
    {
        InfocEvent("onGameExit");
    }


    /// <summary>
    /// Names sit at even indexes, each followed by its value at the next odd index, so {"uptime",
    /// t, "network", "1"} becomes uptime=t&amp;network=1. Fewer than two items sends an empty data
    /// string.
    /// </summary>
    public override void Report(string tableName, object[] args = null)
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

            // Drops the trailing '&' left by the last pair. At least one pair has been appended at
            // this point, so the builder is never empty here.
            sb = sb.Remove(sb.Length - 1, 1);
            ReportData(tableName, sb.ToString());
        }
    }
    public override void ReportData(string tableName, string data)
    {
        reportUtils.CallStatic("reportData", tableName, data);
        Debug.LogFormat("tableName: {0}  msg: {1}", tableName, data);
    }

    public override void ReportEvent(int action)
    {
        reportUtils.CallStatic("reportEvent", action);
        Debug.LogFormat("reportEvent: {0}", action);
    }


}
