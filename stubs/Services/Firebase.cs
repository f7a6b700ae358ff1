// Stand-in for the Firebase SDK (Firebase, Firebase.RemoteConfig, Firebase.Messaging). Remote Config
// fetches its values from the stand-ins' settings file ("remote_config"); Messaging hands a registration
// token to each TokenReceived handler as it is added, and Deliver raises MessageReceived for a push.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }
    public enum LogLevel { Verbose, Debug, Info, Warning, Error, Assert }

    public class FirebaseApp
    {
        public static LogLevel LogLevel { get; set; }
        /// <summary>
        /// This is always Available here, whereas on Android the SDK checks that Google Play
        /// services are present and current.
        /// </summary>
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
        public static Task FixDependenciesAsync() => Task.CompletedTask;
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        readonly object value;
        internal ConfigValue(object value) { this.value = value; }
        public string StringValue => Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        public double DoubleValue => double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        static Dictionary<string, object> fetched = new Dictionary<string, object>();
        static readonly Dictionary<string, object> active = new Dictionary<string, object>();
        public static ConfigInfo Info { get; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            foreach (var pair in values) defaults[pair.Key] = pair.Value;
        }

        public static ConfigValue GetValue(string key) =>
            new ConfigValue(active.TryGetValue(key, out object v) ? v : defaults.TryGetValue(key, out object d) ? d : null);

        /// <summary>
        /// The cacheExpiration is ignored here, so each call reads the settings file anew, whereas
        /// the SDK serves cached values until they expire and may throttle fetches.
        /// </summary>
        public static Task FetchAsync(TimeSpan cacheExpiration) => Task.Run(() =>
        {
            try
            {
                JsonElement config = StandIns.Settings.Section("remote_config");
                fetched = config.EnumerateObject().ToDictionary(p => p.Name, p => (object)p.Value.ToString());
                Info.LastFetchStatus = LastFetchStatus.Success;
            }
            catch (Exception)
            {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                throw;
            }
        });

        /// <summary>
        /// This returns true at each call while any values were fetched, whereas the SDK returns
        /// false once the fetched values have already been activated.
        /// </summary>
        public static bool ActivateFetched()
        {
            foreach (var pair in fetched) active[pair.Key] = pair.Value;
            return fetched.Count > 0;
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
    }

    public class FirebaseMessage
    {
        public FirebaseNotification Notification { get; set; }
        public string From { get; set; } = string.Empty;
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        static readonly string token = "stand-in-token-" + Guid.NewGuid().ToString("N");
        static EventHandler<TokenReceivedEventArgs> tokenHandlers;

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenHandlers += value;
                value(null, new TokenReceivedEventArgs(token));
            }
            remove => tokenHandlers -= value;
        }

        /// <summary>A push message arriving on the device.</summary>
        public static void Deliver(FirebaseMessage message) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
    }
}
