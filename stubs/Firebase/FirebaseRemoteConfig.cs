// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, outside library): holds no remote values, so the defaults apply; a fetch completes with LastFetchStatus.Failure.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum ValueSource { StaticValue, RemoteValue, DefaultValue }
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public struct ConfigValue
    {
        readonly string s_value;
        readonly ValueSource m_source;

        internal ConfigValue(string value, ValueSource source) { s_value = value ?? ""; m_source = source; }

        public string StringValue { get { return s_value ?? ""; } }
        public ValueSource Source { get { return m_source; } }

        public bool BooleanValue
        {
            get {
                string s = StringValue.Trim().ToLowerInvariant();
                return s == "1" || s == "true" || s == "t" || s == "yes" || s == "y" || s == "on";
            }
        }

        public long LongValue { get { long l; long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out l); return l; } }
        public double DoubleValue { get { double d; double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d); return d; } }
    }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        public const ulong DefaultCacheExpiration = 43200;
        static readonly Dictionary<string, string> d_defaults = new Dictionary<string, string>();
        static readonly ConfigInfo s_info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        public static ConfigInfo Info { get { return s_info; } }

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            d_defaults.Clear();
            if (defaults == null) return;
            foreach (KeyValuePair<string, object> kv in defaults) d_defaults[kv.Key] = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
        }

        public static ConfigValue GetValue(string key)
        {
            string v;
            if (key != null && d_defaults.TryGetValue(key, out v)) return new ConfigValue(v, ValueSource.DefaultValue);
            return new ConfigValue("", ValueSource.StaticValue);
        }

        public static Task FetchAsync() { return FetchAsync(TimeSpan.FromSeconds(DefaultCacheExpiration)); }

        /// <summary>
        /// The cache expiration is ignored here. In the SDK, it decides whether a fetch goes to the
        /// server or uses the cached result.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            s_info.LastFetchStatus = LastFetchStatus.Failure;
            s_info.LastFetchFailureReason = FetchFailureReason.Error;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always returns false and activates nothing, whereas the SDK activates the last fetched
        /// values and returns true when it did.
        /// </summary>
        public static bool ActivateFetched() { return false; }
    }
}
