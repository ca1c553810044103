// Stand-in for the Facebook SDK for Unity's FB (Facebook.Unity, outside library): nothing is sent; init completes at once and app events and purchases are written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Init((string)null, onHideUnity: onHideUnity, onInitComplete: onInitComplete);
        }

        /// <summary>
        /// appId, clientToken and the other settings are all ignored here, while the real SDK uses
        /// them, or the app's Facebook settings when appId is null, to set up the app.
        /// </summary>
        public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false,
            bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("[FB] Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("[FB] ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] LogAppEvent " + logEvent + (valueToSum != null ? " " + valueToSum.Value : "") + Format(parameters));
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("[FB] LogPurchase " + logPurchase + " " + currency + Format(parameters));
        }

        public static void LogPurchase(decimal logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            LogPurchase((float)logPurchase, currency, parameters);
        }

        static string Format(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0) return "";
            List<string> l = new List<string>();
            foreach (KeyValuePair<string, object> kv in parameters) l.Add(kv.Key + "=" + kv.Value);
            return " {" + string.Join(", ", l) + "}";
        }
    }
}
