// Stand-in for Firebase Analytics (Firebase.Analytics, outside library): nothing is sent; each event and user property is written to the log.
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string s_name;
        internal readonly object o_value;

        public Parameter(string parameterName, string parameterValue) { s_name = parameterName; o_value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { s_name = parameterName; o_value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { s_name = parameterName; o_value = parameterValue; }

        public override string ToString() { return s_name + "=" + System.Convert.ToString(o_value, CultureInfo.InvariantCulture); }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) { Write(name); }
        public static void LogEvent(string name, string parameterName, string parameterValue) { Write(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, long parameterValue) { Write(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, int parameterValue) { Write(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, string parameterName, double parameterValue) { Write(name, new Parameter(parameterName, parameterValue)); }
        public static void LogEvent(string name, params Parameter[] parameters) { Write(name, parameters); }

        public static void SetUserProperty(string name, string property) { Debug.Log("[FirebaseAnalytics] SetUserProperty " + name + "=" + property); }
        public static void SetUserId(string userId) { Debug.Log("[FirebaseAnalytics] SetUserId " + userId); }

        /// <summary>
        /// No name checks are made here and every event is written as given, while Firebase
        /// Analytics drops events whose names break its rules, such as more than 40 characters or a
        /// reserved prefix.
        /// </summary>
        static void Write(string name, params Parameter[] parameters)
        {
            StringBuilder sb = new StringBuilder("[FirebaseAnalytics] LogEvent ").Append(name);
            if (parameters != null && parameters.Length > 0) sb.Append(" {").Append(string.Join(", ", (object[])parameters)).Append('}');
            Debug.Log(sb.ToString());
        }
    }
}
